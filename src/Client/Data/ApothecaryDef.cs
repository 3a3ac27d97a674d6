/*
 * Models the apothecary building's crafting state: a first-in, first-out queue of items being made
 * and the list of known recipes, both restored from and written to JSON. CreateItem spends the
 * item's costs and appends to the queue, but starts the timer only when the new entry lands at the
 * head. CompleteProcess later delivers the head item, dequeues it and chains the next entry's end
 * time onto the old one. CancelProcess drops the head and restarts the timer from the current
 * time. The shared status (type, end, initCosts) is kept describing the head entry while
 * Processing, and the text overrides read that head to describe the current work.
 */
using System;
using System.Collections.Generic;
using Client.Data.Codex;
using UnityEngine;

namespace Client.Data
{
    public class ApothecaryDef : VillageBuildingDef
    {
        #region Attributes

        /// <summary>
        /// Pending crafts in order; index 0 is the one being timed. Entries are either
        /// ApothecaryQueueItemDef or its CreateItem subclass, and the reads of the item id below
        /// check which class they have.
        /// </summary>
        public List<ApothecaryQueueItemDef> queue = new List<ApothecaryQueueItemDef>();

        /// <summary>
        /// Known recipes by item id. DiscoverRecipe and CheckForCodexContent both skip ids already
        /// present, so those paths never add an id twice.
        /// </summary>
        public List<KnownItemDef> recipes = new List<KnownItemDef>();

        [NonSerialized]
        private ItemInfo queueActionItemInfo;

        #region static JSON Support

        /// <summary>
        /// Maps type strings to constructors for the two queue entry classes and is handed to
        /// json.GetList to rebuild queue entries. The CreateItem key equals the __type that
        /// ApothecaryQueueItemCreateItemDef writes.
        /// </summary>
        private static Dictionary<string, JSONWrapper.GetDefaultEntity> factorys = new Dictionary<string, JSONWrapper.GetDefaultEntity>
        {
            { "Freezer\\data\\village\\ApothecaryQueueItemCreateItemDef", delegate { return new ApothecaryQueueItemCreateItemDef(); } },
            { "Freezer\\data\\village\\ApothecaryQueueItemDef", delegate { return new ApothecaryQueueItemDef(); } }
        };

        #endregion

        #endregion

        #region JSON Serialization

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);

            // Queue
            queue = json.GetList("queue", factorys);
            // Walks backwards so RemoveAt never shifts an entry that hasn't been checked yet. Only
            // CreateItem entries whose itemId is 0 are dropped; plain entries are kept whatever
            // their craftItemId.
            for (int index = queue.Count - 1; index >= 0; index--) // Clean-up corrupt queue entries
            {
                if (queue[index] is ApothecaryQueueItemCreateItemDef && (queue[index] as ApothecaryQueueItemCreateItemDef).itemId == 0)
                    queue.RemoveAt(index);
            }
            // If no entries remain, either because none were saved or because all were dropped
            // above, a saved Processing status would point at nothing, so it falls back to Idle.
            if (queue.Count == 0 && status.type == VillageBuildingStatusDef.Type.Processing)
                status.type = VillageBuildingStatusDef.Type.Idle;

            // Recipes
            recipes.Clear();
            // The list is emptied before json.Get fills it by reference, and CheckForCodexContent
            // then adds any known codex items that are still missing.
            json.Get("recipes", ref recipes);

            CheckForCodexContent();
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            // Written after the base fields; this tag names the building class in the saved JSON.
            baseJson.Put("__type", "Freezer\\data\\village\\ApothecaryDef");

            baseJson.Put("queue", queue);
            baseJson.Put("recipes", recipes);
        }

        /// <summary>
        /// Adds a recipe for every Usable or Scroll codex item marked known that isn't already in
        /// recipes, and calls OnUpdated once per recipe added. If nothing is new, nothing changes
        /// and no update is raised.
        /// </summary>
        public override void CheckForCodexContent()
        {
            List<ItemInfo> items = CodexItems.instance.GetItemsByType(ItemInfo.Type.Usable);
            items.AddRange(CodexItems.instance.GetItemsByType(ItemInfo.Type.Scroll));
            items.ForEach(delegate (ItemInfo item)
            {
                if (item.known)
                {
                    if (!recipes.Exists(delegate (KnownItemDef obj)
                    {
                        return obj.id == item.id;
                    }))
                    {
                        recipes.Add(new KnownItemDef { id = item.id });
                        OnUpdated();
                    }
                }
            });
        }

        #endregion

        #region Logic

        #region Recipe

        /// <summary>
        /// Adds itemId as a recipe and returns early, without a notification, if it is already
        /// known. The codex entry only feeds the notification's name and item. OnUpdated fires for
        /// each new recipe whether or not isNotify is set.
        /// </summary>
        public void DiscoverRecipe(int itemId, bool isNotify)
        {
            if (recipes.FindAll(delegate (KnownItemDef obj)
            {
                return obj.id == itemId;
            }).Count > 0)
                return;

            recipes.Add(new KnownItemDef { id = itemId });
            ItemInfo info = CodexItems.instance.GetItem(itemId);
            ItemDef itemDef = new ItemDef { itemId = info.id };
            if (isNotify)
                GameNotificationManager.instance.AddNotification(new GameNotification
                {
                    type = GameNotification.Type.Item,
                    item = itemDef,
                    date = MongoDate.NowUTC,
                    message = "Gained blueprint for " + info.name + "!"
                });
            OnUpdated();
        }

        /// <summary>
        /// Returns the live list rather than a copy, so a caller that modifies it changes the
        /// building's recipes.
        /// </summary>
        public List<KnownItemDef> GetRecipes()
        {
            return recipes;
        }

        /// <summary>
        /// True when any recipe has this id.
        /// </summary>
        public bool DoesKnow(int id)
        {
            return recipes.Exists(delegate (KnownItemDef obj)
            {
                return obj.id == id;
            });
        }

        #endregion

        #region Craft

        /// <summary>
        /// Queues a craft of itemInfo if the building is free for it; otherwise it asks the player
        /// to finish the current action and then retries with the same item.
        /// </summary>
        public void CreateItem(ItemInfo itemInfo)
        {
            bool canBeStarted = true;
            // A craft may start when the building is Idle, or when it is already Processing with a
            // Create entry at the head, so crafts can pile up behind one another. Any other status
            // blocks the craft and goes to AskFinishCurrentAction. Because Create is the only Type
            // value, any non-empty queue while Processing qualifies.
            if (status.type != VillageBuildingStatusDef.Type.Idle)
            {
                canBeStarted = false;

                // Special Case: We ARE currently processing, are at least 1 item in the queue, and the first item in the queue is trying to CreateItem too, so it can be started as well
                if (status.type == VillageBuildingStatusDef.Type.Processing)
                {
                    if (queue.Count > 0)
                    {
                        if (queue[0].type == ApothecaryQueueItemDef.Type.Create)
                        {
                            canBeStarted = true;
                        }
                    }
                }
            }

            if (canBeStarted)
            {
                // Queue capacity comes from the current level: with queueSlots 3 and three entries
                // already waiting, 3 < 3 fails, so the alert is shown and nothing is spent.
                if (queue.Count < (GetLevelInfo() as ApothecaryLevel).queueSlots)
                {
                    // Spend the costs
                    Cost.SpendCosts(ClientManager.client.userData, itemInfo.costs, "Crafting of " + itemInfo.name);

                    // The subclass carries the item in itemId; craftItemId stays 0 for entries
                    // made here.
                    ApothecaryQueueItemCreateItemDef queueItem = new ApothecaryQueueItemCreateItemDef();
                    queueItem.type = ApothecaryQueueItemDef.Type.Create;
                    queueItem.itemId = itemInfo.id;
                    queue.Add(queueItem);

                    // Captured before the switch to Processing so the status change reports the
                    // real transition: Idle to Processing for the first craft, or Processing to
                    // Processing when adding behind one.
                    VillageBuildingStatusDef.Type oldStatus = status.type;
                    status.type = VillageBuildingStatusDef.Type.Processing;

                    // If this is the first thing in the queue set the end times
                    if (queue.Count == 1)
                    {
                        // Only the head entry gets an end time here. Later entries are timed in
                        // CompleteProcess, chained from this end, so setting it for them would
                        // move the running craft's timer.
                        status.end = ClientManager.client.serverAdjustedUTC.AddSeconds(GetProcessTime(itemInfo.time));
                        status.initCosts = new List<Cost>(itemInfo.costs);
                    }

                    DoStatusChange(
                        new VillageBuildingStatusChange() { buildingDef = this, newStatus = status.type, oldStatus = oldStatus, message = "Creating of a " + GetInfo().name + " started!" }
                    );
                }
                else
                {
                    WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
                    {
                        title = "OOPS",
                        message = "You have run out of queue slots!",
                        but1Text = "OK"
                    });
                }
            }
            else
            {
                // Once the current action is finished, the callback runs CreateItem again with the
                // same item and passes through the same checks.
                AskFinishCurrentAction(delegate
               {
                   CreateItem(itemInfo);
               }
            );
            }
        }

        /// <summary>
        /// Shortens a base time in seconds by the level's createSpeedBonus fraction, then rounds to
        /// a whole second. For example, time 120 with bonus 0.1 gives 120 - 12 = 108.
        /// </summary>
        public int GetProcessTime(int time)
        {
            return Mathf.RoundToInt(time - time * (this.GetLevelInfo() as ApothecaryLevel).createSpeedBonus);
        }

        /// <summary>
        /// Delivers the head entry's item and moves the timer on to the next entry. Only Create
        /// entries are handled, and an empty queue returns at once.
        /// </summary>
        protected override void CompleteProcess()
        {
            Debug.Log("AopthDef.CompleteProcess - queue.Count:" + queue.Count);
            if (queue.Count == 0)
                return;

            ApothecaryQueueItemDef queueItem = queue[0];

            Debug.Log("--queueItem.type:" + queueItem.type);

            switch (queueItem.type)
            {
                case ApothecaryQueueItemDef.Type.Create:
                    ItemDef itemDef = new ItemDef();
                    itemDef.amount = 1;
                    // CreateItem entries keep their id in itemId, plain entries in craftItemId.
                    if (queueItem is ApothecaryQueueItemCreateItemDef)
                    {
                        itemDef.itemId = (queueItem as ApothecaryQueueItemCreateItemDef).itemId;
                    }
                    else
                    {
                        itemDef.itemId = queueItem.craftItemId;
                    }
                    Debug.Log("---itemDef.itemId:" + itemDef.itemId);

                    // If the id is 0 or the inventory can't take one more unit, nothing changes:
                    // the entry stays at the head, the status stays as it was, and GetFinishedText
                    // reports the full inventory.
                    if (itemDef.itemId > 0 && ClientManager.client.userData.inventory.CanAddItem(itemDef))
                    {
                        ClientManager.client.userData.missions.ProgressOnRequirementEvent(Data.Codex.Requirement.Type.ApothecaryItemCreated, string.Empty, itemDef.itemId, 1);
                        ClientManager.client.userData.inventory.AddItem(itemDef);
                        // The entry is dequeued only after mission progress is counted and the
                        // item is in the inventory.
                        queue.RemoveAt(0);
                        VillageBuildingStatusDef.Type oldStatus = status.type;
                        if (queue.Count == 0)
                        {
                            status.type = VillageBuildingStatusDef.Type.Idle;
                        }
                        else
                        {
                            // The next entry's timer is chained from the old end, not from now. An
                            // old end T plus an item of time 60 with no bonus gives T + 60 s, so a
                            // late completion leaves less time, or none, for the next craft.
                            ItemInfo itemInfo = CodexItems.instance.GetItem(queue[0] is ApothecaryQueueItemCreateItemDef ? (queue[0] as ApothecaryQueueItemCreateItemDef).itemId : queue[0].craftItemId);
                            status.end = status.end.AddSeconds(GetProcessTime(itemInfo.time));
                            // initCosts mirror the costs of whichever entry is now at the head.
                            status.initCosts = new List<Cost>(itemInfo.costs);
                        }

                        DoStatusChange(
                            new VillageBuildingStatusChange() { buildingDef = this, newStatus = status.type, oldStatus = oldStatus },
                            new GameNotification
                            {
                                item = itemDef,
                                message = itemDef.GetInfo().name + " created!",
                                type = GameNotification.Type.Item
                            }
                            );
                    }

                    break;
            }
        }

        /// <summary>
        /// Removes the head entry. If more entries remain, the next one starts a fresh timer from
        /// the current server-adjusted time instead of chaining from the old end as CompleteProcess
        /// does.
        /// </summary>
        protected override void CancelProcess()
        {
            if (queue.Count == 0)
                return;

            ApothecaryQueueItemDef craftQueueItem = queue[0];
            switch (craftQueueItem.type)
            {
                case ApothecaryQueueItemDef.Type.Create:
                    VillageBuildingStatusDef.Type oldStatus = status.type;
                    // Status is set to Idle and switched back to Processing only when another
                    // entry remains, so oldStatus and newStatus in the change show whether the
                    // building stopped.
                    status.type = VillageBuildingStatusDef.Type.Idle;
                    queue.RemoveAt(0);
                    if (queue.Count > 0)
                    {
                        status.type = VillageBuildingStatusDef.Type.Processing;
                        ItemInfo nextInfo = CodexItems.instance.GetItem(queue[0] is ApothecaryQueueItemCreateItemDef ? (queue[0] as ApothecaryQueueItemCreateItemDef).itemId : queue[0].craftItemId);
                        status.end = ClientManager.client.serverAdjustedUTC.AddSeconds(GetProcessTime(nextInfo.time));
                        status.initCosts = new List<Cost>(nextInfo.costs);
                    }

                    // The message names the cancelled item, read from whichever id field its class
                    // uses.
                    if (craftQueueItem is ApothecaryQueueItemCreateItemDef)
                    {
                        DoStatusChange(
                            new VillageBuildingStatusChange() { buildingDef = this, newStatus = status.type, oldStatus = oldStatus, message = "Creation of " + CodexItems.instance.GetItem((craftQueueItem as ApothecaryQueueItemCreateItemDef).itemId).name + " cancelled" }
                        );
                    }
                    else
                    {
                        DoStatusChange(
                            new VillageBuildingStatusChange() { buildingDef = this, newStatus = status.type, oldStatus = oldStatus, message = "Creation of " + CodexItems.instance.GetItem(craftQueueItem.craftItemId).name + " cancelled" }
                        );
                    }
                    break;
            }
        }

        #endregion

        #region Text

        /// <summary>
        /// While Processing with a non-empty queue, describes the head craft by its codex name. Any
        /// other status, or an empty queue, falls through to the base text.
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
                            case ApothecaryQueueItemDef.Type.Create:
                                ItemInfo info;
                                if (queue[0] is ApothecaryQueueItemCreateItemDef)
                                {
                                    info = CodexItems.instance.GetItem((queue[0] as ApothecaryQueueItemCreateItemDef).itemId);
                                    return "Your scientist is busy creating a " + info.name;
                                }
                                else
                                {
                                    info = CodexItems.instance.GetItem(queue[0].craftItemId);
                                    return "Your scientist is busy creating a " + info.name;
                                }
                        }
                    }
                    break;
            }

            return base.GetFinishNowText();
        }

        /// <summary>
        /// Uses the same head-entry lookup as GetFinishNowText with a shorter phrase, and falls
        /// back to the base text in the same cases.
        /// </summary>
        public override string GetVerboseStatusText()
        {
            switch (status.type)
            {
                case VillageBuildingStatusDef.Type.Processing:
                    if (queue.Count > 0)
                    {
                        switch (queue[0].type)
                        {
                            case ApothecaryQueueItemDef.Type.Create:
                                ItemInfo info;
                                if (queue[0] is ApothecaryQueueItemCreateItemDef)
                                {
                                    info = CodexItems.instance.GetItem((queue[0] as ApothecaryQueueItemCreateItemDef).itemId);
                                    return "creating " + info.name;
                                }
                                else
                                {
                                    info = CodexItems.instance.GetItem(queue[0].craftItemId);
                                    return "creating " + info.name;
                                }
                        }
                    }
                    break;
            }

            return base.GetVerboseStatusText();
        }

        /// <summary>
        /// Gives the same short text as GetVerboseStatusText, with the same fallback to the base
        /// text.
        /// </summary>
        public override string GetStatusText()
        {
            switch (status.type)
            {
                case VillageBuildingStatusDef.Type.Processing:
                    ItemInfo info;
                    if (queue.Count > 0)
                    {
                        switch (queue[0].type)
                        {
                            case ApothecaryQueueItemDef.Type.Create:
                                if (queue[0] is ApothecaryQueueItemCreateItemDef)
                                {
                                    info = CodexItems.instance.GetItem((queue[0] as ApothecaryQueueItemCreateItemDef).itemId);
                                    return "creating " + info.name;
                                }
                                else
                                {
                                    info = CodexItems.instance.GetItem(queue[0].craftItemId);
                                    return "creating " + info.name;
                                }
                        }
                    }
                    break;
            }

            return base.GetStatusText();
        }

        /// <summary>
        /// While Processing, returns a full-inventory message when one unit of the head item can't
        /// be added, which is the condition that makes CompleteProcess hold the entry. Otherwise it
        /// returns the base text.
        /// </summary>
        public override string GetFinishedText()
        {
            switch (status.type)
            {
                case VillageBuildingStatusDef.Type.Processing:
                    if (queue.Count > 0)
                    {
                        switch (queue[0].type)
                        {
                            case ApothecaryQueueItemDef.Type.Create:
                                ItemInfo info;
                                if (queue[0] is ApothecaryQueueItemCreateItemDef)
                                {
                                    info = CodexItems.instance.GetItem((queue[0] as ApothecaryQueueItemCreateItemDef).itemId);
                                }
                                else
                                {
                                    info = CodexItems.instance.GetItem(queue[0].craftItemId);
                                }

                                // A missing codex entry skips the inventory check and the method
                                // falls through to the base text.
                                if (info != null)
                                {
                                    if (!ClientManager.client.userData.inventory.CanAddItem(new ItemDef { itemId = info.id, amount = 1 }))
                                        return "Can't complete,\ninventory is full!";
                                }
                                break;
                        }
                    }
                    break;
            }

            return base.GetFinishedText();
        }
        #endregion

        #endregion
    }
}
