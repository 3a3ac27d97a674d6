/*
 * Keeps placeable definitions and one damage multiplier read from JSON, persisting the payload in
 * PlayerPrefs for reload when the static instance is built. Lookups filter the list by type, by
 * category or by a non-negative order, and all read the state last set by PopulateFromJSON.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class CodexDefences : IJSONEntity
	{
		public static readonly CodexDefences instance = new CodexDefences();
		
		public static event Action OnUpdate;
		
		#region data
		
		public int version { get; private set; }

		/// <summary>
		/// Starts at 1 and is not reset by PopulateFromJSON; it is only read from the cDM key.
		/// </summary>
		private float corruptedDamageMultiplier = 1;

		private List<PlaceableInfo> placeables = new List<PlaceableInfo>();

		#endregion

		public CodexDefences()
		{
			if(!string.IsNullOrEmpty(cache))
				PopulateFromJSON(new JSONWrapper(cache));
		}

		public static string cache 
		{
			get { return PlayerPrefs.GetString("FreezerCodexDefences", string.Empty); }
			set { PlayerPrefs.SetString("FreezerCodexDefences", value); }
		}
		
		public void PopulateFromJSON(JSONWrapper json)
		{
			if(json == null) throw new UnityException("NOPE");
			
			this.version = json.GetInt("version", 0);

			placeables.Clear();
			json.Get<PlaceableInfo>("placeables", ref placeables);

			json.Get("cDM", ref corruptedDamageMultiplier);

			cache = json.ToString();
			
			RaiseUpdateEvent();
		}
	
		public List<PlaceableInfo> GetPlaceables()
		{
			return placeables;
		}

		public List<PlaceableInfo> GetUserPlaceables()
		{
			// Entries with a negative order are left out, e.g. orders 2, -1 and 0 keep the first
			// and the last.
			return placeables.FindAll(obj => obj.order >= 0);
		}

		public PlaceableInfo Get(PlaceableInfo.Type type)
		{
			PlaceableInfo placeableInfo = placeables.Find(obj => obj.type == type);
			return placeableInfo;
		}

		public float GetCorruptedDamageMultiplier()
		{
			return corruptedDamageMultiplier;
		}

		public List<PlaceableInfo> GetPlaceablesByCategory(PlaceableInfo.Category category)
		{
			List<PlaceableInfo> infos = placeables.FindAll(obj => obj.category == category);
			return infos;
		}

		private void RaiseUpdateEvent()
		{
			if(OnUpdate != null) OnUpdate();
		}
	}
}
