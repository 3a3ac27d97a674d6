/*
 * Each kind of cached data has its own store, created once per process: three SequenceCache fields
 * hold entities keyed by sequenceId, and five PageCache fields hold leaderboard pages keyed by
 * page number. The public methods only pick the store and pass the key. SequenceCache writes an
 * entity as its own JSON text under the sequence id written as a decimal string. PageCache wraps a
 * page's list in a Page object so the TTL collection stores the whole page as one JSON value. Both
 * Save paths write the store to disk straight away.
 */
using System.Collections.Generic;
using Client.Data;
using Client.Data.Codex;

/** CacheManager
 *  Keeps on the device what the server hands out once:
 *  - the mail, the defensive attack reports and the camp raid reports, each by its sequenceId, in files under
 *    Application.persistentDataPath, so they are still there on the next run (the user's current sequence ids,
 *    past which nothing is fetched again, are kept between runs too);
 *  - the leaderboard pages, by page, for LeaderboardsMenu.CACHE_TTL seconds, after which a page is fetched again.
 *  Get gives null when nothing is kept under that id or page.
 */
public static class CacheManager
{
	/// <summary>
	/// Each cache reads and writes the persistent FileKeyStore collection that its string names.
	/// </summary>
	private static readonly SequenceCache<Mail> mail = new SequenceCache<Mail>("CacheManager_Mail");
	private static readonly SequenceCache<AttackReport> defensiveAttackReports = new SequenceCache<AttackReport>("CacheManager_DefensiveAttackReports");
	private static readonly SequenceCache<CampRaidReport> campRaidReports = new SequenceCache<CampRaidReport>("CacheManager_CampRaidReports");

	/// <summary>
	/// These strings name the CachedTTLCollection storage behind each leaderboard; the two alliance
	/// boards share an entry type but not a store.
	/// </summary>
	private static readonly PageCache<LeaderboardEntry> trophyPages = new PageCache<LeaderboardEntry>("CacheManager_TrophyLeaderboard");
	private static readonly PageCache<LeaderboardEntry> armyRatingPages = new PageCache<LeaderboardEntry>("CacheManager_ArmyRatingLeaderboard");
	private static readonly PageCache<AllianceLeaderboardEntry> alliancePages = new PageCache<AllianceLeaderboardEntry>("CacheManager_AllianceLeaderboard");
	private static readonly PageCache<AllianceLeaderboardEntry> allianceArmyRatingPages = new PageCache<AllianceLeaderboardEntry>("CacheManager_AllianceArmyRatingLeaderboard");
	private static readonly PageCache<EventLeaderboardEntry> eventPages = new PageCache<EventLeaderboardEntry>("CacheManager_EventLeaderboard");

	#region Mail

	/// <summary>
	/// Counts whatever keys the mail collection holds, not only items saved during this run.
	/// </summary>
	public static int GetTotalMail()
	{
		return mail.Count;
	}

	/// <summary>
	/// Gives a new Mail rebuilt from the stored JSON on each call, or null when nothing is stored
	/// under that id.
	/// </summary>
	public static Mail GetMail(int sequenceId)
	{
		return mail.Get(sequenceId);
	}

	/// <summary>
	/// Keyed by the item's own sequenceId, so saving an item again goes to the same key.
	/// </summary>
	public static void SaveMail(Mail item)
	{
		mail.Save(item.sequenceId, item);
	}

	public static void DeleteMail(Mail item)
	{
		mail.Delete(item.sequenceId);
	}

	/// <summary>
	/// Removes the whole mail collection through keyStore.Delete rather than key by key.
	/// </summary>
	public static void DeleteAllMail()
	{
		mail.DeleteAll();
	}

	#endregion

	#region Reports

	public static int GetTotalDefensiveAttackReports()
	{
		return defensiveAttackReports.Count;
	}

	public static AttackReport GetDefensiveAttackReport(int sequenceId)
	{
		return defensiveAttackReports.Get(sequenceId);
	}

	/// <summary>
	/// Like mail, the key comes from the report itself, so the report's sequenceId must be set
	/// before saving.
	/// </summary>
	public static void SaveDefensiveAttackReport(AttackReport report)
	{
		defensiveAttackReports.Save(report.sequenceId, report);
	}

	public static void DeleteDefensiveAttackReport(AttackReport report)
	{
		defensiveAttackReports.Delete(report.sequenceId);
	}

	public static int GetTotalCampRaidReports()
	{
		return campRaidReports.Count;
	}

	public static CampRaidReport GetCampRaidReport(int sequenceId)
	{
		return campRaidReports.Get(sequenceId);
	}

	public static void SaveCampRaidReport(CampRaidReport report)
	{
		campRaidReports.Save(report.sequenceId, report);
	}

	#endregion

	#region Leaderboards

	/// <summary>
	/// Null when no page is kept under that number.
	/// </summary>
	public static List<LeaderboardEntry> GetTrophyLeaderboardPage(int page)
	{
		return trophyPages.Get(page);
	}

	public static void SaveTrophyLeaderboardPage(List<LeaderboardEntry> entries, int page)
	{
		trophyPages.Save(page, entries);
	}

	public static List<LeaderboardEntry> GetArmyRatingLeaderboardPage(int page)
	{
		return armyRatingPages.Get(page);
	}

	public static void SaveArmyRatingLeaderboardPage(List<LeaderboardEntry> entries, int page)
	{
		armyRatingPages.Save(page, entries);
	}

	public static List<AllianceLeaderboardEntry> GetAllianceLeaderboardPage(int page)
	{
		return alliancePages.Get(page);
	}

	public static void SaveAllianceLeaderboardPage(List<AllianceLeaderboardEntry> entries, int page)
	{
		alliancePages.Save(page, entries);
	}

	public static List<AllianceLeaderboardEntry> GetAllianceArmyRatingLeaderboardPage(int page)
	{
		return allianceArmyRatingPages.Get(page);
	}

	public static void SaveAllianceArmyRatingLeaderboardPage(List<AllianceLeaderboardEntry> entries, int page)
	{
		allianceArmyRatingPages.Save(page, entries);
	}

	public static List<EventLeaderboardEntry> GetEventLeaderboardPage(int page)
	{
		return eventPages.Get(page);
	}

	public static void SaveEventLeaderboardPage(List<EventLeaderboardEntry> entries, int page)
	{
		eventPages.Save(page, entries);
	}

	#endregion

	/// <summary>
	/// Entities kept by sequence id, one file each, as their own JSON.
	/// </summary>
	private class SequenceCache<T> where T : class, IJSONEntity, IJSONEncodable, new()
	{
		private readonly string collection;

		public SequenceCache(string collection)
		{
			this.collection = collection;
		}

		/// <summary>
		/// Looked up on every access through FileKeyStore.Get rather than held in a field.
		/// </summary>
		private FileKeyStore keyStore { get { return FileKeyStore.Get(collection, FileKeyStore.StorageType.Persistent); } }

		public int Count { get { return keyStore.Count; } }

		public T Get(int sequenceId)
		{
			// The key is the id's decimal text, e.g. 42 gives "42"; a missing key gives the null
			// default.
			string json = keyStore.GetValue(sequenceId.ToString(), null);
			// An empty stored value is treated the same as a missing one.
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			// The new() constraint builds a blank entity, which then fills itself from the parsed
			// JSON.
			T item = new T();
			item.PopulateFromJSON(new JSONWrapper(json));
			return item;
		}

		public void Save(int sequenceId, T item)
		{
			keyStore.SetValue(sequenceId.ToString(), item.ConvertToJSON());
			// Saving after every write keeps the entry on disk for the next run.
			keyStore.Save();
		}

		public void Delete(int sequenceId)
		{
			keyStore.DeleteValue(sequenceId.ToString());
		}

		public void DeleteAll()
		{
			keyStore.Delete();
		}
	}

	/// <summary>
	/// Leaderboard pages kept by page number for LeaderboardsMenu.CACHE_TTL seconds.
	/// </summary>
	private class PageCache<T> where T : IJSONEntity, IJSONEncodable, new()
	{
		private readonly CachedTTLCollection<Page<T>> pages;

		public PageCache(string storageName)
		{
			// The TTL is passed as whole seconds; the cast drops any fractional part.
			pages = new CachedTTLCollection<Page<T>>(storageName, (int)LeaderboardsMenu.CACHE_TTL);
		}

		public List<T> Get(int page)
		{
			Page<T> cached = pages.Get(page.ToString());
			// Only the list goes back to callers; the Page wrapper stays inside the cache.
			return cached == null ? null : cached.entries;
		}

		public void Save(int page, List<T> entries)
		{
			pages.Set(page.ToString(), new Page<T> { entries = entries });
			// The page is written to disk as soon as it is set.
			pages.keyStore.Save();
		}
	}

	private class Page<T> : IJSONEncodable, IJSONEntity where T : IJSONEntity, IJSONEncodable, new()
	{
		public List<T> entries = new List<T>();

		public void PopulateFromJSON(JSONWrapper json)
		{
			// Cleared first so the page holds only the entries read from this JSON.
			entries.Clear();
			json.Get<T>("entries", ref entries);
		}

		public string ConvertToJSON()
		{
			JSONWrapper json = new JSONWrapper();
			// Stored shape: an object with one "entries" array of the entries' own JSON.
			json.Put<T>("entries", entries);
			return json.ConvertToJSON();
		}
	}
}
