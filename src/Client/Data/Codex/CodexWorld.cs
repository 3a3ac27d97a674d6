/*
 * Keeps the shared region list, the repair fill fraction and an expedition message, and works out
 * defence XP progress and expedition lookups from the regions. Each load replaces the regions,
 * numbers them in order, reads the two scalars, rewrites the PlayerPrefs cache and then raises
 * OnUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data.Codex
{
	public class CodexWorld : IJSONEntity
	{
		public static readonly CodexWorld instance = new CodexWorld();

		private List<RegionInfo> regions = new List<RegionInfo>();
		private float repairFillPercent = 0.3f;
		private string expeditionMessage = string.Empty;


		public int version { get; private set; }

		public static event Action OnUpdate;

		public static string cache
		{
      get { return PlayerPrefs.GetString("FreezerCodexWorld", string.Empty); }
			set { PlayerPrefs.SetString("FreezerCodexWorld", value); }
		}

		public CodexWorld()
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

			regions.Clear();
			json.Get<RegionInfo>("regions", ref regions);

			// numId is each region's position in the JSON order, so the first region gets 0 and
			// the second gets 1; regions are renumbered on every load.
			int idCounter = 0;
			foreach (RegionInfo region in regions)
			{
				region.numId = idCounter;
				idCounter++;
			}
      
			json.Get("rFP", ref repairFillPercent);
			json.Get("expM", ref expeditionMessage);
      
			cache = json.ToString();

			RaiseUpdateEvent();
		}
  
		public List<RegionInfo> GetRegions()
		{
			return regions;
		}

		public RegionInfo GetRegion(string regionId)
		{
			return regions.Find(x => x.id == regionId);
		}

		/// <summary>
		/// Finds the level reached for this xp in the region's levels, which are taken to be sorted
		/// ascending by xp. With thresholds 0, 100 and 250 and xp 150, the loop stops at i = 2.
		/// Previous is levels[0], current is levels[1] and next is levels[2], and percent is (150 -
		/// 100) / (250 - 100), which is about 0.33.
		/// </summary>
		public DefenceXPStatus GetDefenceXPStatus(string regionId, int xp)
		{
			RegionInfo region = GetRegion(regionId);

			// Negative xp returns a status holding only the xp, with no levels and no percent.
			if (xp < 0)
			{
				return new DefenceXPStatus(){ xp = xp };
			}

			int i;
			for (i = 0; i < region.levels.Count; i++)
			{
				if (xp < region.levels[i].xp)
				{
					break;
				}
			}

			DefenceXPStatus ret;
			ret = new DefenceXPStatus();
			ret.xp = xp;


			// A previous level exists only when at least two thresholds have been passed.
			if (i > 1)
			{
				ret.previousLevel = region.levels[i - 2];
			}
      
			ret.currentLevel = region.levels[i - 1];

			// At or beyond the last threshold there is no next level, so nextLevel and percent
			// keep their default values.
			if (i < region.levels.Count)
			{
				ret.nextLevel = region.levels[i];
				ret.percent = (float)(xp - ret.currentLevel.xp) / (float)(ret.nextLevel.xp - ret.currentLevel.xp);
			}
			return ret;
		}

		private void RaiseUpdateEvent()
		{
			if (OnUpdate != null)
			{
				OnUpdate.Invoke();
			}
		}

		public float GetRepairFillPercent()
		{
			return repairFillPercent;
		}
  
		public bool IsLocationIntroMine(int id)
		{
			// True when any region names this id as its intro mine location.
			return regions.Exists(x => x.introMineLocation == id);
		}

		/// <summary>
		/// Searches every region's expeditions in list order and returns the first with this id, or
		/// null when none has it.
		/// </summary>
		public ExpeditionInfo GetExpedition(int id)
		{
			foreach (RegionInfo region in regions)
			{
				foreach (ExpeditionInfo mission in region.expeditions)
				{
					if (mission.id == id)
					{
						return mission;
					}
				}
			}
			return null;
		}

		public string GetExpeditionMessage()
		{
			return expeditionMessage;
		}
	}
}
