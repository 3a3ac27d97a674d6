/*
 * One level of a region's mine defence, holding its limits, gold production, costs and
 * requirements read from JSON. The id is not read here, since RegionInfo assigns it after loading.
 * The timing helpers scale production by the current user's mine speed multiplier.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Client.Data.Codex
{
	public class RegionDefenceLevel : IJSONEntity
	{
		public int			id						= 0;
		public int			xp						= 0;
		public int			numSections				= 0;
		public int			maxCredits				= 0;
		public float		goldPerMinute			= 0;
		public int			goldCapacity			= 0;
		public string		description				= ""; 
		public int			lockDuration			= 0;
		public List<Requirement>	requirements	= new List<Requirement>();
		public List<Cost>	costs					= new List<Cost>();
		public int			mineHealth				= 0;
		public int			attackTime				= 0;
		public int			towerLimit				= 0;
		public int			unitLimit				= 0;
		public int			trapLimit				= 0;
		public int			wallLimit				= 0;
		public int			upgradeTime				= 0;

		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("xp", ref xp);
			json.Get("nS", ref numSections);
			json.Get("mC", ref maxCredits);			
			json.Get("d", ref description);
			
			requirements.Clear();
			json.Get("r", ref requirements);
			
			costs.Clear();
			json.Get("c", ref costs);
			
			json.Get("gPM", ref goldPerMinute);
			json.Get("gC", ref goldCapacity);
			json.Get("lD", ref lockDuration);
			json.Get("mH", ref mineHealth);
			
			json.Get("aT", ref attackTime);
			
			json.Get("toL", ref towerLimit);
			json.Get("uL", ref unitLimit);
			json.Get("trL", ref trapLimit);
			json.Get("wL", ref wallLimit);

			json.Get("uT", ref upgradeTime);
		}

		/// <summary>
		/// Seconds to fill the full gold capacity, computed as capacity divided by the boosted gold
		/// per minute, times 60, rounded down. For example, a capacity of 600 at 10 per minute with
		/// a multiplier of 1.5 takes 40 minutes, which is 2400 seconds.
		/// </summary>
		public int GetSecondsToFill()
		{
			float speedMod = 1;

			FreezerUserData3 userData = ClientManager.client.userData;

			speedMod = (float)userData.stats.GetMineSpeedMultiplier();
						
			return Mathf.FloorToInt(goldCapacity / (goldPerMinute * speedMod) * 60);
		}

		/// <summary>
		/// Same formula as GetSecondsToFill, but for an arbitrary gold amount. For example, 150
		/// gold at 10 per minute with a multiplier of 1 gives 900 seconds.
		/// </summary>
		public int GetSecondsToGoldAmount(int goldAmount)
		{
			float speedMod = 1;

			FreezerUserData3 userData = ClientManager.client.userData;

			speedMod = (float)userData.stats.GetMineSpeedMultiplier();

			return Mathf.FloorToInt(goldAmount / (goldPerMinute * speedMod) * 60);
		}

		/// <summary>
		/// Only Towers, Units, Traps and Walls have limits; Decorations, Misc and any other value
		/// return 0.
		/// </summary>
		public int GetCategoryLimit(PlaceableInfo.Category category)
		{
			switch (category)
			{
			case PlaceableInfo.Category.Towers:
				return towerLimit;

			case PlaceableInfo.Category.Units:
				return unitLimit;

			case PlaceableInfo.Category.Traps:
				return trapLimit;

			case PlaceableInfo.Category.Walls:
				return wallLimit;
			}

			return 0;
		}

		/// <summary>
		/// Uses the amount of the first gold entry in costs.
		/// </summary>
		public int GetGoldCost()
		{
			return costs.Find(obj=>obj.type == Cost.Type.Gold).amount;
		}
	}
}
