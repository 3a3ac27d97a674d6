/*
 * Player profile state synced with the server: appearance colours, hero equipment, XP, missions,
 * expeditions, buffs, loadouts, tutorial flags, scouting timestamps and read markers for mail and
 * news. PopulateFromJSON and CreateJSON map each field to a short key, and CreateJSON also adds
 * the bundle version under "vB", which PopulateFromJSON does not read. Most setters call the base
 * OnChanged after mutating state. CheckForUpdates is the periodic tick: it counts play time,
 * removes expired buffs with a notification, and sends finished expeditions to the server in one
 * batch request.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using Client.Data.Codex;
using Client.Data;

namespace Client.Data
{
    public class ProfileDef : ClientSyncEntityDef
    {
        public Color colour1;
        public Color colour2;
        public Color hairColour;
        public AttackRankDef attackRank = new AttackRankDef();
        public HeroDef hero;
		public List<int> missionsCompleted = new List<int>();
        public List<MissionDef> activeMissions = new List<MissionDef>();
		public List<int> achievementsCompleted = new List<int>();
        public event Action<int, int, bool> onUpdateXP;
        public event Action onUpdateXPLevel;
        public event Action onUpdateHQLevel;
        public event Action onUpdateMissions;
        public int petId;
        public int lastNotifiedXPLevel = 1; // set initially as they may not yet be synced from the server
        public int lastNotifiedHQLevel = -1;
        /// <summary>
        /// Raw XP total; xpStatus turns it into level information through CodexGeneral on every
        /// access.
        /// </summary>
        private int xp;

        public int currentTutorialStage;

        public List<ExpeditionDef> activeExpeditions = new List<ExpeditionDef>();
        public int expeditionsCompleted;

        public List<BuffDef> buffs = new List<BuffDef>();

        public int newMissionsLastSeen;

        public MongoDate lastDailyRewardCollected = new MongoDate();
        public List<int> previousLoadoutItems = new List<int>();
        public List<int> previousLoadoutTroops = new List<int>();
        public int tutorialESDone;
        public int tutorialPDDone;
        public int maxLevelReached;
        public int maxLevelXpReached;
        public int totalPlayTime;

        public MongoDate lastScouted = new MongoDate();
        public MongoDate lastScoutedB = new MongoDate();

        public int controlMode;

        public int lastReadMail;
        public int lastReadNews;
        public int curGuildNotificationSyncId;

        public ProfileDef()
            : base()
        {
            // The hero exists from construction so its onUpdated event can be forwarded to
            // OnChanged, making any hero edit mark the whole profile as changed.
            this.hero = new HeroDef();
            this.hero.onUpdated += new Action(HandleOnHeroUpdated);
        }

        /// <summary>
        /// Computed on each read from xp, so it always reflects the latest loaded value; nothing is
        /// cached.
        /// </summary>
        public XPStatus xpStatus { get { return CodexGeneral.instance.GetXPStatus(xp); } }

        public override void PopulateFromJSON(JSONWrapper json)
        {
			// Colours travel as hex strings; "000000" is the default passed in when a key is
			// absent.
			this.colour1 = ColorExtensions.FromHex(json.GetString("c1", "000000"));
			this.colour2 = ColorExtensions.FromHex(json.GetString("c2", "000000"));
			this.hairColour = ColorExtensions.FromHex(json.GetString("hC", "000000"));
            // The hero and attack rank are read through ref into the objects already held by this
            // profile.
            json.Get<HeroDef>("h", ref this.hero);
			json.Get("xp", ref this.xp);
            json.Get<AttackRankDef>("aR", ref this.attackRank);
            json.Get("pI", ref petId);
            // Lists are cleared before reading so entries from an earlier sync cannot carry over.
            missionsCompleted.Clear();
            json.Get("mC", ref missionsCompleted);
            activeMissions.Clear();
            json.Get<MissionDef>("aM", ref activeMissions);
            activeExpeditions.Clear();
            json.Get<ExpeditionDef>("aE", ref activeExpeditions);
            json.Get("eC", ref expeditionsCompleted);
			achievementsCompleted.Clear();
			json.Get("aC", ref achievementsCompleted);
            json.Get("lXP", ref lastNotifiedXPLevel);
            json.Get("lHQ", ref lastNotifiedHQLevel);
            json.Get("cTS", ref currentTutorialStage);
            json.Get<BuffDef>("bf", ref buffs);
            previousLoadoutItems.Clear();
            json.Get("pLI", ref previousLoadoutItems);
            previousLoadoutTroops.Clear();
            json.Get("pLT", ref previousLoadoutTroops);

            json.Get("tES", ref tutorialESDone);
            json.Get("tPD", ref tutorialPDDone);

            json.Get<MongoDate>("lDRC", ref lastDailyRewardCollected);

            json.Get("mLR", ref maxLevelReached);
            json.Get("mLXR", ref maxLevelXpReached);
            json.Get("tPT", ref totalPlayTime);

            json.Get<MongoDate>("lS", ref lastScouted);
            json.Get<MongoDate>("lSB", ref lastScoutedB);

            json.Get("cM", ref controlMode);

            json.Get("lRM", ref lastReadMail);
            json.Get("lRN", ref lastReadNews);
            json.Get("cGNSI", ref curGuildNotificationSyncId);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
			baseJson.Put("c1", this.colour1.ToHex());
			baseJson.Put("c2", this.colour2.ToHex());
			baseJson.Put("hC", this.hairColour.ToHex());
            baseJson.Put("h", (IJSONEncodable)this.hero);
			baseJson.Put("xp", this.xp);
            baseJson.Put("aR", (IJSONEncodable)this.attackRank);
            baseJson.Put("pI", petId);
            baseJson.Put("mC", missionsCompleted);
            baseJson.Put<MissionDef>("aM", activeMissions);
            baseJson.Put<ExpeditionDef>("aE", activeExpeditions);
            baseJson.Put("eC", expeditionsCompleted);
			baseJson.Put("aC", achievementsCompleted);
            baseJson.Put("lXP", lastNotifiedXPLevel);
            baseJson.Put("lHQ", lastNotifiedHQLevel);

            baseJson.Put("cTS", currentTutorialStage);
            baseJson.Put<BuffDef>("bf", buffs);

            baseJson.Put("pLI", previousLoadoutItems);
            baseJson.Put("pLT", previousLoadoutTroops);

            baseJson.Put("tES", tutorialESDone);
            baseJson.Put("tPD", tutorialPDDone);

            baseJson.Put("lDRC", (IJSONEncodable)lastDailyRewardCollected);

            baseJson.Put("mLR", maxLevelReached);
            baseJson.Put("mLXR", maxLevelXpReached);

            // Only written: the client's bundle version is sent alongside the profile and has no
            // matching read in PopulateFromJSON.
            baseJson.Put("vB", GameSettings.instance.buildSettings.bundleVersion);

            baseJson.Put("tPT", totalPlayTime);

            baseJson.Put("lS", (IJSONEncodable)lastScouted);
            baseJson.Put("lSB", (IJSONEncodable)lastScoutedB);

            baseJson.Put("cM", controlMode);

            baseJson.Put("lRM", lastReadMail);
            baseJson.Put("lRN", lastReadNews);
            baseJson.Put("cGNSI", curGuildNotificationSyncId);
        }

        private void HandleOnHeroUpdated()
        {
            OnChanged();
        }

        /// <summary>
        /// Builds a hero snapshot by resolving each equipped armour slot id to an inventory item;
        /// the weapon comes from the hero, and the level from userData.resources.xpStatus rather
        /// than this profile's own xpStatus.
        /// </summary>
        public HeroInstanceDef GetHeroInstance()
        {
            HeroInstanceDef heroInstanceDef = new HeroInstanceDef();

            // An id of -1 marks an empty slot and leaves that field of the snapshot unset; any id
            // from 0 up is looked up in the inventory.
            if (hero.helmetId > -1)
            {
                heroInstanceDef.helmet = ClientManager.client.userData.inventory.FindItemByInventoryId(hero.helmetId);
            }

            if (hero.torsoId > -1)
            {
                heroInstanceDef.torso = ClientManager.client.userData.inventory.FindItemByInventoryId(hero.torsoId);
            }

			if (hero.armsId > -1)
            {
				heroInstanceDef.arms = ClientManager.client.userData.inventory.FindItemByInventoryId(hero.armsId);
            }
			
			if (hero.handsId > -1)
            {
				heroInstanceDef.hands = ClientManager.client.userData.inventory.FindItemByInventoryId(hero.handsId);
            }

			if (hero.legsId > -1)
            {
				heroInstanceDef.legs = ClientManager.client.userData.inventory.FindItemByInventoryId(hero.legsId);
            }

			heroInstanceDef.weapon = hero.GetWeapon();

			heroInstanceDef.level = ClientManager.client.userData.resources.xpStatus.currentLevel;

            return heroInstanceDef;
        }

        public void SetLastScouted(string regionId) {
            // Only regions "a" and "b" have timestamps; any other id stamps nothing but still
            // calls OnChanged.
            if (regionId == "a") {
                this.lastScouted = ClientManager.client.serverAdjustedUTC;
            }
            else if (regionId == "b") {
                this.lastScoutedB = ClientManager.client.serverAdjustedUTC;
            }
            OnChanged();
        }

		/// <summary>
		/// Logs analytics, adds the expedition to the active list, takes its troops out of the
		/// training camp, posts a "started" notification and flags the profile as changed.
		/// </summary>
		public void StartExpedition(ExpeditionDef expeditionDef)
        {
            Debug.Log("StartExpedition");
            IxveroItem ixveroItem = new IxveroItem();

            string plotCodeString = "MiniQuest";

            // When no "MiniQuest" tracking item is configured the tracking step is skipped and the
            // expedition still starts; intParamOne gets the expedition id and stringParamOne the
            // troop count, both as strings.
            if (GameSettings.instance.definition.GetIxveroItem(ref ixveroItem, plotCodeString))
            {
                ixveroItem.intParamOne = expeditionDef.id.ToString();
                ixveroItem.stringParamOne = expeditionDef.indTroops.Count.ToString();
                Ixvero.Track(ixveroItem);
            }

            activeExpeditions.Add(expeditionDef);
            // Troops sent out leave the training camp; CompleteExpedition puts them back only when
            // the result is a success.
            foreach(var troop in expeditionDef.indTroops)
            {
                ClientManager.client.userData.village.GetTrainingCamp().RemoveTroop(troop);
            }
            GameNotificationManager.instance.AddNotification(new GameNotification{type = GameNotification.Type.NewMission, date = MongoDate.NowUTC, message = "Mini Quest started!"});
            OnChanged();
        }

        public void CompleteExpedition(ExpeditionDef expeditionDef)
        {
            if (expeditionDef.result.type == ExpeditionResult.Type.Success)
            {//troops are returned to training camp on success
                // Copied so that removing entries while placing troops leaves result.troops
                // untouched.
                var troopsReturned = new List<UnitDef>(expeditionDef.result.troops);
                // Troops go back one at a time while the camp has room for one more. For example,
                // with 5 returning troops and room for 3, three are added and the remaining two
                // are not placed.
                while(ClientManager.client.userData.village.GetTrainingCamp().CanAddTroops(1) && troopsReturned.Count > 0)
                {
                    ClientManager.client.userData.village.GetTrainingCamp().AddOccupant(troopsReturned[0]);
                    troopsReturned.RemoveAt(0);
                }

                
            }
            // Removed from the active list for any result type, not only success.
            activeExpeditions.Remove(expeditionDef);
            OnChanged();
        }

        public ExpeditionDef GetActiveExpeditionById(int id)
        {
            // List.Find returns null when no active expedition has this id.
            return activeExpeditions.Find(obj => obj.id == id);
        }

        /// <summary>
        /// Collects expeditions at 100% or more that are still Pending and have no request
        /// outstanding, sets isGettingResult so later ticks skip them, and sends them in one
        /// CompleteExpeditionsRequest with the barracks display level.
        /// </summary>
        private void CheckExpeditionsForCompletion()
        {
            List<ExpeditionDef> expeditions = new List<ExpeditionDef>();
            foreach(ExpeditionDef expeditionDef in activeExpeditions)
            {
                if (expeditionDef.GetPercentComplete() >= 1.0f && !expeditionDef.result.isGettingResult && expeditionDef.result.type == ExpeditionResult.Type.Pending)
                {
                    expeditionDef.result.isGettingResult = true;
                    expeditions.Add(expeditionDef);
                }
            }

            if (expeditions.Count > 0)
            {
                ClientManager.client.Send<CompleteExpeditionsRequest>(
                    new CompleteExpeditionsRequest(ClientManager.client.userData.village.GetBarracks().displayLevel, expeditions),
                    (CompleteExpeditionsRequest request, AuthWWW.Result result) =>
                {
                    // On success each returned result is matched to an active expedition by id and
                    // replaces that expedition's result object; results whose id matches no active
                    // expedition are ignored.
                    if (result.error == null)
                    {
                        List<ExpeditionResult> results = new List<ExpeditionResult>();
                        bool success = result.json.Get<ExpeditionResult>("results", ref results);
                        foreach(ExpeditionResult expeditionResult in results)
                        {
                            foreach(ExpeditionDef expeditionDef in activeExpeditions)
                            {
                                if (expeditionDef.id == expeditionResult.id)
                                {
                                    expeditionDef.result = expeditionResult;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // On error the flags are cleared so the next CheckForUpdates tick picks
                        // these expeditions up and sends them again.
                        foreach(ExpeditionDef pending in expeditions)
                        {
                            pending.result.isGettingResult = false;
                        }
                    }
                });
            }

        }

        public void UpdateColour1(Color colour)
        {
            this.colour1 = colour;
            OnChanged();
        }

        public void UpdateColour2(Color colour)
        {
            this.colour2 = colour;
            OnChanged();
        }

        public void UpdateHairColour(Color colour)
        {
            this.hairColour = colour;
            OnChanged();
        }

        /// <summary>
        /// Returns without adding when the buff's requirements are not met or no slot is free.
        /// </summary>
        public void AddBuff(int buffId)
        {
            BuffInfo info = CodexBuffs.instance.GetBuff(buffId);
            if (!Requirement.HasRequirements(ClientManager.client.userData, info.requirements))
            {
                return;
            }

            if (!HasEmptyBuffSlot())
            {
                return;
            }

            // Expiry is now plus the buff length in seconds; for example, a length of 3600 expires
            // one hour after NowUTC.
            buffs.Add(new BuffDef{buffId = buffId, expiry = MongoDate.NowUTC.AddSeconds(info.length)});
        }

        public BuffDef GetBuff(int buffId)
        {
            return buffs.Find(obj => obj.buffId == buffId);
        }

        /// <summary>
        /// Slot count comes from the current XP level's buffSlots; with 2 slots and 2 active buffs
        /// this returns false.
        /// </summary>
        public bool HasEmptyBuffSlot()
        {
            return buffs.Count < GetBuffSlots();
        }

        public int GetBuffSlots()
        {
            return xpStatus.currentLevel.buffSlots;
        }

        public void CheckBuffsForExpiry()
        {
            // Walks backwards so RemoveAt does not shift an unchecked buff into the index just
            // visited.
            for(int i = buffs.Count - 1;i >= 0;i--)
            {
                BuffDef buff = buffs[i];
                if (MongoDate.NowUTC > buff.expiry)
                {
                    buffs.RemoveAt(i);
                    GameNotificationManager.instance.AddNotification(new GameNotification{type = GameNotification.Type.Buff, message = "Your " + buff.GetInfo().name + " has now run out"});
                }
            }
        }

        public float GetMineSpeedMultiplier()
        {
            BuffDef buff = GetBuff(1602); //increased mine speed
            if (buff != null)
            {
                // The bonus amount is returned directly as the multiplier; without the buff the
                // multiplier is 1.0, leaving mine speed unchanged.
                Data.Codex.Bonus mineBonus = buff.GetInfo().bonuses.Find(obj => obj.type == Data.Codex.Bonus.Type.MineSpeedPer);
                return mineBonus.amount;
            }
            return 1.0f;
        }

        public void ClaimDailyReward()
        {
            // Stamps server-adjusted time, which GetDailyReward compares against to decide when
            // the next reward is due.
            lastDailyRewardCollected = ClientManager.client.serverAdjustedUTC;
            OnChanged();
        }

        public int GetDailyReward()
        {
            // Allies wait 86400 seconds and others 43200. The reward for the current level is
            // returned only once strictly more than that has passed since the last claim,
            // otherwise -1. For example, a non-ally who claimed at sec 1000 can claim again from
            // sec 44201.
            int requiredTime = ClientManager.client.userData.IsAlly() ? 86400 : 43200;
            if (ClientManager.client.serverAdjustedUTC.sec > lastDailyRewardCollected.sec + requiredTime)
            {
                return CodexGeneral.instance.GetDailyRewardByLevel(ClientManager.client.userData.resources.xpStatus.currentLevel.id);
            }
            return -1;
        }

        /// <summary>
        /// Coroutine that does nothing unless logged in; after a 0.3 s delay it opens an overlay
        /// for each unread news item, newest first.
        /// </summary>
        public System.Collections.IEnumerator CheckNews()
        {
            if (ClientManager.client.isLoggedIn)
            {
                yield return new WaitForSeconds(0.3f);
                int latestNewsId = CodexGeneral.instance.GetLatestNewsId();

                if (latestNewsId > lastReadNews)
                {
                    // Walks from the newest id down to lastReadNews + 1; for example, with
                    // lastReadNews 3 and latest 6, items 6, 5 and 4 are checked. Missing, expired
                    // or hidden items are skipped but still count as read afterwards.
                    for (int i = latestNewsId; i > lastReadNews; i--)
                    {
                        NewsItemInfo item = CodexGeneral.instance.GetNewsItemById(i);
                        if (item != null && !item.HasExpired() && Requirement.HasRequirements(ClientManager.client.userData, item.visRequirements))
                        {
                            WindowManager2.GetInstance().OpenWindowOverlay<NewsItemMenu>(new NewsItemMenuParams { item = item });
                        }
                    }
                }

                // set the latest as read
                lastReadNews = latestNewsId;
                OnChanged();
            }
        }

        public void SetLoadoutItems(List<int> loadoutItems)
        {
            // The caller's list is stored by reference, so later changes made to it also change
            // the saved loadout.
            previousLoadoutItems = loadoutItems;
            OnChanged();
        }

        public void SetLoadoutTroops(List<int> loadoutTroops)
        {
            previousLoadoutTroops = loadoutTroops;
            OnChanged();
        }

        public void UpdatePetId(int id)
        {
            petId = id;
            OnChanged();
        }

        public void SetControlMode(int id)
        {
            controlMode = id;
        }

        /// <summary>
        /// Called periodically; totalPlayTime counts calls, so its unit is the interval between
        /// calls.
        /// </summary>
        public void CheckForUpdates()
        {
            totalPlayTime++;
            CheckBuffsForExpiry();
            CheckExpeditionsForCompletion();
        }
    }
}
