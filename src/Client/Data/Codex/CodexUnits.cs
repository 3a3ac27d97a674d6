/*
 * Keeps the shared list of unit records, filled from the PlayerPrefs cache at construction and
 * replaced by each PopulateFromJSON call, which rewrites the cache and raises OnUpdate. Callers
 * fetch one unit by its UnitInfo.Type or the whole list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data.Codex
{
	public class CodexUnits : IJSONEntity
	{
		public static readonly CodexUnits instance = new CodexUnits();

		private List<UnitInfo> units = new List<UnitInfo>();


		public int version { get; private set; }

		public static event Action OnUpdate;

		public static string cache
		{
      get { return PlayerPrefs.GetString("FreezerCodexUnits", string.Empty); }
      set { PlayerPrefs.SetString("FreezerCodexUnits", value); }
		}

		public CodexUnits()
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

			units.Clear();
			json.Get<UnitInfo>("units", ref units);

			cache = json.ToString();

			RaiseUpdateEvent();
		}
  
		public UnitInfo Get(UnitInfo.Type type)
		{
			// Returns the first unit of this type, or the default value when none matches;
			// Cost.GetDetails reads a unit's name through this method.
			UnitInfo info = units.Find(x => x.type == type);

			return info;
		}

		public List<UnitInfo> GetAllUnits()
		{
		  // Returns the live list, not a copy.
		  return units;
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
