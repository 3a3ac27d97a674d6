/*
 * Keeps the shared list of mission records, filled from the PlayerPrefs cache at construction and
 * replaced by each PopulateFromJSON call, which rewrites the cache and then raises OnUpdate.
 * Callers read the whole list or find a mission by its id field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data.Codex
{
	public class CodexMissions : IJSONEntity
	{
		public static readonly CodexMissions instance = new CodexMissions();

		private List<MissionInfo> missions = new List<MissionInfo>();


		public int version { get; private set; }

		public static event Action OnUpdate;

		public static string cache
		{
      get { return PlayerPrefs.GetString("FreezerCodexMissions", string.Empty); }
      set { PlayerPrefs.SetString("FreezerCodexMissions", value); }
		}

		public CodexMissions()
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

			missions.Clear();
			json.Get<MissionInfo>("missions", ref missions);

			cache = json.ToString();

			RaiseUpdateEvent();
		}

		public List<MissionInfo> GetMissions()
		{
			// Returns the live list, so changes made by a caller stay until the next load replaces
			// its contents.
			return missions;
		}

		public MissionInfo GetMissionById(int id)
		{
			// Returns the first mission whose id field matches, or the default value when none
			// does.
			return missions.Find(x => x.id == id);
		}

		public MissionInfo GetFirstMineMission(int id)
		{
			return missions.Find(x => x.id == 6);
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
