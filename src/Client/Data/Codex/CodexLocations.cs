/*
 * Keeps the shared list of location records, filled from the PlayerPrefs cache at construction and
 * replaced by each later PopulateFromJSON call, which also rewrites the cache and raises OnUpdate.
 * Lookups return the whole list, the locations of one region, or one location by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data.Codex
{
	public class CodexLocations : IJSONEntity
	{
		public static readonly CodexLocations instance = new CodexLocations();

		private List<LocationInfo> locations = new List<LocationInfo>();


		public int version { get; private set; }

		public static event Action OnUpdate;

		public static string cache
		{
      get { return PlayerPrefs.GetString("FreezerCodexLocations", string.Empty); }
      set { PlayerPrefs.SetString("FreezerCodexLocations", value); }
		}

		public CodexLocations()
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

			locations.Clear();
			json.Get<LocationInfo>("locations", ref locations);

			cache = json.ToString();

			RaiseUpdateEvent();
		}

		public List<LocationInfo> GetLocations()
		{
			// Returns the live list, not a copy, so a caller that changes it changes the codex's
			// data until the next load.
			return locations;
		}

		public List<LocationInfo> GetLocationsByRegion(string regionId)
		{
			// Builds a new list on each call, matching region by string equality; it is empty when
			// no location has that region.
			return locations.FindAll(x => x.region == regionId);
		}

		public LocationInfo GetLocationById(int id)
		{
			return locations.Find(x => x.id == id);
		}

		private void RaiseUpdateEvent()
		{
			if (OnUpdate != null)
			{
				OnUpdate.Invoke();
			}
		}
	}
}
