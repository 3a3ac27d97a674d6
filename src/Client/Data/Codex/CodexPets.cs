/*
 * Keeps the shared list of pet records, filled from the PlayerPrefs cache at construction and
 * replaced by each PopulateFromJSON call, which rewrites the cache and raises OnUpdate. Callers
 * look a pet up by its PetInfo.Type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data.Codex
{
	public class CodexPets : IJSONEntity
	{
		public static readonly CodexPets instance = new CodexPets();

		private List<PetInfo> pets = new List<PetInfo>();


		public int version { get; private set; }

		public static event Action OnUpdate;

		public static string cache
		{
      get { return PlayerPrefs.GetString("FreezerCodexPets", string.Empty); }
      set { PlayerPrefs.SetString("FreezerCodexPets", value); }
		}

		public CodexPets()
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

			pets.Clear();
			json.Get<PetInfo>("pets", ref pets);

			cache = json.ToString();

			RaiseUpdateEvent();
		}
	
		public PetInfo GetPet(PetInfo.Type type)
		{
			// Returns the first pet of this type, or the default value when none matches.
			PetInfo info = pets.Find(x => x.type == type);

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
