/*
 * Keeps the architect building's upgrade state: a queue of pending upgrades and the lists of
 * discovered placeables and boosts, all restored from and written to JSON. UpgradePlaceable and
 * UpgradeBoost accept work only while the queue is empty. They spend the next level's costs,
 * enqueue one entry and set Processing with an end time; otherwise they ask the player to finish
 * first and retry. CompleteProcess applies the head upgrade, CancelProcess only drops it, and both
 * set the building to Idle. Discovery methods and CheckForCodexContent add entries without
 * duplicates and then call OnUpdated.
 */
using System;
using System.Collections.Generic;
using Client.Data.Codex;

namespace Client.Data
{
    public class ArchitectDef : VillageBuildingDef
    {
        #region Attributes

        /// <summary>
        /// Pending upgrades. The Upgrade methods enqueue only when the queue is empty, so through
        /// them it holds at most one entry.
        /// </summary>
        public List<ArchitectQueueItemDef> queue = new List<ArchitectQueueItemDef>();

        /// <summary>
        /// One state per discovered placeable type. The methods here never add a type that is
        /// already present, and entries of type None are removed on load.
        /// </summary>
        public List<PlaceableStateDef> placeables = new List<PlaceableStateDef>();

        /// <summary>
        /// Discovered boosts, looked up by boostId.
        /// </summary>
        public List<BoostDef> boosts = new List<BoostDef>();

        #region static JSON Support

        /// <summary>
        /// Maps type strings to constructors for the two architect queue entry classes and is
        /// handed to json.GetList to rebuild the queue.
        /// </summary>
        private static Dictionary<string, JSONWrapper.GetDefaultEntity> factorys = new Dictionary<string, JSONWrapper.GetDefaultEntity>
        {
            { "Freezer\\data\\village\\ArchitectQueueItemUpgradePlaceableDef", delegate { return new ArchitectQueueItemUpgradePlaceableDef(); } },
            { "Freezer\\data\\village\\ArchitectQueueItemUpgradeBoostDef", delegate { return new ArchitectQueueItemUpgradeBoostDef(); } },
        };

        #endregion

        #endregion

        #region JSON Serialization

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);

            queue = json.GetList<ArchitectQueueItemDef>("queue", factorys);

            // Placements
            placeables.Clear();
            json.Get("placeables", ref placeables);
            // Runs right after loading, so None entries are gone before CheckForCodexContent and
            // any lookup reads the list.
            CheckValidPlaceables();

            // Boosts
            boosts.Clear();
            json.Get("boosts", ref boosts);

            CheckForCodexContent();
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            baseJson.Put("__type", "Freezer\\data\\village\\ArchitectDef");


            baseJson.Put("queue", queue);
            baseJson.Put("placeables", placeables);
            baseJson.Put("boosts", boosts);
        }

        /// <summary>
        /// Adds every auto-add placeable and boost from the codex that isn't already present.
        /// Placeables are added directly, while boosts go through DiscoverBoost without a
        /// notification.
        /// </summary>
        public override void CheckForCodexContent()
        {
            CodexDefences.instance.GetPlaceables().ForEach(delegate (PlaceableInfo placeable)
            {
                if (placeable.isAutoAdd)
                    if (!placeables.Exists(delegate (PlaceableStateDef obj)
                    {
                        return obj.placeableType == placeable.type;
                    }))
                    {
                        placeables.Add(new PlaceableStateDef { placeableType = placeable.type });
                        OnUpdated();
                    }
            });

            CodexBoosts.instance.GetBoosts().ForEach(delegate (BoostInfo boost)
            {
                if (boost.isAutoAdd)
                    if (!boosts.Exists(delegate (BoostDef obj)
                    {
                        return obj.boostId == boost.id;
                    }))
                    {
                        DiscoverBoost(boost.id, false);
                        OnUpdated();
                    }
            });
        }

        #endregion

        #region Logic

        #region Placeable

        /// <summary>
        /// Upgrades a Placeable
        /// </summary>
        public bool UpgradePlaceable(PlaceableStateDef placeableStateDef)
        {
            // Takes work only when nothing is queued. Costs and time come from the next level's
            // info, and the timer runs for the full time because GetUpgradePlaceableProcessTime
            // returns its input unchanged.
            if (queue.Count < 1)
            {
                // Tracking events are sent before the costs are spent.
                TrackingManager.Track("ArchitectUpgradeDefence", placeableStateDef.placeableType.ToString());
                TrackingManager.TrackGAEvent("Architect", "Upgrade Defence", placeableStateDef.placeableType.ToString(), placeableStateDef.level);
                TrackingManager.TrackUnity("ArchitectUpgradeDefence", new Dictionary<string, object> { { "type", placeableStateDef.placeableType.ToString() } });
                // Spend the costs
                Cost.SpendCosts(ClientManager.client.userData, placeableStateDef.GetNextLevelInfo().costs, "Upgrading " + placeableStateDef.placeableType.ToString());

                // Add the queueItem
                ArchitectQueueItemUpgradePlaceableDef queueItem = new ArchitectQueueItemUpgradePlaceableDef();
                queueItem.type = ArchitectQueueItemDef.Type.UpgradePlaceable;
                queueItem.placeableType = placeableStateDef.placeableType;
                queue.Add(queueItem);

                VillageBuildingStatusDef.Type oldStatus = status.type;
                status.type = VillageBuildingStatusDef.Type.Processing;
                status.end = ClientManager.client.serverAdjustedUTC.AddSeconds(GetUpgradePlaceableProcessTime(placeableStateDef.GetNextLevelInfo().time));
                status.initCosts = new List<Cost>(placeableStateDef.GetNextLevelInfo().costs);

                DoStatusChange(
                    new VillageBuildingStatusChange() { buildingDef = this, newStatus = status.type, oldStatus = oldStatus, message = "Starting upgrade of " + placeableStateDef.GetInfo().name + " to level " + placeableStateDef }
                );

                return true;
            }
            else
            {
                // The callback retries the upgrade after the current action finishes. This call
                // still returns false, which only means the upgrade did not start during this
                // call.
                AskFinishCurrentAction(delegate
                {
                    UpgradePlaceable(placeableStateDef);
                });

                return false;
            }
        }

        /// <summary>
        /// Returns time unchanged; no speed bonus applies to placeable upgrades.
        /// </summary>
        public int GetUpgradePlaceableProcessTime(int time)
        {
            return time;
        }

        /// <summary>
        /// Returns the first state whose type matches, or null if the placeable hasn't been
        /// discovered.
        /// </summary>
        public PlaceableStateDef GetPlaceableState(PlaceableInfo.Type type)
        {
            return placeables.Find(delegate (PlaceableStateDef obj)
            {
                return obj.placeableType == type;
            });
        }
        #endregion

        #region Upgrades
        /// <summary>
        /// Upgrades a Boost
        /// </summary>
        public bool UpgradeBoost(BoostDef boostDef)
        {
            // Follows the same flow as UpgradePlaceable without tracking. The next level's time is
            // used directly, and the message names the target as displayLevel + 1, so displayLevel
            // 2 gives Level 3.
            if (queue.Count < 1)
            {
                // Spend the costs
                Cost.SpendCosts(ClientManager.client.userData, boostDef.GetNextLevelInfo().costs, "Upgrading " + boostDef.GetInfo().name + " to Level " + (boostDef.displayLevel + 1));

                // Add the queueItem
                ArchitectQueueItemUpgradeBoostDef queueItem = new ArchitectQueueItemUpgradeBoostDef();
                queueItem.type = ArchitectQueueItemDef.Type.UpgradeBoost;
                queueItem.boostId = (boostDef as BoostDef).boostId;
                queue.Add(queueItem);

                VillageBuildingStatusDef.Type oldStatus = status.type;
                status.type = VillageBuildingStatusDef.Type.Processing;
                status.end = ClientManager.client.serverAdjustedUTC.AddSeconds(boostDef.GetNextLevelInfo().time);
                status.initCosts = new List<Cost>(boostDef.GetNextLevelInfo().costs);

                DoStatusChange(
                    new VillageBuildingStatusChange() { buildingDef = this, newStatus = status.type, oldStatus = oldStatus, message = "Starting upgrade of " + boostDef.GetInfo().name + " to Level " + (boostDef.displayLevel + 1) }
                );

                return true;
            }
            else
            {
                AskFinishCurrentAction(delegate
               {
                   UpgradeBoost(boostDef);
               });

                return false;
            }
        }

        /// <summary>
        /// Returns null when the boost hasn't been discovered.
        /// </summary>
        public BoostDef GetBoost(int boostId)
        {
            return boosts.Find(delegate (BoostDef obj)
            {
                return obj.boostId == boostId;
            });
        }

        /// <summary>
        /// Collects the unlocked boosts that list the placeable's category, then appends the
        /// unlocked boosts that list its type. A boost matching both appears twice, and category
        /// matches come first.
        /// </summary>
        public List<BoostDef> GetUnlockedBoostsByPlaceable(PlaceableDef placeableDef)
        {
            // Category
            PlaceableInfo.Category category = placeableDef.GetInfo().category;
            List<BoostDef> categoryBoosts = boosts.FindAll(delegate (BoostDef obj)
            {
                return obj.GetInfo().placeableCategories.Exists(delegate (PlaceableInfo.Category obj2)
                {
                    return obj2 == category;
                });
            }).FindAll(delegate (BoostDef obj3)
            {
                return obj3.IsUnlocked();
            });

            // Type
            PlaceableInfo.Type type = placeableDef.GetInfo().type;
            List<BoostDef> typeBoosts = boosts.FindAll(delegate (BoostDef obj)
            {
                return obj.GetInfo().placeableTypes.Exists(delegate (PlaceableInfo.Type obj2)
                {
                    return obj2 == type;
                });
            }).FindAll(delegate (BoostDef obj3)
            {
                return obj3.IsUnlocked();
            });

            categoryBoosts.AddRange(typeBoosts);

            return categoryBoosts;
        }
        #endregion

        /// <summary>
        /// Applies the head upgrade, dequeues it and sets Idle directly, without starting any
        /// further entry. An empty queue returns at once.
        /// </summary>
        protected override void CompleteProcess()
        {
            if (queue.Count == 0)
                return;

            ArchitectQueueItemDef queueItem = queue[0];
            VillageBuildingStatusDef.Type oldStatus = status.type;

            switch (queueItem.type)
            {
                case ArchitectQueueItemDef.Type.UpgradePlaceable:
                    // The state is looked up by type, so the placeable must still be in placeables
                    // for Upgrade to be called on it.
                    PlaceableStateDef placeableStateDef = GetPlaceableState((queueItem as ArchitectQueueItemUpgradePlaceableDef).placeableType);
                    placeableStateDef.Upgrade();

                    status.type = VillageBuildingStatusDef.Type.Idle;
                    queue.RemoveAt(0);

                    DoStatusChange(
                        new VillageBuildingStatusChange() { buildingDef = this, newStatus = status.type, oldStatus = oldStatus },
                        new GameNotification { message = placeableStateDef.GetInfo().name + " upgraded!", placeable = placeableStateDef.placeableType, type = GameNotification.Type.Placeable }
                    );
                    break;
                case ArchitectQueueItemDef.Type.UpgradeBoost:
                    // Likewise, the boost must still be in boosts for its lookup to find it.
                    BoostDef boostDef = GetBoost((queueItem as ArchitectQueueItemUpgradeBoostDef).boostId);
                    boostDef.Upgrade();

                    status.type = VillageBuildingStatusDef.Type.Idle;
                    queue.RemoveAt(0);

                    DoStatusChange(
                        new VillageBuildingStatusChange() { buildingDef = this, newStatus = status.type, oldStatus = oldStatus },
                        new GameNotification { message = boostDef.GetInfo().name + " Boost upgraded!", boost = boostDef, type = GameNotification.Type.Boost }
                    );
                    break;
            }
        }

        /// <summary>
        /// Drops the head entry and returns to Idle. The message takes its name from the codex
        /// rather than from the discovered lists.
        /// </summary>
        protected override void CancelProcess()
        {
            if (queue.Count == 0)
                return;

            ArchitectQueueItemDef queueItem = queue[0];
            switch (queueItem.type)
            {
                case ArchitectQueueItemDef.Type.UpgradePlaceable:
                    VillageBuildingStatusDef.Type oldStatus = status.type;
                    status.type = VillageBuildingStatusDef.Type.Idle;
                    queue.RemoveAt(0);

                    DoStatusChange(
                        new VillageBuildingStatusChange() { buildingDef = this, newStatus = status.type, oldStatus = oldStatus, message = "Upgrading of " + CodexDefences.instance.Get((queueItem as ArchitectQueueItemUpgradePlaceableDef).placeableType).name + " cancelled" }
                    );
                    break;
                case ArchitectQueueItemDef.Type.UpgradeBoost:
                    VillageBuildingStatusDef.Type oldStatus2 = status.type;
                    status.type = VillageBuildingStatusDef.Type.Idle;
                    queue.RemoveAt(0);

                    DoStatusChange(
                        new VillageBuildingStatusChange() { buildingDef = this, newStatus = status.type, oldStatus = oldStatus2, message = "Upgrading of " + CodexBoosts.instance.GetBoost((queueItem as ArchitectQueueItemUpgradeBoostDef).boostId).name + " Boost cancelled" }
                    );
                    break;
            }
        }

        #region Discover
        /// <summary>
        /// Adds the placeable type only once; a duplicate does nothing, not even OnUpdated. When
        /// isNotify is set, the notification uses the codex name.
        /// </summary>
        public void DiscoverPlaceable(PlaceableInfo.Type placeableType, bool isNotify)
        {
            if (!placeables.Exists(delegate (PlaceableStateDef obj)
            {
                return obj.placeableType == placeableType;
            }))
            {
                PlaceableInfo info = CodexDefences.instance.Get(placeableType);
                PlaceableStateDef placeable = new PlaceableStateDef { placeableType = placeableType };
                placeables.Add(placeable);
                if (isNotify)
                    GameNotificationManager.instance.AddNotification(new GameNotification
                    {
                        type = GameNotification.Type.Placeable,
                        placeable = placeableType,
                        message = info.name + " discovered!",
                        date = MongoDate.NowUTC
                    });
                OnUpdated();
            }
        }

        /// <summary>
        /// True when the type has been discovered.
        /// </summary>
        public bool HasPlaceable(PlaceableInfo.Type placeableType)
        {
            return placeables.Exists(delegate (PlaceableStateDef obj)
            {
                return obj.placeableType == placeableType;
            });
        }

        /// <summary>
        /// Discovers a new Boost
        /// </summary>
        public bool DiscoverBoost(int id, bool isNotify)
        {
            // Returns true only when the id was new and has been added. An existing id returns
            // false without notifying or raising an update.
            if (!boosts.Exists(delegate (BoostDef obj)
            {
                return obj.boostId == id;
            }))
            {
                BoostDef boostDef = new BoostDef { boostId = id };
                boosts.Add(boostDef);
                if (isNotify)
                    GameNotificationManager.instance.AddNotification(new GameNotification
                    {
                        type = GameNotification.Type.Boost,
                        boost = boostDef,
                        message = boostDef.GetInfo().name + " Boost discovered!",
                        date = MongoDate.NowUTC
                    });
                OnUpdated();
                return true;
            }

            return false;
        }

        public bool HasBoost(int boostId)
        {
            return boosts.Exists(delegate (BoostDef obj)
            {
                return obj.boostId == boostId;
            });
        }
        #endregion

        /// <summary>
        /// Returns time unchanged.
        /// </summary>
        public int GetProcessTime(int time)
        {
            return time;
        }

        #region Text
        /// <summary>
        /// While Processing, names the head upgrade and its target level, displayLevel + 1; every
        /// other case falls through to the base text.
        /// </summary>
        public override string GetStatusText()
        {
            switch (status.type)
            {
                case VillageBuildingStatusDef.Type.Processing:
                    if (queue.Count > 0)
                    {
                        switch (queue[0].type)
                        {
                            case ArchitectQueueItemDef.Type.UpgradePlaceable:
                                PlaceableStateDef placeableStateDef = GetPlaceableState((queue[0] as ArchitectQueueItemUpgradePlaceableDef).placeableType);
                                return "upgrading " + placeableStateDef.GetInfo().name + "s to level " + (placeableStateDef.displayLevel + 1);
                            case ArchitectQueueItemDef.Type.UpgradeBoost:
                                BoostDef boostDef = GetBoost((queue[0] as ArchitectQueueItemUpgradeBoostDef).boostId);
                                return "upgrading " + boostDef.GetInfo().name + " to level " + (boostDef.displayLevel + 1);
                        }
                    }
                    break;
            }

            return base.GetStatusText();
        }

        /// <summary>
        /// Uses the same head lookup as GetStatusText, but the names come straight from the codex.
        /// </summary>
        public override string GetFinishNowText()
        {
            switch (status.type)
            {
                case VillageBuildingStatusDef.Type.Processing:
                    if (queue.Count > 0)
                    {
                        switch (queue[0].type)
                        {
                            case ArchitectQueueItemDef.Type.UpgradePlaceable:
                                PlaceableInfo placeableInfo = CodexDefences.instance.Get((queue[0] as ArchitectQueueItemUpgradePlaceableDef).placeableType);
                                return "Your Architect is busy upgrading your " + placeableInfo.name;
                            case ArchitectQueueItemDef.Type.UpgradeBoost:
                                BoostInfo boostInfo = CodexBoosts.instance.GetBoost((queue[0] as ArchitectQueueItemUpgradeBoostDef).boostId);
                                return "Your Architect is busy upgrading " + boostInfo.name;
                        }
                    }
                    break;
            }

            return base.GetFinishNowText();
        }
        #endregion

        /// <summary>
        /// Removes entries whose type is None, walking backwards so RemoveAt doesn't skip the next
        /// entry, and calls OnUpdated once if anything was removed.
        /// </summary>
        private void CheckValidPlaceables()
        {
            bool open = false;
            for (int index = placeables.Count - 1; index >= 0; index--)
            {
                if (placeables[index].placeableType == PlaceableInfo.Type.None)
                {
                    open = true;
                    placeables.RemoveAt(index);
                }
            }
            if (open)
            {
                OnUpdated();
            }
        }

        /// <summary>
        /// For each codex placeable that is auto-add or already discovered, finds the first level
        /// index whose requirements include a BuildingLevel requirement on targetId 4 with amount
        /// equal to this building's level. It returns one PlaceableDef per placeable that has such
        /// a level.
        /// </summary>
        public List<PlaceableDef> GetNewPlaceablesFromCurrentLevel()
        {
            List<PlaceableDef> newPlaceables = new List<PlaceableDef>();
            foreach (PlaceableInfo placeableInfo in CodexDefences.instance.GetPlaceables())
            {
                if (placeableInfo.isAutoAdd || placeables.Exists(delegate (PlaceableStateDef obj)
                {
                    return obj.placeableType == placeableInfo.type;
                }))
                {
                    bool foundLevel = false;
                    for (int i = 0; !foundLevel && i < placeableInfo.levels.Count; i++)
                    {
                        PlaceableLevel placeableLevel = placeableInfo.levels[i];
                        Requirement req = placeableLevel.requirements.Find(delegate (Requirement obj)
                        {
                            return obj.type == Requirement.Type.BuildingLevel && obj.targetId == 4;
                        });
                        // For example, with building level 3, where levels[0] requires amount 1
                        // and levels[1] amount 3, the placeable is returned with level 1 and the
                        // scan stops. Placeables with no such level are left out.
                        if (req != null && req.amount == level)
                        {
                            newPlaceables.Add(new PlaceableDef { type = placeableInfo.type, level = i });
                            foundLevel = true;
                        }
                    }
                }
            }
            return newPlaceables;
        }
        #endregion
    }
}
