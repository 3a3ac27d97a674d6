/*
 * Runs one player-owned gold mine defence. Gold builds up over time from lastCollected toward a
 * completion date, and collecting moves lastCollected forward while keeping any overflow that did
 * not fit in the player's gold store. The class also handles timed upgrades, shields (a lock with
 * an owner and an expiry), real and local "fake" looting, and repairs. It reads the
 * server-adjusted clock, the player's resources and stats, and the CodexWorld region tables
 * through ClientManager. Any method that changes state calls IncSyncId.
 */
using Client;
using Client.Data.Codex;
using System;
using UnityEngine;

namespace Client.Data
{
    public class UserDefenceDef : DefenceDef
    {
        public MongoDate lastCollected;

        public Codex.MapPosition mapPosition;

        public int xp;

        public UserDefenceDef.Status status;

        public UserDefenceDef.UpgradeStatus upgradeStatus;

        public MongoDate dateLooted;

        public string name;

        public int lootGold;

        public bool isLooted;

        /// <summary>
        /// This is a local-only loot flag. It is set by FakeLoot, cleared by RepairFakeLoot and
        /// DoRepair, and is not serialized.
        /// </summary>
        private bool isFakeLooted;

        public string owner = string.Empty;

        public DefenceLock defenceLock;

        public MongoDate dateUpgradeEnd;

        public string alliance = string.Empty;

        public UserDefenceDef() : base()
        {
            this.lastCollected = new MongoDate();
            this.dateLooted = new MongoDate();
            this.defenceLock = new DefenceLock();
            this.dateUpgradeEnd = new MongoDate();
        }

        public event Action<int, int, bool> onUpdateXP;

        public event Action onUpdateXPLevel;

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);
            // Missing or unparseable values fall back to Active and Idle.
            this.status = json.GetEnum<UserDefenceDef.Status>("_s", UserDefenceDef.Status.Active);
            this.upgradeStatus = json.GetEnum<UserDefenceDef.UpgradeStatus>("_uS", UserDefenceDef.UpgradeStatus.Idle);
            json.Get("_iL", ref this.isLooted);
            json.Get("_n", ref this.name);
            json.Get<MongoDate>("_lC", ref this.lastCollected);
            json.Get<MongoDate>("_dL", ref this.dateLooted);
            json.Get("_xp", ref this.xp);
            json.Get<DefenceLock>("_l", ref this.defenceLock);
            json.Get("_lG", ref this.lootGold);
            json.Get<MongoDate>("_dUE", ref this.dateUpgradeEnd);
        }

        public void ProcessOldXPCheck()
        {
            // Derives a level from accumulated xp through the region's xp table, using the level
            // record's id minus one. The level is only ever raised here, never lowered.
            int id = CodexWorld.instance.GetDefenceXPStatus(this.regionId, this.xp).currentLevel.id - 1;
            if (id > this.level)
            {
                this.level = id;
            }
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            // This type tag is written under "__type" so the record can be recognised as a
            // UserDefenceDef.
            this.baseJson.Put("__type", "Freezer\\data\\defence\\UserDefenceDef");
            this.baseJson.Put("_s", this.status.ToString());
            this.baseJson.Put("_uS", this.upgradeStatus.ToString());
            this.baseJson.Put("_iL", this.isLooted);
            this.baseJson.Put("_n", this.name);
            this.baseJson.Put("_lC", this.lastCollected);
            this.baseJson.Put("_dL", this.dateLooted);
            this.baseJson.Put("_xp", this.xp);
            this.baseJson.Put("_l", this.defenceLock);
            this.baseJson.Put("_dUE", this.dateUpgradeEnd);
        }

        public override void Upgrade()
        {
            // The level does not change yet. base.Upgrade runs only in CompleteUpgrade, once
            // dateUpgradeEnd has passed.
            this.upgradeStatus = UserDefenceDef.UpgradeStatus.Upgrading;
            // The end time is now plus the next level's upgradeTime. This requires a next level to
            // exist, because GetNextLevelInfo gives null at the top level.
            this.dateUpgradeEnd = ClientManager.client.serverAdjustedUTC.AddSeconds((double)this.GetNextLevelInfo().upgradeTime);
            this.IncSyncId();
        }

        private void CompleteUpgrade()
        {
            // The status is set back to Idle before base.Upgrade raises the level, and before the
            // level-up overlay opens.
            this.upgradeStatus = UserDefenceDef.UpgradeStatus.Idle;
            base.Upgrade();
            Messenger.postMessage(GameMessageType.OnGoldMineUpgraded);
            WindowManager2.GetInstance().OpenWindowOverlay<MineLevelUpMenu>(new MineLevelUpMenuParams()
            {
                defence = this
            });
            this.IncSyncId();
        }

        public void FinishUpgradeNow()
        {
            // Setting the end time one second in the past makes timeLeft 0, so the update that
            // follows completes the upgrade if one is in progress.
            this.dateUpgradeEnd = ClientManager.client.serverAdjustedUTC.AddSeconds(-1.0);
            this.RunIntervalUpdate();
        }

        public bool IsUpgrading()
        {
            // Compares whole seconds, so the upgrade counts as running only while its end second
            // is still in the future.
            return this.dateUpgradeEnd.sec > ClientManager.client.serverAdjustedUTC.sec;
        }

        public int timeLeft
        {
            get
            {
                // Negative values (the end time has passed) are clamped to 0, so the result is
                // never negative.
                int num = Mathf.FloorToInt(ClientManager.client.SecondsUntil(this.dateUpgradeEnd));
                if (num < 0)
                {
                    num = 0;
                }
                return num;
            }
        }

        public void RunIntervalUpdate()
        {
            // Both conditions are needed, so an Idle mine with a past end date is never completed
            // twice.
            if (this.upgradeStatus == UserDefenceDef.UpgradeStatus.Upgrading && this.timeLeft <= 0)
            {
                this.CompleteUpgrade();
            }
        }

        public override RegionDefenceLevel GetLevelInfo()
        {
            return CodexWorld.instance.GetRegion(base.regionId).levels[this.level];
        }

        public RegionDefenceLevel GetPreviousLevelInfo()
        {
            // This requires level to be at least 1, because level 0 would index -1.
            return CodexWorld.instance.GetRegion(base.regionId).levels[this.level - 1];
        }

        public RegionDefenceLevel GetNextLevelInfo()
        {
            RegionInfo region = CodexWorld.instance.GetRegion(this.regionId);
            // At the top level there is no next entry, so null is returned.
            if (this.level >= region.levels.Count - 1)
            {
                return null;
            }
            return CodexWorld.instance.GetRegion(this.regionId).levels[this.level + 1];
        }

        /// <summary>
        /// Collects every full load that has built up since lastCollected. Each pass collects at
        /// the completion date, which moves lastCollected forward. If the mine is still full after
        /// that, another pass runs. The loop stops when the mine is no longer full, when nothing
        /// could be collected, or when lastCollected has passed dateLooted.
        /// </summary>
        public void ProcessGold()
        {
            int totalCollected = 0;
            bool keepCollecting = true;
            while (keepCollecting)
            {
                if (this.IsFull())
                {
                    int collected = this.CollectGold(this.GetCompletionDate());
                    totalCollected += collected;
                    if (collected == 0)
                    {
                        keepCollecting = false;
                        // Nothing fit in the gold store, so lastCollected is set to one fill span
                        // before now and the mine stays full.
                        this.lastCollected = ClientManager.client.serverAdjustedUTC.AddSeconds(-this.GetLevelInfo().GetSecondsToFill());
                    }
                    else if (this.dateLooted != null && this.lastCollected > this.dateLooted)
                    {
                        // Once collection time has moved past the loot date, the loop ends and the
                        // timer restarts at now.
                        keepCollecting = false;
                        this.lastCollected = ClientManager.client.serverAdjustedUTC;
                    }
                }
                else
                {
                    keepCollecting = false;
                }
            }
        }

        public void FakeLoot()
        {
            this.isFakeLooted = true;
            this.IncSyncId();
        }

        public void RepairFakeLoot()
        {
            this.isFakeLooted = false;
            this.IncSyncId();
        }

        public void Repair()
        {
            // The cost and gold figures are captured once, and the low-gold overlay's confirm
            // action repairs with that same cost.
            int cost = this.GetRepairCost();
            if (ClientManager.client.userData.resources.gold.CanSpend(cost))
            {
                this.DoRepair(cost);
                return;
            }
            WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughGoldMenu>(new NotEnoughGoldMenuParams()
            {
                goldNeeded = cost - ClientManager.client.userData.resources.gold.GetAmount(),
                goldMessage = "repair your mine",
                confirmFunc = delegate()
                {
                    this.DoRepair(cost);
                }
            });
        }

        private void DoRepair(int goldCost)
        {
            // No spend command is sent for a zero or negative cost.
            if (goldCost > 0)
            {
                ClientManager.client.userData.SubmitCommand(new SpendGoldCommand
                {
                    amount = goldCost,
                    log = "Repaired " + this.GetName() + " mine for " + goldCost + " Gold"
                });
            }
            this.dateLooted = null;
            this.isFakeLooted = false;
            this.isLooted = false;
            // The repaired mine gets a shield that lasts one full fill span.
            this.AddShield(this.GetLevelInfo().GetSecondsToFill());
            // This value is read before lastCollected is reset below, so it reflects the fill
            // level before the repair.
            float percentGoldFull = this.GetPercentGoldFull();
            // Sets lastCollected back by fillSeconds × percentFull × repairFillPercent. For
            // example, with 3600 s, 0.5 and 0.5 (and no speed bonus), lastCollected becomes now
            // minus 900 s, so the mine shows 25% full.
            MongoDate mongoDate = ClientManager.client.serverAdjustedUTC.AddSeconds((double)Mathf.RoundToInt((float)(-(float)((float)this.GetLevelInfo().GetSecondsToFill() * percentGoldFull) * CodexWorld.instance.GetRepairFillPercent())));
            this.lastCollected = mongoDate;
            GameNotificationManager.instance.AddNotification(new GameNotification
            {
                type = GameNotification.Type.Shield,
                message = this.GetName() + " repaired and shielded!",
                date = MongoDate.NowUTC
            });
            this.IncSyncId();
        }

        public void InitRepair()
        {
            this.dateLooted = null;
            this.status = UserDefenceDef.Status.Active;
            // Every placeable except gate devices is removed, and the ones left are marked as not
            // destroyed.
            base.data.placeables.RemoveAll((PlaceableDef obj) => obj.type != PlaceableInfo.Type.GateDevice);
            base.data.placeables.ForEach(delegate(PlaceableDef obj)
            {
                obj.isDestroyed = false;
            });
            base.factionType = FactionType.NORMAL;
            // lastCollected is set back one full fill span, so the mine reads as full when the
            // speed bonus is at most 1.
            this.lastCollected = ClientManager.client.serverAdjustedUTC.AddSeconds((double)Mathf.RoundToInt((float)(-(float)((float)this.GetLevelInfo().GetSecondsToFill() * 1f))));
            this.IncSyncId();
        }

        public string GetName()
        {
            return CodexWorld.instance.GetRegion(base.regionId).name + " mine";
        }

        public void AddShield(int length)
        {
            // The shield always belongs to the current user.
            this.defenceLock.owner = ClientManager.client.Username;
            // An existing shield is extended from its current expiry. Otherwise the shield starts
            // from now. For example, 600 s left plus 3600 s gives 4200 s.
            if (this.status == UserDefenceDef.Status.Shielded)
            {
                this.defenceLock.until = this.defenceLock.until.AddSeconds((double)length);
            }
            else
            {
                this.defenceLock.until = ClientManager.client.serverAdjustedUTC.AddSeconds((double)length);
            }
            this.status = UserDefenceDef.Status.Shielded;
            this.IncSyncId();
        }

        public int GetShieldTimeLeft()
        {
            // Whole seconds until expiry. This is negative once the shield has expired.
            return this.defenceLock.until.sec - ClientManager.client.serverAdjustedUTC.sec;
        }

        public MongoDate GetCompletionDate()
        {
            // The fill span is scaled by the ally speed bonus and rounded. For example, 3600 s ×
            // 0.8 gives a completion 2880 s after lastCollected.
            return this.lastCollected.AddSeconds((float)Mathf.RoundToInt((float)this.GetLevelInfo().GetSecondsToFill() * ClientManager.client.userData.stats.lorianAllyDef.GetMineSpeedBonus()));
        }

        public bool IsFull()
        {
            return this.GetPercentGoldFull() >= 1f;
        }

        public float GetPercentGoldFull()
        {
            // This is elapsed time divided by the fill span, clamped to 1. For example, 1800 s
            // elapsed of 3600 s gives 0.5.
            float num = (float)(ClientManager.client.serverAdjustedUTC.sec - this.lastCollected.sec) / (float)(this.GetCompletionDate().sec - this.lastCollected.sec);
            if (num > 1f)
            {
                num = 1f;
            }
            return num;
        }

        public int GetCurrentGold()
        {
            // Capacity × fraction, rounded down. For example, 1000 × 0.55 gives 550.
            return Mathf.FloorToInt((float)this.GetGoldCapacity() * this.GetPercentGoldFull());
        }

        public int GetRepairCost()
        {
            return 0;
        }

        public int GetGoldCapacity()
        {
            // The region level's capacity scaled by the ally capacity multiplier, with the
            // fraction dropped.
            return (int)((float)this.GetLevelInfo().goldCapacity * ClientManager.client.userData.stats.lorianAllyDef.GetMineCapacityMultiplier());
        }

        private int CollectGold(MongoDate collectionDate)
        {
            int capacityLeft = ClientManager.client.userData.resources.gold.GetCapacityLeft();
            int currentGold = this.GetCurrentGold();
            // This is the gold that will not fit in the store and has to stay in the mine.
            int num = Mathf.Max(0, currentGold - capacityLeft);
            if (!ClientManager.client.userData.resources.gold.CanAddAmount(currentGold))
            {
                // Only the free store capacity is taken, and never less than 0.
                currentGold = capacityLeft;
				if (currentGold < 0)
				{
					currentGold = 0;
				}
            }
            TrackingManager.Track("CollectGold", currentGold);
            TrackingManager.TrackGAEvent("Player", "Collect Gold", currentGold.ToString(), currentGold);
            if (currentGold > 0)
            {
                ClientManager.client.userData.SubmitCommand(new CollectGoldCommand
                {
                    amount = currentGold,
                    log = string.Concat(new object[]
                    {
                        "Collected ",
                        currentGold,
                        " Gold from ",
                        this.GetName()
                    })
                });
                GameNotificationManager.instance.AddNotification(new GameNotification
                {
                    type = GameNotification.Type.Gold,
                    message = string.Concat(new object[]
                    {
                        "Collected ",
                        currentGold,
                        " Gold from ",
                        CodexWorld.instance.GetRegion(this.regionId).name,
                        " mine"
                    }),
                    date = MongoDate.NowUTC
                });
                Debug.Log("---addSec:" + this.GetLevelInfo().GetSecondsToGoldAmount(num));
                // lastCollected is set back by the time needed to produce the leftover gold, so it
                // stays in the mine. For example, 500 in the mine with 300 free collects 300 and
                // sets lastCollected back by the seconds needed to produce 200.
                this.lastCollected = collectionDate.AddSeconds(-this.GetLevelInfo().GetSecondsToGoldAmount(num));
                this.IncSyncId();
            }
            return currentGold;
        }

        public void ManuallyCollectGold()
        {
            if (!this.IsLooted())
            {
                this.CollectGold(ClientManager.client.serverAdjustedUTC);
            }
        }

        public bool IsLooted()
        {
            // When logged out, the mine is never looted. Otherwise it counts as looted if the
            // server stats say so or the local fake-loot flag is set.
            return ClientManager.client.isLoggedIn ? ((this.GetStats() != null && this.GetStats().isLooted) || this.isFakeLooted) : false;
        }

        public bool IsActive()
        {
            // While a lock is running, an own lock keeps the mine active unless it is Looted, and
            // another user's lock makes it inactive when logged in. An expired lock, or being
            // logged out, means the mine is active.
            bool flag = ClientManager.client.SecondsUntil(this.defenceLock.until) > 0f;
            if (flag)
            {
                if (this.defenceLock.owner == ClientManager.client.Username)
                {
                    return this.status != UserDefenceDef.Status.Looted;
                }
                if (ClientManager.client.isLoggedIn)
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsShielded()
        {
            // The 0.1 s margin means a shield about to expire no longer counts as active.
            return ClientManager.client.SecondsUntil(this.defenceLock.until) > 0.1f && this.status == UserDefenceDef.Status.Shielded;
        }

        public bool IsFakeLootStatus()
        {
            return this.isFakeLooted;
        }

        public float GetCreditsPercentage()
        {
            // The credits used divided by the level's maxCredits. For example, 30 of 120 gives
            // 0.25.
            return (float)this.GetCreditsUsed() / (float)this.GetLevelInfo().maxCredits;
        }

        public int GetCreditsUsed()
        {
            int credits = 0;
            base.data.placeables.ForEach(delegate(PlaceableDef def)
            {
                // Each placeable adds its level's credits plus any extra costs, such as boosts and
                // units held inside it.
                credits += def.GetLevel().credits;
                credits += def.GetAdditionalCreditCosts();
            });
            return credits;
        }

        public MineStats2 GetStats()
        {
            return ClientManager.client.userData.stats.GetMineStats(this.regionId);
        }

        public virtual string GetFinishNowText()
        {
            UserDefenceDef.UpgradeStatus upgradeStatus = this.upgradeStatus;
            switch (upgradeStatus)
            {
                case UserDefenceDef.UpgradeStatus.Idle:
                    return string.Empty;
                case UserDefenceDef.UpgradeStatus.Upgrading:
                    return "Your builder is busy upgrading your " + this.GetName();
                default:
                    return string.Empty;
            }
        }

        public enum Status
        {
            Unbuilt,
            Active,
            Editing,
            UnderAttack,
            Looted,
            Shielded,
            Scouted
        }

        public enum UpgradeStatus
        {
            Idle,
            Upgrading
        }
    }
}
