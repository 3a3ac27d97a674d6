/*
 * Keeps the village settings: building definitions, building limit levels, raid camp settings,
 * builder count and per-troop factors for army rating and daily crystal reward. It loads, caches
 * and raises OnUpdate like the other codex classes. The getters read the stored fields directly.
 * The two troop lookups map each of four UnitInfo.Type values to its own factor and return 0 for
 * any other type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data.Codex
{
	public class CodexVillage : IJSONEntity
	{
		public static readonly CodexVillage instance = new CodexVillage();
		
		/// <summary>
		/// These eight factors start at 0 and are filled from short JSON keys in PopulateFromJSON;
		/// the "aR" keys feed army rating and the "dCR" keys feed daily crystal reward.
		/// </summary>
		private float armyRatingSoldierFactor;
		private float armyRatingArcherFactor;
		private float armyRatingMageFactor;
		private float armyRatingChampionFactor;
		private float dailyCrystalRewardSoldierFactor;
		private float dailyCrystalRewardArcherFactor;
		private float dailyCrystalRewardMageFactor;
		private float dailyCrystalRewardChampionFactor;

		private List<VillageBuildingInfo> buildings = new List<VillageBuildingInfo>();
		private List<VillageBuildingLimitsLevel> buildingLimits = new List<VillageBuildingLimitsLevel>();
		/// <summary>
		/// Field initializers give the values in use before the first load: boost requirement 20,
		/// raid camp limit 5, timeout 300 and one builder.
		/// </summary>
		private int architectLevelBoostRequirement = 20;
		
		private int raidCampLimit = 5;
		private DefenceDef raidCampDefence = new DefenceDef();
    private int raidCampTimeout = 300;
		private int numBuilders = 1;

		public int version { get; private set; }

		public static event Action OnUpdate;

		public static string cache
		{
      get { return PlayerPrefs.GetString("FreezerCodexVillage", string.Empty); }
      set { PlayerPrefs.SetString("FreezerCodexVillage", value); }
		}

		public CodexVillage()
		{
			if (!string.IsNullOrEmpty(cache))
			{
				PopulateFromJSON(new JSONWrapper(cache));
			}
		}

		public void PopulateFromJSON(JSONWrapper json)
		{
			if (json == null)
			{
				throw new UnityException("NOPE");
			}

			version = json.GetInt("version", 0);
			
			buildings.Clear();
			json.Get<VillageBuildingInfo>("buildings", ref buildings);

			buildingLimits.Clear();
			json.Get<VillageBuildingLimitsLevel>("buildingLimits", ref buildingLimits);

			// Unlike the lists, these scalars and raidCampDefence are not reset first, so after a
			// reload their values depend on how Get treats a key that is absent.
			json.Get("archBoostReq", ref architectLevelBoostRequirement);

			json.Get<DefenceDef>("raidCampDefence", ref raidCampDefence);
			json.Get("raidCampLimit", ref raidCampLimit);
			json.Get("numBuilders", ref numBuilders);
      json.Get("raidCampTimeout", ref raidCampTimeout);
			json.Get("aRSF", ref armyRatingSoldierFactor);
			json.Get("aRAF", ref armyRatingArcherFactor);
			json.Get("aRMF", ref armyRatingMageFactor);
			json.Get("aRCF", ref armyRatingChampionFactor);
			json.Get("dCRSF", ref dailyCrystalRewardSoldierFactor);
			json.Get("dCRAF", ref dailyCrystalRewardArcherFactor);
			json.Get("dCRMF", ref dailyCrystalRewardMageFactor);
			json.Get("dCRCF", ref dailyCrystalRewardChampionFactor);
			cache = json.ToString();

			RaiseUpdateEvent();
		}

		public List<VillageBuildingInfo> GetBuildings()
		{
			// Returns the live list; the overload below builds a new list holding only one
			// category.
			return buildings;
		}

		public List<VillageBuildingInfo> GetBuildings(VillageBuildingInfo.Category category)
		{
			return buildings.FindAll(x => x.category == category);
		}

		public VillageBuildingInfo GetBuilding(int id)
		{
			// Matches the id field, not the position; returns the default value when no building
			// matches.
			return buildings.Find(x => x.id == id);
		}

		public List<VillageBuildingLimitsLevel> GetBuildingLimits()
		{
			return buildingLimits;
		}

		public int GetArchitectLevelBoostRequirement()
		{
			return architectLevelBoostRequirement;
		}

		private void RaiseUpdateEvent()
		{
			if (OnUpdate != null)
			{
				OnUpdate.Invoke();
			}
		}

		public DefenceDef GetRaidCampDefence()
		{
			return raidCampDefence;
		}

		public int GetRaidCampLimit()
		{
			return raidCampLimit;
		}

		public int GetRaidCampTimeout()
		{
			return raidCampTimeout;
		}

		public int GetNumBuilders()
		{
			return numBuilders;
		}
		
		/// <summary>
		/// For example, Archer returns the factor read from "aRAF"; any type other than Soldier,
		/// Archer, Mage or Champion returns 0.
		/// </summary>
		public float GetArmyRatingByTroop(UnitInfo.Type troopType)
		{
			switch (troopType)
			{
			case UnitInfo.Type.Soldier:
				return armyRatingSoldierFactor;
			case UnitInfo.Type.Archer:
				return armyRatingArcherFactor;
			case UnitInfo.Type.Mage:
				return armyRatingMageFactor;
			case UnitInfo.Type.Champion:
				return armyRatingChampionFactor;
			default:
				return 0.0f;
			}
		}

		/// <summary>
		/// Uses the same type-to-field mapping as GetArmyRatingByTroop, reading the factors loaded
		/// from the "dCR" keys.
		/// </summary>
		public float GetDailyCrystalRewardByTroop(UnitInfo.Type troopType)
		{
			switch (troopType)
			{
			case UnitInfo.Type.Soldier:
				return dailyCrystalRewardSoldierFactor;
			case UnitInfo.Type.Archer:
				return dailyCrystalRewardArcherFactor;
			case UnitInfo.Type.Mage:
				return dailyCrystalRewardMageFactor;
			case UnitInfo.Type.Champion:
				return dailyCrystalRewardChampionFactor;
			default:
				return 0.0f;
			}
		}
	}
}
