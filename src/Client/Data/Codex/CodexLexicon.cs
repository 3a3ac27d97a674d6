/*
 * Keeps one shared lexicon of generic-stat, bonus, general and dialogue entries, filled from JSON
 * and mirrored into PlayerPrefs. The static instance is built on first use, and if a cached string
 * exists it fills itself from that string. Each later call to PopulateFromJSON replaces every
 * list, overwrites the cache and then raises OnUpdate, so listeners read the new data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data.Codex
{
	public class CodexLexicon : IJSONEntity
	{
		public static readonly CodexLexicon instance = new CodexLexicon();

		// The ids of the general entries, by the names the game's screens use
		public static class General
		{
			public const int Quest = LexiconGeneralIDs.MISSION;
		}

		private List<LexiconGenericStat> genericStats = new List<LexiconGenericStat>();
		private List<LexiconBonus> bonuses = new List<LexiconBonus>();
		private List<LexiconGeneral> generals = new List<LexiconGeneral>();
		private List<LexiconDialogue> dialogues = new List<LexiconDialogue>();


		public int version { get; private set; }

		public static event Action OnUpdate;

		public static string cache
		{
      get { return PlayerPrefs.GetString("FreezerCodexLexicon", string.Empty); }
			set { PlayerPrefs.SetString("FreezerCodexLexicon", value); }
		}

		public CodexLexicon()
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

			// Each list is cleared before Get fills it by ref, so entries from an earlier load
			// never mix with new ones; the same clear-then-fill order is used for the other three
			// lists.
			genericStats.Clear();
			json.Get<LexiconGenericStat>("genericStats", ref genericStats);

			bonuses.Clear();
			json.Get<LexiconBonus>("bonuses", ref bonuses);

			generals.Clear();
			json.Get<LexiconGeneral>("generals", ref generals);

			dialogues.Clear();
			json.Get<LexiconDialogue>("dialogues", ref dialogues);

			// The JSON is saved only after every list has been read, so the next construction
			// rebuilds the same data from the cache.
			cache = json.ToString();

			RaiseUpdateEvent();
		}

		public LexiconGenericStat GetGenericStat(GenericStat.Type type)
		{
			// Find returns the first entry with this type, or the default value when none matches.
			return genericStats.Find(x => x.type == type);
		}

		public LexiconBonus GetBonus(Bonus.Type type)
		{
			return bonuses.Find(x => x.type == type);
		}

		public LexiconGeneral GetGeneral(int id)
		{
		  // Indexes by list position, not by an id field, so the id must be a valid index into
		  // generals in the order the JSON lists them; an out-of-range value throws.
		  return generals[id];
		}

		public LexiconDialogue GetDialogue(string id)
		{
			return dialogues.Find(x => x.id == id);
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
