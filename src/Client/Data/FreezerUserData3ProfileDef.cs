/*
 * Holds the player's profile: hero colours and gear, tutorial progress, last loadouts, reward and
 * scouting times, read markers for mail and news, and play time. It saves the same way as the
 * other user-data parts: JSON is queued under its own FileKeyStore key and written by
 * ProcessSaveStorage. Most setters, and any update from the hero, call OnChanged. Reward getters
 * compare the stored claim times with the server-adjusted clock, and CheckNews is a coroutine that
 * opens news overlays.
 */
using System.Collections;
using System.Collections.Generic;
using Client.Data.Codex;

namespace Client.Data {
	public class FreezerUserData3ProfileDef : ClientSyncEntityDef {
		public UnityEngine.Color colour1;
		public UnityEngine.Color colour2;
		public UnityEngine.Color hairColour;
		public HeroDef hero;

		/// <summary>
		/// The XP level last announced. CheckXP in the resources part compares the current level
		/// with it, and VerifyXPNotification sets it.
		/// </summary>
		public int lastNotifiedXPLevel = 1;
		public int lastNotifiedHQLevel = -1;
		public int currentTutorialStage;
		public int newMissionsLastSeen;

		public List<int> previousLoadoutItems = new List<int>();
        public List<int> previousLoadoutIndTroops = new List<int>();

		public int tutorialESDone;
		public int tutorialPDDone;

		public MongoDate lastDailyRewardCollected = new MongoDate();
		public MongoDate lastDailyCrystalRewardCollected = new MongoDate();

        public int maxLevelReached;
        public int maxLevelXpReached;

        // stats for pager
        public int totalPlayTime;
		public MongoDate lastScouted = new MongoDate();
		public MongoDate lastScoutedB = new MongoDate();

        public ClientProfile.ControlMode controlMode;

        public int lastReadMail;
        public int lastReadNews;
        public int lastOpenedEvent;

		public int lastClearedCampRaidReportId;

		public int curGuildNotificationSyncId;

		private string queueDataStore = string.Empty;
		private FileKeyStore storage;

		/// <summary>
		/// Subscribes to hero.onUpdated so that hero changes raise this profile's OnChanged.
		/// </summary>
		public FreezerUserData3ProfileDef() {
			hero = new HeroDef();
			hero.onUpdated += HandleOnHeroUpdated;
		}

		private string dataStore {
			get {
				return storage.GetValue("FreezerUserData3StoreClientProfile", "{}");
			}
			set {
				queueDataStore = value;
			}
		}

		public void ProcessSaveStorage() {
			if(queueDataStore.Length > 0) {
				storage.SetValue("FreezerUserData3StoreClientProfile", queueDataStore);
				queueDataStore = string.Empty;
			}
		}

		/// <summary>
		/// Sets syncId to -1 and keeps the storage that later saves and Clear use.
		/// </summary>
		public void Init(FileKeyStore storage) {
			this.syncId = -1;
			this.storage = storage;
		}

		public void UpdateDataStore() {
			dataStore = ConvertToJSON();
		}

		/// <summary>
		/// Needs Init first. It resets syncId to -1 and deletes the whole store.
		/// </summary>
		public void Clear() {
			syncId = -1;
			storage.Delete();
		}
		
		/// <summary>
		/// A missing colour key falls back to "000000". The keys here must match those written by
		/// CreateJSON.
		/// </summary>
		public override void PopulateFromJSON(JSONWrapper json) {
			base.PopulateFromJSON(json);

			colour1 = ColorExtensions.FromHex(json.GetString("c1", "000000"));
			colour2 = ColorExtensions.FromHex(json.GetString("c2", "000000"));
			hairColour = ColorExtensions.FromHex(json.GetString("hC", "000000"));

			json.Get<HeroDef>("h", ref hero);

			json.Get("lXP", ref lastNotifiedXPLevel);
			json.Get("lHQ", ref lastNotifiedHQLevel);
			json.Get("cTS", ref currentTutorialStage);
			json.Get("pLI", ref previousLoadoutItems);

            previousLoadoutIndTroops.Clear();
            json.Get("pLIT", ref previousLoadoutIndTroops);

			json.Get("tES", ref tutorialESDone);
			json.Get("tPD", ref tutorialPDDone);

			json.Get<MongoDate>("lDRC", ref lastDailyRewardCollected);
			json.Get<MongoDate>("lDCRC", ref lastDailyCrystalRewardCollected);
            
            json.Get("mLR", ref maxLevelReached);
            json.Get("mLXR", ref maxLevelXpReached);

			json.Get("tPT", ref totalPlayTime);

			json.Get<MongoDate>("lS", ref lastScouted);
			json.Get<MongoDate>("lSB", ref lastScoutedB);

            json.Get("cM", ref controlMode);

            json.Get("lRM", ref lastReadMail);
            json.Get("lRN", ref lastReadNews);

            json.Get("lOE", ref lastOpenedEvent);

			json.Get("cGNSI", ref curGuildNotificationSyncId);

			json.Get("lCCRR", ref lastClearedCampRaidReportId);
		}

		/// <summary>
		/// Also writes "vB", the build's bundle version, which PopulateFromJSON does not read back.
		/// </summary>
		protected override void CreateJSON() {
			base.CreateJSON();

			baseJson.Put("c1", ColorExtensions.ToHex(colour1));
			baseJson.Put("c2", ColorExtensions.ToHex(colour2));
			baseJson.Put("hC", ColorExtensions.ToHex(hairColour));

			baseJson.Put("h", hero);

			baseJson.Put("lXP", lastNotifiedXPLevel);
			baseJson.Put("lHQ", lastNotifiedHQLevel);
			baseJson.Put("cTS", currentTutorialStage);
			baseJson.Put("pLI", previousLoadoutItems);
            baseJson.Put("pLIT", previousLoadoutIndTroops);
			baseJson.Put("tES", tutorialESDone);
			baseJson.Put("tPD", tutorialPDDone);

			baseJson.Put("lDRC", lastDailyRewardCollected);
			baseJson.Put("lDCRC", lastDailyCrystalRewardCollected);
            
            baseJson.Put("mLR", maxLevelReached);
            baseJson.Put("mLXR", maxLevelXpReached);
            baseJson.Put("vB", GameSettings.instance.buildSettings.bundleVersion);
            baseJson.Put("tPT", totalPlayTime);

			baseJson.Put("lS", lastScouted);
			baseJson.Put("lSB", lastScoutedB);

            baseJson.Put("cM", controlMode);

            baseJson.Put("lRM", lastReadMail);
            baseJson.Put("lRN", lastReadNews);
			baseJson.Put("lOE", lastOpenedEvent);

			baseJson.Put("cGNSI", curGuildNotificationSyncId);

			baseJson.Put("lCCRR", lastClearedCampRaidReportId);
		}

		private void HandleOnHeroUpdated() {
			OnChanged();
		}

		/// <summary>
		/// A slot id above -1 is looked up in the inventory. An id of -1 or lower leaves that slot
		/// unset. The weapon comes from the hero, and the level from the current XP status.
		/// </summary>
		public HeroInstanceDef GetHeroInstance() {
            HeroInstanceDef heroInstance = new HeroInstanceDef();

			if(hero.helmetId > -1) {
				heroInstance.helmet = ClientManager.client.userData.inventory.FindItemByInventoryId(hero.helmetId);
			}
			if(hero.torsoId > -1) {
				heroInstance.torso = ClientManager.client.userData.inventory.FindItemByInventoryId(hero.torsoId);
			}
			if(hero.armsId > -1) {
				heroInstance.arms = ClientManager.client.userData.inventory.FindItemByInventoryId(hero.armsId);
			}
			if(hero.handsId > -1) {
				heroInstance.hands = ClientManager.client.userData.inventory.FindItemByInventoryId(hero.handsId);
			}
			if(hero.legsId > -1) {
				heroInstance.legs = ClientManager.client.userData.inventory.FindItemByInventoryId(hero.legsId);
			}

			heroInstance.weapon = hero.GetWeapon();
			heroInstance.level = ClientManager.client.userData.resources.xpStatus.currentLevel;

			return heroInstance;
		}

		/// <summary>
		/// Only the region ids "a" and "b" record a time. Any other id still raises OnChanged.
		/// </summary>
		public void SetLastScouted(string regionId) {
			if(regionId == "a") {
				lastScouted = ClientManager.client.serverAdjustedUTC;
			} else if(regionId == "b") {
				lastScoutedB = ClientManager.client.serverAdjustedUTC;
			}
			
			OnChanged();
		}
		
		public void UpdateColour1(UnityEngine.Color colour) {
			this.colour1 = colour;
			OnChanged();
		}
		
		public void UpdateColour2(UnityEngine.Color colour) {
			this.colour2 = colour;
			OnChanged();
		}
		
		public void UpdateHairColour(UnityEngine.Color colour) {
			this.hairColour = colour;
			OnChanged();
		}

		//DAILY REWARD
		public void ClaimDailyReward() {
			this.lastDailyRewardCollected = ClientManager.client.serverAdjustedUTC;
			OnChanged();
		}
		
		/// <summary>
		/// Returns -1 while the cooldown runs, otherwise the reward for the current XP level. The
		/// cooldown is 86400 for allies and 43200 for others, and the comparison is strict.
		/// Example: last claim sec 1000 and a non-ally, so a reward only shows once now sec is
		/// above 44200.
		/// </summary>
		public int GetDailyReward() {
			int dailyRewardCooldown = ClientManager.client.userData.IsAlly() ? 86400 : 43200;
			if(ClientManager.client.serverAdjustedUTC.sec > lastDailyRewardCollected.sec + dailyRewardCooldown) {
				return CodexGeneral.instance.GetDailyRewardByLevel(ClientManager.client.userData.resources.xpStatus.currentLevel.id);
			}
			return -1;
		}

		//DAILY CRYSTAL REWARD
		public void ClaimDailyCrystalReward() {
			this.lastDailyCrystalRewardCollected = ClientManager.client.serverAdjustedUTC;
			OnChanged();
		}
		
		/// <summary>
		/// Same check with a fixed cooldown of 86400. The amount comes from the village, and -1
		/// means it is not yet available.
		/// </summary>
		public int GetDailyCrystalReward() {
            int dailyRewardCooldown = 86400;
			if(ClientManager.client.serverAdjustedUTC.sec > lastDailyCrystalRewardCollected.sec + dailyRewardCooldown) {
				return ClientManager.client.userData.village.GetDailyCrystalReward();
			}
			return -1;
		}

		/// <summary>
		/// Runs only when logged in, after a 0.3 second wait. Walks news ids from newest down to
		/// just above lastReadNews and opens each item that exists, has not expired and whose
		/// visibility requirements the user meets. All of them are then marked read, including ones
		/// skipped. Example: read marker 5 and latest 8 check ids 8, 7 and 6 in that order.
		/// </summary>
		public IEnumerator CheckNews() {
			if(ClientManager.client.isLoggedIn) {
				yield return new UnityEngine.WaitForSeconds(0.3f);

				int latestNewsId = CodexGeneral.instance.GetLatestNewsId();
				
				if(latestNewsId > lastReadNews) {
					for(int i=latestNewsId; i>lastReadNews; i--) {
						NewsItemInfo newsItem = CodexGeneral.instance.GetNewsItemById(i);
						if (newsItem != null && !newsItem.HasExpired() && Requirement.HasRequirements(ClientManager.client.userData, newsItem.visRequirements)) {
							WindowManager2.GetInstance().OpenWindowOverlay<NewsItemMenu>(new NewsItemMenuParams(){item = newsItem});
						}
					}
					lastReadNews = latestNewsId;
					
					OnChanged();
				}
			}
		}

        /// <summary>
        /// Keeps the list passed in, not a copy, so later changes by the caller to that list show
        /// up here.
        /// </summary>
        public void SetLoadoutItems(List<int> loadoutItems)
        {
			previousLoadoutItems = loadoutItems;
			OnChanged();
        }

        public void SetLoadoutIndTroops(List<int> loadoutIndTroops)
        {
            previousLoadoutIndTroops = loadoutIndTroops;
            OnChanged();
        }

        /// <summary>
        /// Raises OnChanged only when the id actually changes.
        /// </summary>
        public void SetLastReadMail(int currentMailSeqId)
        {
            if(currentMailSeqId != lastReadMail)
            {
                lastReadMail = currentMailSeqId;
                OnChanged();
            }
        }

        /// <summary>
        /// Casts the int straight to the enum and, unlike the other setters, does not call
        /// OnChanged.
        /// </summary>
        public void SetControlMode(int id)
        {
            controlMode = (ClientProfile.ControlMode)id;
        }

		/// <summary>
		/// Adds one per call, so its unit follows how often the interval update runs.
		/// </summary>
		public void RunIntervalUpdate() {			
			totalPlayTime++;
		}
	}
}
