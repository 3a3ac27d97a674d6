/*
 * Holds a user's stats record, fills it from a JSON object with short keys and writes it back with
 * the same keys. Init must run first, because it supplies the FileKeyStore that the dataStore
 * getter reads from. Both PopulateFromJSON and UpdateDataStore only queue a JSON string, and
 * ProcessSaveStorage later writes it to storage under one fixed key. Subscribers to onUpdated are
 * told only when an incoming sync id is higher than the current one.
 */
using System;
using System.Collections.Generic;

using Client.Data.Codex;

namespace Client.Data
{
	public class FreezerUserData3StatsDef : IJSONEncodable, IJSONEntity {
		public List<MineStats2> mineStats = new List<MineStats2>();

        public enum RaidStatus
        {
            open,
            attackIntent,
            underAttack,
            /// <summary>
            /// Alias sharing the value of open, so both names parse and compare equal.
            /// </summary>
            OPEN = open
        }

        public RaidStatus raidStatus;

		public int syncId;
		public int logLevel;

		public string raidLockedBy;
		public MongoDate raidLockedUntil = new MongoDate();

        public AttackRankDef attackRank = new AttackRankDef();
        public LorianAllyDef lorianAllyDef = new LorianAllyDef();

        public int armyRatingRank;

		public int allianceSyncId;
		public string allianceId = string.Empty;

        public MongoDate villageShieldUntil = new MongoDate();

		public int clientLogging;
		
		public EventStatsDef eventStats = new EventStatsDef();

		private string queueDataStore = string.Empty;
		private FileKeyStore storage;

		public FreezerUserData3StatsDef() {

        }

		public event Action onUpdated;

		/// <summary>
		/// The getter reads the saved copy from storage, but the setter only queues a value; the
		/// queued value is not visible through the getter until ProcessSaveStorage runs.
		/// </summary>
		private string dataStore {
			get {
				return storage.GetValue("FreezerUserDataStoreServer", "{}");
			}
			set {
				queueDataStore = value;
			}
		}

		public void ProcessSaveStorage() {
			// Empty means nothing is queued, so calling this repeatedly writes at most once per
			// queued value.
			if(queueDataStore.Length > 0) {
				storage.SetValue("FreezerUserDataStoreServer", queueDataStore);
				queueDataStore = string.Empty;
			}
		}

		public void UpdateDataStore() {
			dataStore = ConvertToJSON();
		}
		
		public void Init(FileKeyStore storage) {
			// Starting at -1 means any later sync id of 0 or more counts as newer and raises
			// onUpdated.
			syncId = -1;
			logLevel = -1;
			this.storage = storage;
		}

		public void PopulateFromJSON(JSONWrapper json) {
			int oldSyncId = syncId;
			
			json.Get("sId", ref syncId);
			
			json.Get("lL", ref logLevel);
			
			// Cleared before refilling so that regions absent from the new data do not linger.
			mineStats.Clear();
			Dictionary<string, MineStats2> mineStatsDict = json.GetDictionary<MineStats2>("mS");
			if(mineStatsDict != null) {
				foreach(KeyValuePair<string, MineStats2> kvp in mineStatsDict) {
					mineStats.Add(kvp.Value);
				}
			}

			json.Get<AttackRankDef>("aR", ref attackRank);
			json.Get<LorianAllyDef>("lAD", ref lorianAllyDef);

			json.Get<EventStatsDef>("eS", ref eventStats);

			allianceId = string.Empty;
			json.Get("aId", ref allianceId);
			
			json.Get("aS", ref allianceSyncId);

			json.Get("cL", ref clientLogging);

            raidStatus = json.GetEnum<RaidStatus>("rS", RaidStatus.open);

            json.Get<MongoDate>("rLU", ref raidLockedUntil);
            json.Get("rLB", ref raidLockedBy);


            json.Get<MongoDate>("vSU", ref villageShieldUntil);

            json.Get("aRR", ref armyRatingRank);

			// Queues the raw incoming JSON, not a re-serialised copy of this object.
			dataStore = json.ToString();
			
			if(syncId > oldSyncId) {
				if(onUpdated != null) {
					onUpdated();
				}
			}
		}

		public virtual string ConvertToJSON() {
			JSONWrapper json = new JSONWrapper();
			
			json.Put("sId", syncId);
			
			json.Put("lL", logLevel);
			
			JSONWrapper msJson = new JSONWrapper();
			foreach(MineStats2 mineStat in mineStats) {
				// Keyed by region, which is the same dictionary shape that PopulateFromJSON reads
				// back.
				msJson.Put(mineStat.region, mineStat);
			}
			json.Put("mS", msJson);

			json.Put("aR", attackRank);
			json.Put("lAD", lorianAllyDef);

			json.Put("eS", eventStats);

			json.Put("aId", allianceId);
			
			json.Put("aS", allianceSyncId);

			json.Put("cL", clientLogging);

			json.Put("rS", raidStatus.ToString());

			json.Put("rLU", raidLockedUntil);

			json.Put("rLB",raidLockedBy);

            json.Put("vSU", villageShieldUntil);

            json.Put("aRR", armyRatingRank);
            
			return json.ConvertToJSON();
		}
		
		public MineStats2 GetMineStats(string region) {
			// Returns the first entry for the region, or null if there is none.
			return mineStats.Find( delegate(MineStats2 obj) { return obj.region == region; } );
		}

        public float GetMineSpeedMultiplier() {           
			return 1.0f;
		}

        public void CheckForRaidCampAttack()
        {
            // Reads the shared client stats rather than this instance. Example: now 1000, locked
            // until 950, timeout 120 gives 50 < 120, so the overlay opens while the status is
            // underAttack.
            if ((ClientManager.client.serverAdjustedUTC.sec - ClientManager.client.userData.stats.raidLockedUntil.sec < CodexVillage.instance.GetRaidCampTimeout()) && ClientManager.client.userData.stats.raidStatus == RaidStatus.underAttack)
            {
                if (WindowManager2.GetInstance().currentWindow == null || !(WindowManager2.GetInstance().currentWindow is UserRaidCampUnderAttackMenu))
                {
                    WindowManager2.GetInstance().OpenWindowOverlay<UserRaidCampUnderAttackMenu>();
                }
            }
        }

        public bool IsVillageShielded()
        {
            // Strictly greater, so the shield has ended at the exact second it expires.
            return villageShieldUntil.sec > ClientManager.client.serverAdjustedUTC.sec;
        }
	}
}
