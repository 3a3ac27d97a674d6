/*
 * Holds a single condition, made of a type, a target name or id, and an amount, that gates levels,
 * regions and units. It reads and writes the same short JSON keys. CheckRequirement tests one
 * condition against the user's data and HasRequirements requires all of them.
 * CheckPlaceRequirement does the same against a placed defence. The text helpers build display
 * strings by looking up names in the codex singletons.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data.Codex
{
	public class Requirement : IJSONEncodable, IJSONEntity
	{
		/// <summary>
		/// ConvertToJSON writes the member name and PopulateFromJSON reads it back through GetEnum,
		/// so renaming a member affects stored and sent data.
		/// </summary>
		public enum Type
		{
			// Village
			BuildingLevel,
			XpLevel,
			
			// Missions
			MissionComplete,
			MissionActive,
			MissionKnown,
			
			// Loot
			HasItem,
			
			// Battle
			DefeatLocation,
			
			// PvP
			PvPLoot,
			AttackRank,
			PvPRealLoots,
			
			// Mines
			MineLevel,
			MineLevelReal,

			HasUnit,
			
			Privilege,
			BundleVersion,
			
			MarketPurchase,
			MineCreditPercentage,
			MineCredits,
			MineAttacksDefended,
	
			IsInGuild,
			Empty,
			Trophies,
			MineInstance,
			
			ItemEquipped,

			ExpeditionCompleted,
			GuildDonation,
			ExpeditionTroopUpgraded,
			GateDeviceUpgraded,
			ExpeditionRewardItem,
			ExpeditionRewardBySentItem,
			ExpeditionRewardCommonDragon,
			ExpeditionRewardRareDragon,
			ApothecaryItemCreated,
			RecruitUnit,
			DefeatRareDragon,
			RecruitChampionCalled,
			TroopUpgraded,
			HasGold,
			SellInventoryItem,
			Rescout,
			EnchantItem,
			TestGuildMemberRun,
			OpenURL,
			ClearScout,
		}
		
		/// <summary>
		/// Which of targetType, targetId and amount a condition uses depends on its type. Region
		/// conditions name the region in targetType, while building, mission, item and XP
		/// conditions use targetId.
		/// </summary>
		public Type		type;
		public string	targetType	= "";
		public int		targetId	= 0;
		public int		amount		= 0;
			
		public void PopulateFromJSON(JSONWrapper json)
		{
			// A missing or unrecognised type becomes Empty, and CheckRequirement treats Empty as
			// unmet.
			type = json.GetEnum("t", Type.Empty);
			json.Get("tt", ref targetType);
			json.Get("ti", ref targetId);
			json.Get("a", ref amount);
		}

		/// <summary>
		/// Writes the same keys that PopulateFromJSON reads, so its output can be loaded back.
		/// </summary>
		public virtual string ConvertToJSON()
		{
			JSONWrapper json = new JSONWrapper();
			
			json.Put("t", type.ToString());
			json.Put("tt", targetType);
			json.Put("ti", targetId);
			json.Put("a", amount);
			
			return json.ConvertToJSON();
		}

		/// <summary>
		/// Every requirement must pass, and an empty list returns true.
		/// </summary>
		public static bool HasPlaceRequirements(DefenceDef defence, List<Requirement> requirements)
		{
			foreach (Requirement req in requirements)
			{
				if (CheckPlaceRequirement(defence, req) == false)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Only MineInstance is checked; every other type passes. For example, a MineInstance
		/// targeting region "a" with amount 2 passes only for a defence in region "a" at level 2 or
		/// higher.
		/// </summary>
		public static bool CheckPlaceRequirement(DefenceDef defence, Requirement requirement)
		{
			switch (requirement.type)
			{
			case Type.MineInstance:
				if (defence.regionId == requirement.targetType)
				{
					return defence.level >= requirement.amount;
				}
				return false;
			}
			
			return true;			
		}
		
		/// <summary>
		/// Checks one condition against the user's data. Any type without a case here, including
		/// Empty, DefeatLocation and all the event types, returns false.
		/// </summary>
		public static bool CheckRequirement(FreezerUserData3 userData, Requirement requirement)
		{
			switch (requirement.type)
			{
				case Type.BuildingLevel:
					
					VillageBuildingDef building = userData.village.FindBuilding(requirement.targetId);
					
					if (building != null)
					{
						return building.level >= requirement.amount;
					}

					return false;

				case Type.XpLevel:
					return userData.resources.xpStatus.currentLevel.id >= requirement.targetId;

				case Type.MissionComplete:
					return userData.missions.missionsCompleted.Contains(requirement.targetId);

				// Counts only a pending mission that is not yet ready to action.
				case Type.MissionActive:
					return userData.missions.activeMissions.Exists(obj=>
					                                               			{
					                                               				return (obj.missionId == requirement.targetId && obj.state == MissionDef.State.Pending && !obj.IsReadyToAction());
					                                               			});

				// Passes for an active mission in any state, or for a completed one.
				case Type.MissionKnown:
					return (userData.missions.activeMissions.Exists(obj=>
					                                               	{
					                                               		return obj.missionId == requirement.targetId;
					                                               	}) ||
						    userData.missions.missionsCompleted.Contains(requirement.targetId));
						
				case Type.HasItem:
					return (userData.inventory.GetAmountOfItem(requirement.targetId) >= requirement.amount);
					
				case Type.PvPRealLoots:
					return (userData.stats.attackRank.loots >= requirement.amount);
				
				case Type.PvPLoot:
					return (userData.stats.attackRank.amount >= requirement.amount);

				case Type.MineLevel:
					UserDefenceDef def = userData.defences.GetDefenceByRegion(requirement.targetType);
					
					if (def != null)
					{
						return def.level >= requirement.amount;
					}
					
					return false;

				// Runs exactly the same test as MineLevel.
				case Type.MineLevelReal:
					UserDefenceDef mineDef = userData.defences.GetDefenceByRegion(requirement.targetType);
					
					if (mineDef != null)
					{
						return mineDef.level >= requirement.amount;
					}
					
					return false;
				
				case Type.HasUnit:	
					TrainingCampDef camp = userData.village.GetTrainingCamp();
					// Parses targetType as a UnitInfo.Type name and fails when there is no
					// training camp.
					return camp != null &&
					camp.GetAmountOfTroops(EnumUtils.ParseEnum<UnitInfo.Type>(requirement.targetType)) >= requirement.amount;
					
				case Type.Privilege:	
					return (ClientManager.client.User.privilege >= requirement.amount);
				
				case Type.BundleVersion:
					return (GameSettings.instance.buildSettings.bundleVersion >= requirement.targetId);

				case Type.MineCreditPercentage:
					UserDefenceDef defPer = userData.defences.GetDefenceByRegion(requirement.targetType);
					
					if (defPer != null)
					{
						// The credit fraction is scaled by 100, so amount is a whole percentage.
						// For example, 0.35 becomes 35, which passes an amount of 30.
						return (defPer.GetCreditsPercentage() * 100 >= requirement.amount);
					}
					
					return false;
					
				case Type.MineCredits:
					UserDefenceDef defCredits = userData.defences.GetDefenceByRegion(requirement.targetType);
					
					if (defCredits != null)
					{
						return (defCredits.GetCreditsUsed() >= requirement.amount);
					}
					
					return false;				
				case Type.MineAttacksDefended:
					UserDefenceDef defAttDef = userData.defences.GetDefenceByRegion(requirement.targetType);
					
					if (defAttDef != null)
					{
						MineStats2 stats = defAttDef.GetStats();
						return (stats.GetAttacksDefended() >= requirement.amount);
					}
					
					return false;
				case Type.IsInGuild:
					return (userData.IsInAlliance());

				case Type.Trophies:
					
					return (userData.stats.attackRank.trophies >= requirement.amount);

				case Type.ItemEquipped:
					
					// An empty slot reads as -1, then all six slots are compared with targetId.
					ItemDef weapon = userData.profile.hero.GetWeapon();
					int weaponId = weapon != null ? weapon.itemId : -1;
					
					ItemDef helmet = userData.profile.hero.GetHelmet();
					int helmetId = helmet != null ? helmet.itemId : -1;
					
					ItemDef torso = userData.profile.hero.GetTorso();
					int torsoId = torso != null ? torso.itemId : -1;
					
					ItemDef arms = userData.profile.hero.GetArms();
					int armsId = arms != null ? arms.itemId : -1;
					
					ItemDef hands = userData.profile.hero.GetHands();
					int handsId = hands != null ? hands.itemId : -1;

					ItemDef legs = userData.profile.hero.GetLegs();
					int legsId = legs != null ? legs.itemId : -1;
					
					return (weaponId == requirement.targetId || helmetId == requirement.targetId ||
						torsoId == requirement.targetId || armsId == requirement.targetId ||
						handsId == requirement.targetId || legsId == requirement.targetId);

				case Type.HasGold:
					return (userData.resources.gold.GetAmount() >= requirement.amount);
			}
			
			return false;
		}

		/// <summary>
		/// Stops at the first failing requirement, and an empty list returns true.
		/// </summary>
		public static bool HasRequirements(FreezerUserData3 userData, List<Requirement> requirements)
		{
			foreach (Requirement req in requirements)
			{
				if (CheckRequirement(userData, req) == false)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns false for the listed types and true for every other type.
		/// </summary>
		public static bool IsImmediate(Requirement req)
		{
			return (req.type != Type.DefeatLocation && 
			        req.type != Type.MarketPurchase && 
			        req.type != Type.ExpeditionCompleted &&
			        req.type != Type.GuildDonation &&
			        req.type != Type.ExpeditionTroopUpgraded &&
			        req.type != Type.GateDeviceUpgraded &&
			        req.type != Type.ExpeditionRewardItem &&
			        req.type != Type.ExpeditionRewardBySentItem &&
			        req.type != Type.ExpeditionRewardCommonDragon &&
			        req.type != Type.ExpeditionRewardRareDragon &&
			        req.type != Type.ApothecaryItemCreated &&
			        req.type != Type.RecruitUnit &&
			        req.type != Type.DefeatRareDragon &&
			        req.type != Type.RecruitChampionCalled &&
			        req.type != Type.TroopUpgraded &&
			        req.type != Type.SellInventoryItem&& 
			        req.type != Type.Rescout && 
			        req.type != Type.EnchantItem &&
			        req.type != Type.TestGuildMemberRun &&
			        req.type != Type.ClearScout);
		}

		/// <summary>
		/// Joins the text of each requirement with no separator between them.
		/// </summary>
		public static string GetDebugText(List<Requirement> requirements)
		{
			string reqText = "";
			requirements.ForEach(obj=>
			                     {
			                        reqText += obj.GetText();
			                     });

			return reqText;
		}

		/// <summary>
		/// Building and mine levels are shown as amount plus one, so amount 2 displays as "L3",
		/// while XpLevel shows targetId unchanged. Types not listed show "--".
		/// </summary>
		public string GetText()
		{
			switch (type)
			{
			case Type.BuildingLevel:
				return CodexVillage.instance.GetBuilding(targetId).name + " L"+(amount+1);
				
			case Type.MissionComplete:
				return "Mission: "+CodexMissions.instance.GetMissionById(targetId).name;
				
			case Type.XpLevel:
				return "Level "+targetId+" Hero";

			case Type.HasItem:
				return amount+" "+CodexItems.instance.GetItem(targetId).name.ToUpper();

			case Type.MineLevel:
				return CodexWorld.instance.GetRegion(targetType).name+ " Mine Level "+(amount+1);
			case Type.ItemEquipped:
				return (CodexItems.instance.GetItem(targetId).name.ToUpper()+" equipped");

			}

			return "--";
		}

		/// <summary>
		/// First line of the two-part unlock label. Only BuildingLevel and XpLevel have text; other
		/// types give an empty string.
		/// </summary>
		public string GetText1()
		{
			switch (type)
			{
			case Type.BuildingLevel:
				return "Unlocks at";
				
			case Type.XpLevel:
				return "Unlocks at";
			}
			
			return string.Empty;
		}

		/// <summary>
		/// Second line of the two-part label, using the same level conversion as GetText:
		/// BuildingLevel shows amount plus one, and XpLevel shows targetId.
		/// </summary>
		public string GetText2()
		{
			switch (type)
			{
			case Type.BuildingLevel:
				return "L"+(amount+1) + " " + CodexVillage.instance.GetBuilding(targetId).shortName;
				
			case Type.XpLevel:
				return "L"+(targetId) + " Hero";
			}
			
			return string.Empty;
		}
	}
}
