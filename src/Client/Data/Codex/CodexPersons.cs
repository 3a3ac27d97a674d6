/*
 * Keeps the shared list of person records, filled from the PlayerPrefs cache at construction and
 * replaced by each PopulateFromJSON call, which rewrites the cache and raises OnUpdate. Callers
 * look a person up by the id field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data.Codex
{
	public class CodexPersons : IJSONEntity
	{
		public static readonly CodexPersons instance = new CodexPersons();

		private List<PersonInfo> persons = new List<PersonInfo>();


		public int version { get; private set; }

		public static event Action OnUpdate;

		public static string cache
		{
      get { return PlayerPrefs.GetString("FreezerCodexPersons", string.Empty); }
      set { PlayerPrefs.SetString("FreezerCodexPersons", value); }
		}

		public CodexPersons()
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

			persons.Clear();
			json.Get<PersonInfo>("persons", ref persons);

			cache = json.ToString();

			RaiseUpdateEvent();
		}

		public PersonInfo GetPerson(int id)
		{
			// Returns the first person with this id, or the default value when none matches.
			PersonInfo info = persons.Find(x => x.id == id);

			return info;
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
