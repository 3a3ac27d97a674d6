/*
 * Static data for one world region: its levels, scouting costs, starting units and expeditions,
 * read from short JSON keys. After loading, PopulateFromJSON numbers the levels from 1, takes
 * maxXP from the last level, and stamps the region id onto each expedition. The scout cost helpers
 * combine this data with the current user's hero level.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Client.Data.Codex
{
	public class RegionInfo : IJSONEntity
	{
		public string		id;
		public int			maxXP				= 0;
		public string		name;
		public string		description;
		public int			maxScoutCost;
		public int			scoutGap;
		public int			scoutAmount;
		public MapPosition	mapPosition			= new MapPosition();
		public int			introMineLocation;
		public int			timeUntilNewScout;
		public List<SectionWeightGroup>	sections	= new List<SectionWeightGroup>();

		public List<Requirement>		requirements	= new List<Requirement>();
		public List<RegionDefenceLevel> levels			= new List<RegionDefenceLevel>();
		public List<Cost>				costs			= new List<Cost>();
		public List<Cost>				scoutCosts		= new List<Cost>();
		public List<int>				scoutHeroLevelCosts	= new List<int>();

		public List<PlaceableDef>		initUnits		= new List<PlaceableDef>();
		public List<ExpeditionInfo>		expeditions		= new List<ExpeditionInfo>();

		public bool			isUnlocked		= false;
		public int			numId			= 0;

		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("_id", ref id);
			json.Get("n", ref name);
			json.Get("d", ref description);

			sections.Clear();
			json.Get("s", ref sections);
			
			requirements.Clear();
			json.Get("r", ref requirements);

			levels.Clear();
			json.Get("l", ref levels);

			// Region levels are numbered from 1, unlike placeable and unit levels, which start at
			// 0.
			int count = 1;
			
			levels.ForEach(obj=>
			               		{ 
									obj.id = count; 
									count++;
								});

			// maxXP stays at its previous value when no levels are present.
			if (levels.Count > 0)
			{
				maxXP = levels[levels.Count - 1].xp;
			}
		
			
			costs.Clear();
			json.Get("c", ref costs);
			
			scoutCosts.Clear();
			json.Get("sC", ref scoutCosts);

			scoutHeroLevelCosts.Clear();
			json.Get("sHLC", ref scoutHeroLevelCosts);
			
			json.Get("p", ref mapPosition);
			json.Get("mSC", ref maxScoutCost);			
			json.Get("sG", ref scoutGap);			
			json.Get("sA", ref scoutAmount);
			json.Get("iML", ref introMineLocation);
			json.Get("tUNS", ref timeUntilNewScout);
		
			initUnits.Clear();
			json.Get("iU", ref initUnits);
		
			json.Get("iUL", ref isUnlocked);
		
			expeditions.Clear();
			json.Get("ex", ref expeditions);

			// Relies on id having been read at the start of this method, so the _id read must stay
			// before this loop.
			foreach (ExpeditionInfo exp in expeditions)
			{
				exp.regionId = id;
			}
		}

		/// <summary>
		/// Multiplies the gold scout cost by the hero level id, then caps it. For example, 50 gold
		/// at level 4 gives 200, and a maxScoutCost of 150 lowers that to 150.
		/// </summary>
		public int GetScoutGoldCost()
		{
			int goldCost = scoutCosts.Find(obj=>obj.type == Cost.Type.Gold).amount * ClientManager.client.userData.resources.xpStatus.currentLevel.id;
		
			if (goldCost > maxScoutCost)
			{
				goldCost = maxScoutCost;
			}

			return goldCost;
		}

		/// <summary>
		/// Uses the hero level minus one as the index and clamps it to the last entry. For example,
		/// level 12 with 10 entries reads index 9.
		/// </summary>
		public int GetScoutGoldCostByLevel()
		{
			int levelIndex = ClientManager.client.userData.resources.xpStatus.currentLevel.id - 1;

			if (levelIndex >= scoutHeroLevelCosts.Count)
			{
				levelIndex = scoutHeroLevelCosts.Count - 1;
			}
			return scoutHeroLevelCosts[levelIndex];
		}

		/// <summary>
		/// Only region "b" appends its unlock requirements. Other listed ids show fixed text, and
		/// unknown ids show "Coming soon".
		/// </summary>
		public string GetComingSoonText()
		{
			switch (id)
			{
			case "b":
				return "The most ancient corner of the Forest hides much forgotten knowledge...\n\n" +
				"Unlocks at "+Requirement.GetDebugText(requirements);
				
			case "c":
				return "In the shadow of the Grey Mountains, the darkness grasps and grows red...\n\n[Undiscovered]";
				
			case "d":
				return "Beyond the Northern plains all life has turned to ash and rock...\n\n[Undiscovered]";
				
			case "e":
				return "Amongst the giant Sandrock Moai, eyes flash and voices beep...\n\n[Undiscovered]";
			}

			return "Coming soon";
		}

		/// <summary>
		/// Regions "a" and "b" share the same position; any other id gets Vector3.zero.
		/// </summary>
		public static Vector3 GetMyMinePosition(string id)
		{
			switch (id)
			{
			case "a":
				return new Vector3(-2, -16, 0);

			case "b":
				return new Vector3(-2, -16, 0);
			}
			
			return Vector3.zero;
		}
	}
}
