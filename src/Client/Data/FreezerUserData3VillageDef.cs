/*
 * Holds the player's village buildings, the ids in buildingsDiscovered and a cached army rating,
 * and keeps them in step with JSON and a file key store. PopulateFromJSON rebuilds the building
 * list and hooks each building's status, update and move events to handlers. Those handlers lead
 * into OnVillageUpdated, which raises OnUpdated and then OnChanged, where the army rating is
 * recomputed. Build, upgrade, finish and cancel requests change a building, spend costs through
 * the codex and end in the same notification path. Saving takes two steps: UpdateDataStore queues
 * serialized JSON and ProcessSaveStorage writes it under one storage key.
 */
using Client.Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using Client;
using Client.Data.Codex;

namespace Client.Data
{
	public class FreezerUserData3VillageDef:ClientSyncEntityDef
	{
		/// <summary>
		/// Type-path keys mapped to constructors and handed to GetList, so each serialized building
		/// comes back as its matching subclass rather than a plain VillageBuildingDef.
		/// </summary>
		private static Dictionary<string, JSONWrapper.GetDefaultEntity> factorys = new Dictionary<string, JSONWrapper.GetDefaultEntity>()
		{
			{ "Freezer\\data\\village\\VillageBuildingDef", () => new VillageBuildingDef() },
			{ "Freezer\\data\\village\\GoldVaultDef", () => new GoldVaultDef() },
			{ "Freezer\\data\\village\\BarracksDef", () => new BarracksDef() },
			{ "Freezer\\data\\village\\TrainingCampDef", () => new TrainingCampDef() },
			{ "Freezer\\data\\village\\ArmouryDef", () => new ArmouryDef() },
			{ "Freezer\\data\\village\\MageTowerDef", () => new MageTowerDef() },
			{ "Freezer\\data\\village\\ArchitectDef", () => new ArchitectDef() },
			{ "Freezer\\data\\village\\ApothecaryDef", () => new ApothecaryDef() },
			{ "Freezer\\data\\village\\AllianceTowerDef", () => new AllianceTowerDef() }
		};

		/// <summary>
		/// Cached value that is read from and written to the JSON; UpdateArmyRating overwrites it
		/// whenever OnChanged runs.
		/// </summary>
		private int armyRating = 0;

		/// <summary>
		/// Reentry guard for CheckLevelNotifications.
		/// </summary>
		private bool isCheckingLevels = false;

		public event Action OnUpdated;

		/// <summary>
		/// Reads go straight to storage and default to "{}", while writes only queue the string;
		/// nothing reaches storage until ProcessSaveStorage runs.
		/// </summary>
		private string dataStore
		{
			get
			{
				return storage.GetValue("FreezerUserData3ServerVillage", "{}");
			}
			set
			{
				queueDataStore = value;
			}
		}

		private FileKeyStore storage;

		private string queueDataStore = string.Empty;

		public List<VillageBuildingDef> buildings = new List<VillageBuildingDef>();

		public List<int> buildingsDiscovered = new List<int>();

		/// <summary>
		/// Writes the queued JSON, if any, and empties the queue, so several UpdateDataStore calls
		/// between flushes produce one write of the latest string. Init must have supplied storage
		/// first.
		/// </summary>
		public void ProcessSaveStorage()
		{
			if (queueDataStore.Length > 0)
			{
				storage.SetValue("FreezerUserData3ServerVillage", queueDataStore);
				queueDataStore = string.Empty;
			}
		}

		public void UpdateDataStore()
		{
			dataStore = ConvertToJSON();
		}

		public void Init(FileKeyStore storage)
		{
			this.storage = storage;
		}

		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			// Handlers are detached from the old building objects before the list is replaced, so
			// those objects no longer raise village updates.
			buildings.ForEach(delegate(VillageBuildingDef building)
			{
				building.OnStatusChange -= HandleOnStatusChange;
			});
			buildings.ForEach(delegate(VillageBuildingDef building)
			{
				building.onUpdated -= HandleOnBuildingUpdated;
				building.onMoved -= HandleOnBuildingUpdated;
			});
			buildings.Clear();
			// GetList uses factorys to pick each entry's subclass; a null result becomes an empty
			// list, so later code can iterate without null checks.
			buildings = json.GetList<VillageBuildingDef>("b", factorys);
			if (buildings == null)
			{
				buildings = new List<VillageBuildingDef>();
			}
			buildings.ForEach(delegate(VillageBuildingDef building)
			{
				building.OnStatusChange += HandleOnStatusChange;
			});
			buildings.ForEach(delegate(VillageBuildingDef building)
			{
				building.onUpdated += HandleOnBuildingUpdated;
				building.onMoved += HandleOnBuildingUpdated;
			});
			CheckBuildingLimits();
			buildingsDiscovered.Clear();
			json.Get("bD", ref buildingsDiscovered);
			json.Get("aR", ref armyRating);
			// A stored rating of zero is treated as missing and is recomputed from the training
			// camp troops.
			if (armyRating == 0)
			{
				UpdateArmyRating();
			}
		}

		/// <summary>
		/// Writes the same three keys that PopulateFromJSON reads, on top of whatever the base
		/// class puts in baseJson.
		/// </summary>
		protected override void CreateJSON()
		{
			base.CreateJSON();
			baseJson.Put<VillageBuildingDef>("b", buildings);
			baseJson.Put("bD", buildingsDiscovered);
			baseJson.Put("aR", armyRating);
		}

		public bool IsEmpty()
		{
			return buildings.Count == 0;
		}

		/// <summary>
		/// Returns the first building with this id, whether built or still at level -1, or null.
		/// </summary>
		public VillageBuildingDef FindBuilding(int id)
		{
			return buildings.Find((VillageBuildingDef obj) => obj.id == id);
		}

		/// <summary>
		/// Chooses an alert for when no builder is free. With exactly one process running, a
		/// village building in progress gets AskFinishCurrentAction with confirmFunc. Otherwise a
		/// single upgrading defence is named, and failing that the message falls back to the mine.
		/// Any other process count, zero included, shows the generic busy alert.
		/// </summary>
		public void FailCanBuildUpgrade(Action confirmFunc)
		{
			if (ClientManager.client.userData.village.GetCurrentBuildingProcesses() == 1)
			{
				VillageBuildingDef currentBuildingOrUpgrade = ClientManager.client.userData.village.GetCurrentBuildingOrUpgrade();
				if (currentBuildingOrUpgrade != null)
				{
					currentBuildingOrUpgrade.AskFinishCurrentAction(confirmFunc);
					return;
				}
				List<UserDefenceDef> defencesUpgrading = ClientManager.client.userData.defences.GetDefencesUpgrading();
				if (defencesUpgrading.Count == 1)
				{
					WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams
					{
						title = "OOPS!",
						message = "Your builder is currently busy upgrading your " + defencesUpgrading[0].GetName() + ".",
						but1Text = "OK"
					});
				}
				else
				{
					WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams
					{
						title = "OOPS!",
						message = "Your builder is currently busy upgrading your mine.",
						but1Text = "OK"
					});
				}
			}
			else
			{
				WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams
				{
					title = "OH NO!",
					message = "Your builders are currently busy.",
					but1Text = "OK"
				});
			}
		}

		/// <summary>
		/// Example: one building upgrading plus one defence upgrading counts as 2 processes, so
		/// with 2 builders from CodexVillage the result is false.
		/// </summary>
		public bool CanBuildOrUpgradeBuilding()
		{
			return GetCurrentBuildingProcesses() < CodexVillage.instance.GetNumBuilders();
		}

		public VillageBuildingDef GetCurrentBuildingOrUpgrade()
		{
			return buildings.Find((VillageBuildingDef obj) => obj.status.type == VillageBuildingStatusDef.Type.Building || obj.status.type == VillageBuildingStatusDef.Type.Upgrading);
		}

		/// <summary>
		/// Counts buildings whose status is Building or Upgrading and adds the defences being
		/// upgraded, so village and defence work draw on the same builder count in
		/// CanBuildOrUpgradeBuilding.
		/// </summary>
		public int GetCurrentBuildingProcesses()
		{
			int num = buildings.FindAll((VillageBuildingDef obj) => obj.status.type == VillageBuildingStatusDef.Type.Building || obj.status.type == VillageBuildingStatusDef.Type.Upgrading).Count;
			num += ClientManager.client.userData.defences.GetNumberOfDefencesUpgrading();
			return num;
		}

		/// <summary>
		/// Level -1 marks the new building as not yet built. GetBuildingsById leaves such buildings
		/// out, and CancelBuildingAction uses the mark to remove them. The building is started with
		/// Build, added to the list and then charged the costs of its first level entry.
		/// </summary>
		public VillageBuildingDef AddBuilding(VillageBuildingInfo villageBuildingInfo)
		{
			TrackingManager.Track("VillageBuildBuilding", villageBuildingInfo.id);
			TrackingManager.TrackGAEvent("Village", "Build Building", villageBuildingInfo.name);
			if (villageBuildingInfo.id == VillageBuildingIDs.HEADQUARTERS)
			{
				TrackingManager.Track("CompleteQuest", "Build Headquarters");
			}
			TrackingManager.TrackUnity("VillageBuildBuilding", new Dictionary<string, object>
			{
				{
					"building",
					villageBuildingInfo.name
				}
			});
			VillageBuildingDef villageBuildingDef = CreateDefinition(villageBuildingInfo.id);
			villageBuildingDef.id = villageBuildingInfo.id;
			villageBuildingDef.level = -1;
			villageBuildingDef.position = new HexVector(0, 0, 0, 1, 1);
			villageBuildingDef.rotation = 180;
			villageBuildingDef.CheckForCodexContent();
			villageBuildingDef.Build();
			buildings.Add(villageBuildingDef);
			Client.Data.Codex.Cost.SpendCosts(ClientManager.client.userData, villageBuildingDef.GetInfo().levels[0].costs, "Building " + villageBuildingInfo.name);
			villageBuildingDef.OnStatusChange += HandleOnStatusChange;
			villageBuildingDef.onMoved += HandleOnBuildingUpdated;
			OnVillageUpdated();
			return villageBuildingDef;
		}

		/// <summary>
		/// Tracking and cost spending happen only when Upgrade returns true; costs come from
		/// GetNextLevelInfo and the labels use displayLevel + 1.
		/// </summary>
		public void UpgradeBuilding(VillageBuildingDef villageBuildingDef)
		{
			if (villageBuildingDef.Upgrade())
			{
				TrackingManager.Track("VillageUpgradeBuilding", villageBuildingDef.id);
				TrackingManager.TrackGAEvent("Village", "Upgrade Building", villageBuildingDef.GetInfo().name + " Level " + (villageBuildingDef.displayLevel + 1));
				TrackingManager.TrackUnity("VillageUpgradeBuilding", new Dictionary<string, object>
				{
					{
						"building",
						villageBuildingDef.GetInfo().name
					},
					{
						"level",
						villageBuildingDef.displayLevel + 1
					}
				});
				Client.Data.Codex.Cost.SpendCosts(ClientManager.client.userData, villageBuildingDef.GetNextLevelInfo().costs, "Upgrading " + villageBuildingDef.GetInfo().name + " to Level " + (villageBuildingDef.displayLevel + 1));
				OnVillageUpdated();
			}
		}

		public void FinishBuildingAction(VillageBuildingDef villageBuildingDef)
		{
			// Sets the end one second before the current server-adjusted time, then runs Update,
			// so the building's timer is evaluated against an end that has already passed.
			villageBuildingDef.status.end = ClientManager.client.serverAdjustedUTC.AddSeconds(-1);
			villageBuildingDef.Update();
			OnVillageUpdated();
		}

		public void CancelBuildingAction(VillageBuildingDef villageBuildingDef)
		{
			// A building still at level -1 was never completed, so cancelling its construction
			// removes it from the village entirely.
			villageBuildingDef.CancelCurrentAction();
			if (villageBuildingDef.level < 0)
			{
				buildings.Remove(villageBuildingDef);
			}
			OnVillageUpdated();
		}

		/// <summary>
		/// Scales each building's start-to-end span by the ally's village speed factor and passes
		/// the negated product to the end date's AddSeconds.
		/// </summary>
		public void ApplyLorianAlly()
		{
			float villageSpeedBonus = ClientManager.client.userData.stats.lorianAllyDef.GetVillageSpeedBonus();
			foreach (VillageBuildingDef building in buildings)
			{
				float num = (float)building.status.end.sec - (float)building.status.start.sec;
				num *= villageSpeedBonus;
				building.status.end.AddSeconds(-num);
			}
		}

		private void HandleOnStatusChange(VillageBuildingStatusChange statusChange)
		{
			// Leaving Building or Upgrading counts as completion; gold observers and village
			// subscribers are notified after any status change.
			if (statusChange.oldStatus == VillageBuildingStatusDef.Type.Building || statusChange.oldStatus == VillageBuildingStatusDef.Type.Upgrading)
			{
				OnBuildingCompleted(statusChange.buildingDef);
			}
			ClientManager.client.userData.resources.gold.OnUpdated();
			OnVillageUpdated();
		}

		private void HandleOnBuildingUpdated()
		{
			OnVillageUpdated();
		}

		/// <summary>
		/// Only a completed building whose info id is HEADQUARTERS triggers CheckBuildingLimits.
		/// </summary>
		private void OnBuildingCompleted(VillageBuildingDef buildingDef)
		{
			if (buildingDef.GetInfo().id == VillageBuildingIDs.HEADQUARTERS)
			{
				CheckBuildingLimits();
			}
		}

		/// <summary>
		/// Single notification path: OnUpdated subscribers run first, then OnChanged refreshes the
		/// army rating and passes on to the base class.
		/// </summary>
		private void OnVillageUpdated()
		{
			if (this.OnUpdated != null)
			{
				this.OnUpdated();
			}
			OnChanged();
		}

		private int GetPlantLimit()
		{
			return 3;
		}

		protected void CheckBuildingLimits()
		{
		}

		public List<VillageBuildingDef> GetBuildingsById(int id)
		{
			return GetBuildingsById(id, true);
		}

		/// <summary>
		/// With isBuiltCheck true, buildings at level -1 (started but not finished) are left out;
		/// the one-argument overload always passes true.
		/// </summary>
		public List<VillageBuildingDef> GetBuildingsById(int id, bool isBuiltCheck)
		{
			return buildings.FindAll((VillageBuildingDef obj) => obj.id == id && (!isBuiltCheck || obj.level >= 0));
		}

		public VillageBuildingDef GetBuildingById(int id)
		{
			return buildings.Find((VillageBuildingDef obj) => obj.id == id);
		}

		public List<VillageBuildingDef> GetBuildings()
		{
			return buildings;
		}

		public VillageBuildingDef GetHeadquarters()
		{
			return FindBuilding(0);
		}

		/// <summary>
		/// The as cast yields null when the building is missing or is not an ArchitectDef; the
		/// sibling getters below behave the same way for their types.
		/// </summary>
		public ArchitectDef GetArchitect()
		{
			return FindBuilding(4) as ArchitectDef;
		}

		public MageTowerDef GetMageTower()
		{
			return FindBuilding(7) as MageTowerDef;
		}

		public TrainingCampDef GetTrainingCamp()
		{
			return FindBuilding(3) as TrainingCampDef;
		}

		public BarracksDef GetBarracks()
		{
			return FindBuilding(2) as BarracksDef;
		}

		public ArmouryDef GetArmoury()
		{
			return FindBuilding(6) as ArmouryDef;
		}

		public ApothecaryDef GetApothecary()
		{
			return FindBuilding(9) as ApothecaryDef;
		}

		/// <summary>
		/// Returns 1 for every id.
		/// </summary>
		public int GetMaxBuildingsByType(int id)
		{
			return 1;
		}

		/// <summary>
		/// If a building's CheckLevelNotification leads back here, the flag makes the nested call
		/// return at once instead of iterating again.
		/// </summary>
		public void CheckLevelNotifications()
		{
			if (!isCheckingLevels)
			{
				isCheckingLevels = true;
				foreach (VillageBuildingDef building in buildings)
				{
					building.CheckLevelNotification();
				}
				isCheckingLevels = false;
			}
		}

		/// <summary>
		/// Sums the current-level gold capacity of built id-0 buildings and the capacity of every
		/// built id-1 building. Example: 500 from the first and 1000 from one of the second gives
		/// 1500.
		/// </summary>
		public int GetMaxGoldStorage()
		{
			int totalStorage = 0;
			GetBuildingsById(0).ForEach(delegate(VillageBuildingDef obj)
			{
				totalStorage += (obj.GetLevelInfo() as HeadquartersLevel).goldCapacity;
			});
			GetBuildingsById(1).ForEach(delegate(VillageBuildingDef obj)
			{
				totalStorage += (obj.GetLevelInfo() as GoldVaultLevel).capacity;
			});
			return totalStorage;
		}

		/// <summary>
		/// Starts from the headquarters' itemCapacity and adds the capacity of each built id-5
		/// building; without a headquarters it returns 999.
		/// </summary>
		public int GetInventoryCapacity()
		{
			VillageBuildingDef headquarters = GetHeadquarters();
			if (headquarters != null)
			{
				int totalStorage = (headquarters.GetLevelInfo() as HeadquartersLevel).itemCapacity;
				GetBuildingsById(5).ForEach(delegate(VillageBuildingDef obj)
				{
					totalStorage += (obj.GetLevelInfo() as StorehouseLevel).capacity;
				});
				return totalStorage;
			}
			return 999;
		}

		/// <summary>
		/// Calls Update on every building in list order, including buildings still under
		/// construction.
		/// </summary>
		public void RunIntervalUpdate()
		{
			buildings.ForEach(delegate(VillageBuildingDef building)
			{
				building.Update();
			});
		}

		/// <summary>
		/// Unlisted ids, HEADQUARTERS among them, get a plain VillageBuildingDef.
		/// </summary>
		public static VillageBuildingDef CreateDefinition(int id)
		{
			switch (id)
			{
			case VillageBuildingIDs.GOLD_VAULT:
				return new GoldVaultDef();
			case VillageBuildingIDs.BARRACKS:
				return new BarracksDef();
			case VillageBuildingIDs.TRAINING_CAMP:
				return new TrainingCampDef();
			case VillageBuildingIDs.ARMOURY:
				return new ArmouryDef();
			case VillageBuildingIDs.MAGE_TOWER:
				return new MageTowerDef();
			case VillageBuildingIDs.ARCHITECT:
				return new ArchitectDef();
			case VillageBuildingIDs.APOTHECARY:
				return new ApothecaryDef();
			case VillageBuildingIDs.ALLIANCE_TOWER:
				return new AllianceTowerDef();
			default:
				return new VillageBuildingDef();
			}
		}

		/// <summary>
		/// Joins "&lt;D&gt;", the id and the level for each building in list order and hashes the
		/// text with MD5, so the result depends on order as well as content. Example: id 0 at level
		/// 2 followed by id 1 at level -1 gives "&lt;D&gt;02&lt;D&gt;1-1".
		/// </summary>
		public string GenerateHash()
		{
			string text = string.Empty;
			foreach (VillageBuildingDef building in buildings)
			{
				string text2 = text;
				text = text2 + "<D>" + building.id + building.level;
			}
			return text.MD5();
		}

		/// <summary>
		/// Recomputes the rating before the base change handling runs, so anything the base class
		/// triggers sees the fresh value.
		/// </summary>
		public override void OnChanged()
		{
			UpdateArmyRating();
			base.OnChanged();
		}

		public int GetArmyRating()
		{
			return armyRating;
		}

		/// <summary>
		/// Adds displayLevel times the codex rating for each troop's type, then rounds with
		/// Mathf.RoundToInt. Example: levels 3 and 5 at ratings 2.5 and 1.0 give 12.5, which rounds
		/// to the even 12. Without a training camp the rating is 0.
		/// </summary>
		private void UpdateArmyRating()
		{
			float num = 0f;
			TrainingCampDef trainingCamp = GetTrainingCamp();
			if (trainingCamp != null)
			{
				List<UnitIndDef> troops = trainingCamp.GetTroops();
				foreach (UnitIndDef item in troops)
				{
					num += (float)item.displayLevel * CodexVillage.instance.GetArmyRatingByTroop(item.type);
				}
			}
			armyRating = Mathf.RoundToInt(num);
		}

		/// <summary>
		/// Uses the same sum as the army rating, but with per-troop crystal rates and rounding up.
		/// Example: levels 3 and 5 at rates 0.4 and 0.1 give 1.7, so the reward is 2. With no camp
		/// or no troops it is 0.
		/// </summary>
		public int GetDailyCrystalReward()
		{
			float num = 0f;
			TrainingCampDef trainingCamp = GetTrainingCamp();
			if (trainingCamp != null)
			{
				List<UnitIndDef> troops = GetTrainingCamp().GetTroops();
				if (troops.Count == 0)
				{
					return 0;
				}
				foreach (UnitIndDef item in troops)
				{
					num += (float)item.displayLevel * CodexVillage.instance.GetDailyCrystalRewardByTroop(item.type);
				}
				return Mathf.CeilToInt(num);
			}
			return 0;
		}
	}
}
