/*
 * Tracks one village building's level and its timed build, upgrade or processing state, saves and
 * loads it as JSON, and looks up the building's static level data in CodexVillage by id. Build and
 * Upgrade set the status phase and an end time from the codex duration multiplied by the speed
 * bonus. Update compares that end time with server time and calls the matching Complete method,
 * which raises the level and returns the building to Idle. Every phase change goes through
 * DoStatusChange, which raises OnStatusChange, cancels any scheduled local notification and queues
 * an in-game notification. lastNotifiedLevel lets CheckLevelNotification show a level-up popup
 * only once per new level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Client.Data.Codex;

namespace Client.Data
{
    public class VillageBuildingDef : HexEntityDef
    {
        /// <summary>
        /// Its one member takes its value from the shared building id constant, so it can be
        /// compared with id.
        /// </summary>
        public enum Type
        {
            HEADQUARTERS = VillageBuildingIDs.HEADQUARTERS
        }

        /// <summary>
        /// Key into CodexVillage for GetInfo. It also picks the popup in OpenLevelNotification, and
        /// VillageDef uses it to find buildings.
        /// </summary>
        public int id;
        public VillageBuildingStatusDef status = new VillageBuildingStatusDef();

        /// <summary>
        /// Handle returned by LocalNotifications in Upgrade and saved as "nI". While it is above
        /// zero, every DoStatusChange cancels that scheduled notification.
        /// </summary>
        private int notificationId = 0;

        /// <summary>
        /// -1 means no level has been handled yet. A new building starts at level -1, so it gets no
        /// popup until CompleteBuild moves it to level 0, because 0 &gt; -1.
        /// </summary>
        private int lastNotifiedLevel = -1;

        /// <summary>
        /// VillageDef subscribes to this to mark the village as changed and to react to finished
        /// work.
        /// </summary>
        public event Action<VillageBuildingStatusChange> OnStatusChange;

        // Json
        public override void PopulateFromJSON(JSONWrapper json)
        {
            // The base class reads its own fields first. The fields below are read from the same
            // JSON object.
            base.PopulateFromJSON(json);

            json.Get("id", ref id);
            // The status object reads itself. Its PopulateFromJSON clears initCosts first, so the
            // loaded list replaces the old one.
            json.Get<VillageBuildingStatusDef>("status", ref status);
            json.Get("nI", ref notificationId);
            json.Get("lNL", ref lastNotifiedLevel);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            // This type tag matches the first key of VillageDef.factorys. VillageDef passes that
            // map to GetList when it loads the buildings.
            baseJson.Put("__type", "Freezer\\data\\village\\VillageBuildingDef");
            baseJson.Put("id", id);
            baseJson.Put("status", status);
            baseJson.Put("nI", notificationId);
            baseJson.Put("lNL", lastNotifiedLevel);
        }

        /// <summary>
        /// Hook that VillageDef.AddBuilding calls before Build. The base class does nothing here.
        /// </summary>
        public virtual void CheckForCodexContent()
        {
            //Do nothing
        }

        /// <summary>
        /// Opens a popup only when the client is logged in and the level has risen past the last
        /// handled one. VerifyLevelNotification then always records the level. For example, level 2
        /// against a last value of 1 opens one popup, and the next call sees 2 == 2 and opens none.
        /// When logged out, the level is still recorded, so that level's popup is skipped.
        /// </summary>
        public void CheckLevelNotification()
        {
            if (ClientManager.client.isLoggedIn && level > lastNotifiedLevel)
            {
                OpenLevelNotification();
            }
            VerifyLevelNotification(level);
        }

        /// <summary>
        /// Only ids 0, 6 and 4 open an overlay here. Any other id opens nothing unless a subclass
        /// overrides this method.
        /// </summary>
        protected virtual void OpenLevelNotification()
        {
            if (!ClientManager.client.isLoggedIn) return;
            switch (id)
            {
                case 0:
                    WindowManager2.GetInstance().OpenWindowOverlay<VillageHeadquartersUpgradedMenu>();
                    break;
                case 6:
                    WindowManager2.GetInstance().OpenWindowOverlay<VillageArmouryUpgradedMenu>();
                    break;
                case 4:
                    WindowManager2.GetInstance().OpenWindowOverlay<VillageArchitectUpgradedMenu>();
                    break;
            }
        }

        /// <summary>
        /// Stores the level and raises onUpdated only when the value changes. VillageDef listens to
        /// onUpdated and bumps localSyncId, so repeated calls at the same level do not mark the
        /// village dirty.
        /// </summary>
        public void VerifyLevelNotification(int level)
        {
            if (lastNotifiedLevel != level)
            {
                lastNotifiedLevel = level;
                OnUpdated();
            }
        }

        public VillageBuildingInfo GetInfo()
        {
            // Looked up again on every call. Nothing is cached on the building.
            return CodexVillage.instance.GetBuilding(id);
        }

        public VillageBuildingLevel GetLevelInfo()
        {
            // Level -1 means the building has not been built yet, so there is no level entry.
            if (level < 0) return null;
            return GetInfo().levels[level];
        }

        public VillageBuildingLevel GetNextLevelInfo()
        {
            // With 3 codex levels, level 1 returns levels[2]. Level 2 returns null because 3 < 3
            // is false. HasNextLevel uses the same test.
            if (level + 1 < GetInfo().levels.Count) return GetInfo().levels[level + 1];
            return null;
        }

        public bool HasNextLevel()
        {
            return level + 1 < GetInfo().levels.Count;
        }

        public void Build()
        {
            // Only an Unbuilt building can start construction. In any other phase the call does
            // nothing.
            if (status.type == VillageBuildingStatusDef.Type.Unbuilt)
            {
                VillageBuildingInfo unused = GetInfo();
                VillageBuildingStatusDef.Type oldType = status.type;
                status.type = VillageBuildingStatusDef.Type.Building;
                // Duration is the level-0 time multiplied by the speed bonus. For example, a time
                // of 100 and a bonus of 0.8 give 80 seconds.
                float seconds = (float)(CodexVillage.instance.GetBuilding(id).levels[0].time * ClientManager.client.userData.stats.lorianAllyDef.GetVillageSpeedBonus());
                // End is measured on serverAdjustedUTC, the same clock that Update checks through
                // SecondsUntil.
                status.end = ClientManager.client.serverAdjustedUTC.AddSeconds(seconds);
                // Keeps a separate copy of the codex cost list on the status.
                status.initCosts = new List<Cost>(CodexVillage.instance.GetBuilding(id).levels[0].costs);

                VillageBuildingStatusChange change = new VillageBuildingStatusChange();
                change.buildingDef = this;
                change.newStatus = status.type;
                change.oldStatus = oldType;

                DoStatusChange(change, new GameNotification() { message = "Building of " + GetInfo().name + " started!", type = GameNotification.Type.Building });
            }
        }

        public bool Upgrade()
        {
            // Fails at the top level. With 4 codex levels and level 3, the test 3 < 3 is false, so
            // the method returns false.
            if (level < CodexVillage.instance.GetBuilding(id).levels.Count - 1)
            {
                VillageBuildingInfo unused = GetInfo();
                VillageBuildingStatusDef.Type oldType = status.type;
                status.type = VillageBuildingStatusDef.Type.Upgrading;
                // The index is level + 1 because level stays at the current value until
                // CompleteUpgrade increments it.
                float seconds = (float)(CodexVillage.instance.GetBuilding(id).levels[level + 1].time * ClientManager.client.userData.stats.lorianAllyDef.GetVillageSpeedBonus());
                status.end = ClientManager.client.serverAdjustedUTC.AddSeconds(seconds);
                status.initCosts = new List<Cost>(CodexVillage.instance.GetBuilding(id).levels[level + 1].costs);

                VillageBuildingStatusChange change = new VillageBuildingStatusChange();
                change.buildingDef = this;
                change.newStatus = status.type;
                change.oldStatus = oldType;
                // Runs before the new local notification is scheduled. DoStatusChange cancels the
                // old notificationId, and this order keeps it from cancelling the fresh one.
                DoStatusChange(change);

                notificationId = LocalNotifications.AddLocalNotification(LocalNotifications.LocalNotificationType.VILLAGE,
                    (long)seconds, "L" + (level + 1) + " " + GetInfo().name + " upgrade finished!");

                // VillageDef.UpgradeBuilding spends the costs only when this returns true.
                return true;
            }
            return false;
        }

        public void AskFinishCurrentAction(Action confirmFunc)
        {
            // The crystal price shown comes from the remaining seconds when the window opens.
            // Confirming the window calls DoFinishNow.
            WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<FinishNowMenu>(new FinishNowMenuParams()
            {
                title = "OH NO!",
                message = GetFinishNowText(),
                crystalCost = CodexGeneral.instance.GetCrystalCostByTime(status.timeLeft),
                finishFunc = () => DoFinishNow(confirmFunc)
            });
        }

        private void DoFinishNow(Action confirmFunc)
        {
            // Recalculated when the player confirms, so the price reflects timeLeft at that moment
            // rather than when the window opened.
            int crystalCost = CodexGeneral.instance.GetCrystalCostByTime(status.timeLeft);
            if (ClientManager.client.userData.resources.crystal.CanSpend(crystalCost))
            {
                TrackingManager.Track("FinishNow", crystalCost, GetFinishNowText());
                TrackingManager.TrackCrystalSpend(crystalCost, GetFinishNowText());
                TrackingManager.TrackGAEvent("Crystal", "Spend", GetFinishNowText(), crystalCost);
                TrackingManager.TrackUnity("FinishNow", new Dictionary<string, object>()
                        {
                            {"cost", crystalCost},
                            {"reason", GetFinishNowText()}
                        });
                ClientManager.client.userData.SubmitCommand(new SpendCrystalCommand() { amount = crystalCost, log = "Spent " + crystalCost + " Crystal to " + GetFinishNowText() });
                // Moves end into the past and runs Update, which completes the build or upgrade
                // right away.
                ClientManager.client.userData.village.FinishBuildingAction(this);
            }
            // Runs whether or not the crystals could be spent.
            confirmFunc();
        }

        public virtual void CancelCurrentAction()
        {
            // Idle and Unbuilt have no action to cancel, so they fall through without a change.
            switch (status.type)
            {
                case VillageBuildingStatusDef.Type.Building:
                    CancelBuild();
                    break;
                case VillageBuildingStatusDef.Type.Upgrading:
                    CancelUpgrade();
                    break;
                case VillageBuildingStatusDef.Type.Processing:
                    CancelProcess();
                    break;
            }
        }

        private void CompleteUpgrade()
        {
            // Increment comes first so that listeners and the GetInfo-based message see the new
            // level.
            level++;
            VillageBuildingStatusDef.Type oldType = status.type;
            status.type = VillageBuildingStatusDef.Type.Idle;

            VillageBuildingStatusChange change = new VillageBuildingStatusChange();
            change.buildingDef = this;
            change.newStatus = status.type;
            change.oldStatus = oldType;
            DoStatusChange(change, new GameNotification()
            {
                message = GetInfo().name + " Upgraded!",
                type = GameNotification.Type.Building
            });
        }

        /// <summary>
        /// Returns the building to Idle without changing its level and without queueing a game
        /// notification.
        /// </summary>
        private void CancelUpgrade()
        {
            VillageBuildingStatusDef.Type oldType = status.type;
            status.type = VillageBuildingStatusDef.Type.Idle;

            DoStatusChange(new VillageBuildingStatusChange()
            {
                buildingDef = this,
                newStatus = status.type,
                oldStatus = oldType,
                message = GetInfo().name + " upgrade cancelled",
            });
        }

        private void CompleteBuild()
        {
            // Takes a new building from level -1 to level 0.
            level++;
            VillageBuildingStatusDef.Type oldType = status.type;
            status.type = VillageBuildingStatusDef.Type.Idle;

            VillageBuildingStatusChange change = new VillageBuildingStatusChange();
            change.buildingDef = this;
            change.newStatus = status.type;
            change.oldStatus = oldType;
            DoStatusChange(change, new GameNotification()
            {
                message = GetInfo().name + " Complete!",
                type = GameNotification.Type.Building
            });
        }

        /// <summary>
        /// The level stays at -1. VillageDef.CancelBuildingAction then removes the building because
        /// its level is below zero.
        /// </summary>
        private void CancelBuild()
        {
            VillageBuildingStatusDef.Type oldType = status.type;
            status.type = VillageBuildingStatusDef.Type.Idle;

            DoStatusChange(new VillageBuildingStatusChange()
            {
                buildingDef = this,
                newStatus = status.type,
                oldStatus = oldType,
                message = GetInfo().name + " build cancelled",
            });
        }


        /// <summary>
        /// Processing hooks for subclasses. Update and CancelCurrentAction call them.
        /// </summary>
        protected virtual void CompleteProcess()
        {
            // do nothing
        }

        protected virtual void CancelProcess()
        {
            // do nothing
        }

        protected void DoStatusChange(VillageBuildingStatusChange info)
        {
            DoStatusChange(info, null);
        }

        /// <summary>
        /// Order: listeners are told first, then the pending local notification is cancelled, then
        /// the optional in-game notification is queued.
        /// </summary>
        protected void DoStatusChange(VillageBuildingStatusChange info, GameNotification notification)
        {
            if (OnStatusChange != null)
            {
                OnStatusChange(info);
            }
            // Zero means no local notification was ever scheduled.
            if (notificationId > 0)
            {
                EtceteraAndroid.cancelNotification(notificationId);
            }
            if (notification != null)
            {
                GameNotificationManager.instance.AddNotification(notification);
            }
        }

        public virtual void Update()
        {
            // Only the three timed phases are checked. Each Complete method leaves the status
            // Idle, so a later Update does not complete the same action twice.
            switch(status.type)
            {
                case VillageBuildingStatusDef.Type.Building:
                    if (ClientManager.client.SecondsUntil(status.end) <= 0)
                    {
                        CompleteBuild();
                    }
                    break;
                case VillageBuildingStatusDef.Type.Upgrading:
                    if (ClientManager.client.SecondsUntil(status.end) <= 0)
                    {
                        CompleteUpgrade();
                    }
                    break;
                case VillageBuildingStatusDef.Type.Processing:
                    if (ClientManager.client.SecondsUntil(status.end) <= 0)
                    {
                        CompleteProcess();
                    }
                    break;
            }
        }

        /// <summary>
        /// Used both as the finish-now window message and as the reason in tracking calls.
        /// Processing returns empty unless a subclass overrides this method.
        /// </summary>
        public virtual string GetFinishNowText()
        {
            switch (status.type)
            {
                case VillageBuildingStatusDef.Type.Idle:
                    return string.Empty;
                case VillageBuildingStatusDef.Type.Building:
                    return "Your builder is busy building your " + GetInfo().name;
                case VillageBuildingStatusDef.Type.Upgrading:
                    return "Your builder is busy upgrading your " + GetInfo().name;
            }
            return string.Empty;
        }


        public virtual string GetVerboseStatusText()
        {
            switch (status.type)
            {
                case VillageBuildingStatusDef.Type.Idle:
                    return string.Empty;
                case VillageBuildingStatusDef.Type.Building:
                    return "building your " + GetInfo().name;
                case VillageBuildingStatusDef.Type.Upgrading:
                    return "upgrading your " + GetInfo().name + " to level " + (displayLevel + 1);
            }
            return string.Empty;
        }

        public virtual string GetStatusText()
        {
            switch (status.type)
            {
                case VillageBuildingStatusDef.Type.Idle:
                    return string.Empty;
                case VillageBuildingStatusDef.Type.Building:
                    return "building";
                case VillageBuildingStatusDef.Type.Upgrading:
                    return "upgrading to level " + (displayLevel + 1);
            }
            return string.Empty;
        }

        public virtual string GetFinishedText()
        {
            return "Complete!";
        }

        /// <summary>
        /// Lists codex buildings whose first level requires a building with target id 0 at exactly
        /// this building's level. For example, a requirement amount of 2 matches only when level is
        /// 2.
        /// </summary>
        public List<VillageBuildingInfo> GetNewBuildingsFromCurrentLevel()
        {
            List<VillageBuildingInfo> all = new List<VillageBuildingInfo>();
            foreach (VillageBuildingInfo info in CodexVillage.instance.GetBuildings())
            {
                // Codex entries without levels have no first-level requirements, so they are
                // skipped.
                if (info.levels.Count > 0)
                {
                    Requirement r = info.levels[0].requirements.Find(obj => obj.type == Requirement.Type.BuildingLevel && obj.targetId == 0);
                    if (r != null && r.amount == level)
                    {
                        all.Add(info);
                    }
                }
            }
            return all;
        }
    }

}
