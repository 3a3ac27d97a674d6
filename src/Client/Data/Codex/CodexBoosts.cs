/*
 * Keeps boost definitions parsed from JSON, mirrors the payload into PlayerPrefs and restores it
 * when the static instance is built. After PopulateFromJSON swaps in the new list and fires
 * OnUpdate, callers read boosts by id or by the category and type of a placeable.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class CodexBoosts : IJSONEntity
	{
		public static readonly CodexBoosts instance = new CodexBoosts();
		
		public static event Action OnUpdate;
		
		#region data
		
		public int version { get; private set; }

		private List<BoostInfo> boosts = new List<BoostInfo>();

		#endregion

		public CodexBoosts()
		{
			if(!string.IsNullOrEmpty(cache))
				PopulateFromJSON(new JSONWrapper(cache));
		}

		public static string cache 
		{
			get { return PlayerPrefs.GetString("FreezerCodexBoosts", string.Empty); }
			set { PlayerPrefs.SetString("FreezerCodexBoosts", value); }
		}
		
		public void PopulateFromJSON(JSONWrapper json)
		{
			if(json == null) throw new UnityException("NOPE");
			
			this.version = json.GetInt("version", 0);

			boosts.Clear();
			json.Get<BoostInfo>("boosts", ref boosts);

			cache = json.ToString();
			
			RaiseUpdateEvent();
		}
	
		public List<BoostInfo> GetBoosts()
		{
			return boosts;
		}

		public List<BoostInfo> GetAllBoostsByPlaceableInfo(PlaceableInfo placeableInfo)
		{
			PlaceableInfo.Category category = placeableInfo.category;
			PlaceableInfo.Type type = placeableInfo.type;
			// Category matches come first, then type matches, each in list order; a boost naming
			// both appears twice, e.g. A by category, B by type and C by both gives A, C, B, C.
			List<BoostInfo> boostsByCategory = boosts.FindAll(obj => obj.placeableCategories.Exists(obj2 => obj2 == category));
			List<BoostInfo> boostsByTypes = boosts.FindAll(obj => obj.placeableTypes.Exists(obj2 => obj2 == type));
			boostsByCategory.AddRange(boostsByTypes);
			return boostsByCategory;
		}

		public BoostInfo GetBoost(int id)
		{
			BoostInfo boostInfo = boosts.Find(obj => obj.id == id);
			return boostInfo;
		}

		private void RaiseUpdateEvent()
		{
			if(OnUpdate != null) OnUpdate();
		}
	}
}
