/*
 * Keeps the player's item inventory: owned entries placed in numbered slots below a capacity read
 * from the village, with stackable items merged up to each item's stack limit. AddItem clones an
 * incoming item, tops up an existing stack or takes the lowest free slot, then rebalances partial
 * stacks, while RemoveItem decrements a stack or drops the entry and unequips it from the hero.
 * temporaryItems is a cloned scratch list used to test whether a batch of items would fit without
 * adding them to the real list or raising events. Changes made through AddItem, RemoveItem and
 * SellItem raise onUpdated and then OnChanged. Saving is two-step: UpdateDataStore queues the
 * serialised JSON and ProcessSaveStorage writes it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Client.Data.Codex;

namespace Client.Data
{
    public class FreezerUserData3InventoryDef : ClientSyncEntityDef
    {
        /// <summary>
        /// Raised by OnInventoryUpdated before the base OnChanged call; changes to the temporary
        /// list never raise it.
        /// </summary>
        public event Action onUpdated;
        public List<ItemDef> items = new List<ItemDef>();
        /// <summary>
        /// Filled by CreateTemporaryItems with clones, so simulated additions and removals never
        /// alter the owned entries themselves.
        /// </summary>
        public List<ItemDef> temporaryItems = new List<ItemDef>();
        string queueDataStore = string.Empty;
        FileKeyStore storage;

        /// <summary>
        /// Reads go straight to storage under a fixed key with "{}" as the default; assigning only
        /// queues the JSON until ProcessSaveStorage writes and clears it.
        /// </summary>
        string dataStore
        {
            get { return storage.GetValue("FreezerUserData3ServerInventory", "{}"); }
            set { queueDataStore = value; }
        }

        public void ProcessSaveStorage()
        {
            if (queueDataStore.Length > 0)
            {
                storage.SetValue("FreezerUserData3ServerInventory", queueDataStore);
                queueDataStore = string.Empty;
            }
        }

        public void UpdateDataStore()
        {
            dataStore = ConvertToJSON();
        }

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);
            this.items.Clear();
            // Loaded entries get the same owned flag that AddItem sets on new entries.
            json.Get<ItemDef>("i", ref this.items);
            this.items.ForEach(obj => obj.isOwned = true);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            // Serialised under "i", the key PopulateFromJSON reads back.
            baseJson.Put<ItemDef>("i", this.items);
        }

        /// <summary>
        /// Must be called before any read or save of the stored inventory.
        /// </summary>
        public void Init(FileKeyStore storage)
        {
            this.storage = storage;
        }

        public void InitItems()
        {
            // Starter gear is granted only to an empty inventory; AddItem returns the clone
            // actually placed in the list, and that instance is the one equipped on the hero.
            if (items.Count == 0)
            {
                ItemDef helmet = new ItemDef();
                helmet.itemId = CodexItems.instance.GetInitHelmetId();
                ItemDef helmetItem = AddItem(helmet);
                ClientManager.client.userData.profile.hero.EquipArmour(helmetItem);

                ItemDef sword = new ItemDef();
                sword.itemId = CodexItems.instance.GetInitSwordId();
                ItemDef swordItem = AddItem(sword);
                ClientManager.client.userData.profile.hero.EquipWeapon(swordItem);
            }
        }

        public bool HasEmptySlot()
        {
            return GetNextEmptySlot(this.items) > -1;
        }

        /// <summary>
        /// Returns the lowest slot number from 0 to capacity-1 not used by any entry, or -1 when
        /// all are taken or capacity is zero or less. For example, capacity 3 with entries in slots
        /// 0 and 2 gives 1.
        /// </summary>
        public int GetNextEmptySlot(List<ItemDef> itemList)
        {
            int i = 0;
            int capacity = this.GetCapacity();
            while(i < capacity)
            {
                if (!itemList.Exists(obj=> obj.inventoryId == i))
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        public bool CanAddItem(ItemDef itemDef)
        {
            return CanAddItem(this.items, itemDef);
        }

        public bool CanAddItem(List<ItemDef> itemList, ItemDef itemDef)
        {
            // Follows the placement rules of AddItem without changing anything; items that are not
            // inventory items always pass.
            ItemInfo itemInfo = itemDef.GetInfo();
            if (!itemDef.IsInventoryItem())
            {
                return true;
            }
            int maxCount = itemInfo.stack;

            if (maxCount > 1)
            {
                List<ItemDef> itemsFound = itemList.FindAll(delegate(ItemDef obj) { return obj.itemId == itemDef.itemId; });
                bool isAddComplete = false;
                foreach (ItemDef item in itemsFound)
                {
                    // A single existing stack must hold the whole amount, with an amount of 0
                    // counted as 1 as AddItem does. With a stack limit of 10, an existing stack of
                    // 7 accepts 3 but not 4; adding 4 then needs a free slot instead.
                    if ((maxCount - item.amount) >= Math.Max(1, itemDef.amount))
                    {
                        isAddComplete = true;
                        break;
                    }
                }
                if (isAddComplete)
                {
                    return true;
                }
            }

            int index = GetNextEmptySlot(itemList);
            if (index > -1)
            {
                return true;
            }
            return false;
        }

        public void CreateTemporaryItems()
        {
            // A fresh list replaces the old one, so any earlier simulated additions are discarded.
            this.temporaryItems = new List<ItemDef>();

            foreach (ItemDef item in this.items)
            {
                this.temporaryItems.Add(item.Clone());
            }
        }

        public bool CanAddTemporaryItem(ItemDef itemDef)
        {
            return CanAddItem(this.temporaryItems, itemDef);
        }

        public ItemDef AddTemporaryItem(ItemDef itemDef)
        {
            return AddItem(this.temporaryItems, itemDef, false, false);
        }

        public ItemDef AddItem(ItemDef itemDef)
        {
            return AddItem(this.items, itemDef, true, false);
        }

        public ItemDef AddItem(ItemDef itemDef, bool isNotify)
        {
            return AddItem(this.items, itemDef, true, isNotify);
        }

        /// <summary>
        /// isReal controls whether events and notifications fire at all; isNotify adds a visible
        /// notification on top. The caller's object is never placed in the list: a clone is, and
        /// that clone, or the existing stack it merged into, is returned.
        /// </summary>
        public ItemDef AddItem(List<ItemDef> itemList, ItemDef itemDef, bool isReal, bool isNotify)
        {
            if (!itemDef.IsInventoryItem())
            {
                // Items that are not inventory items are not stored here, and the caller gets
                // null.
                return null;
            }
            ItemDef newItem = itemDef.Clone();
            // An amount of 0 is treated as one unit.
            if (newItem.amount == 0)
                newItem.amount = 1;
            // Gift packs get a random damage value from 0 up to int.MaxValue - 1, as Unity's
            // integer Range excludes its maximum.
            if (newItem.IsGiftPack())
                newItem.damage = UnityEngine.Random.Range(0, int.MaxValue);
            newItem.isOwned = true;
            int maxCount = newItem.GetInfo().stack;

            if (maxCount > 1)
            {
                List<ItemDef> itemsFound = itemList.FindAll(delegate(ItemDef obj) { return obj.itemId == newItem.itemId; });
                bool isAddComplete = false;
                foreach (ItemDef item in itemsFound)
                {
                    // The first matching stack with room for the whole amount absorbs it, and
                    // newItem is switched to that stack so the caller gets the merged entry.
                    if ((maxCount - item.amount) >= newItem.amount)
                    {
                        item.amount += newItem.amount;
                        isAddComplete = true;
                        newItem = item;
                        break;
                    }
                }
                if (isAddComplete)
                {
                    if (isReal)
                    {
                        // The notification shows the amount the caller passed, not the stack's new
                        // total.
                        if (isNotify)
                            this.ShowAddNotification(newItem, itemDef.amount);
                        this.OnInventoryUpdated();
                    }
                    // A merge returns here, before ReprocessItemStacks runs.
                    return newItem;
                }
            }

            int index = GetNextEmptySlot(itemList);
            // With no free slot the clone is returned without being added to any list.
            if (index > -1)
            {
                newItem.inventoryId = index;
                itemList.Add(newItem);
                if (isReal)
                {
                    if (isNotify)
                        this.ShowAddNotification(newItem);
                    this.OnInventoryUpdated();
                }
            }

            // ReprocessItemStacks always works on items, even when itemList is the temporary list.
            ReprocessItemStacks();

            return newItem;
        }

        public bool SellItem(ItemDef itemDef, int amount)
        {
            ItemInfo itemInfo = CodexItems.instance.GetItem(itemDef.itemId);
            // Gold is the codex sell price times the amount asked for; price 5 and amount 3 give
            // 15.
            int totalGold = itemInfo.sellPrice * amount;
            ClientManager.client.userData.SubmitCommand(new CollectGoldCommand() { amount = totalGold, log = "Gained " + totalGold + " Gold from selling " + amount + " " + itemInfo.name });
            ClientManager.client.userData.missions.ProgressOnRequirementEvent(Requirement.Type.SellInventoryItem, string.Empty, itemDef.itemId, amount);
            // Selling the whole stack sets amount to 1 first so that RemoveItem takes its removal
            // path instead of just decrementing; true then means the entry is gone.
            if (amount >= itemDef.amount)
            {
                itemDef.amount = 1;
                RemoveItem(itemDef);
                return true;
            }
            else
            {
                // A partial sale keeps the entry: selling 2 from 5 leaves 3 and returns false.
                itemDef.amount -= amount;
                OnInventoryUpdated();
            }
            return false;
        }

        public bool RemoveItemCheck(ItemDef itemDef, string removeVerb)
        {
            // Blocks removing a helmet or sword when no more than one helmet, or sword, in the
            // inventory meets its use requirements, opening an alert worded with removeVerb and
            // returning false. The count includes the item itself when usable, so a second usable
            // one must exist; other armour and weapon types always pass.
            ItemInfo itemInfo = itemDef.GetInfo();
            if (itemInfo.type == ItemInfo.Type.Armour)
            {
                if ((itemInfo as ArmourItemInfo).armourType == ArmourItemInfo.Type.Helmet)
                {
                    List<ItemDef> itemDefs = ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Armour).FindAll
                        (delegate(ItemDef obj) 
                        {
                            return (obj.GetInfo() as ArmourItemInfo).armourType == ArmourItemInfo.Type.Helmet;
                        });
                    if (itemDefs.FindAll(obj => Requirement.HasRequirements(ClientManager.client.userData, obj.GetInfo().useRequirements)).Count <= 1)
                    {
                        WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
                        {
                            title = "OOPS",
                            message = "You can't " + removeVerb + " this, it's your only equippable " + (itemInfo as ArmourItemInfo).armourType.ToString() + "!",
                            but1Text = "OK",
                            but1Colour = Color.white
                        });
                        return false;
                    }
                }
            }
            else if (itemInfo.type == ItemInfo.Type.Weapon)
            {
                if ((itemInfo as WeaponInfo).weaponType == WeaponInfo.Type.Sword)
                {
                    List<ItemDef> itemDefs = ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Weapon).FindAll
                        (delegate(ItemDef obj)
                        {
                            return (obj.GetInfo() as WeaponInfo).weaponType == WeaponInfo.Type.Sword;
                        });
                    if (itemDefs.FindAll(obj => Requirement.HasRequirements(ClientManager.client.userData, obj.GetInfo().useRequirements)).Count <= 1)
                    {
                        WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
                        {
                            title = "OOPS",
                            message = "You can't " + removeVerb + " this, it's your only equippable " + (itemInfo as WeaponInfo).weaponType + "!",
                            but1Text = "OK",
                            but1Colour = Color.white
                        });
                        return false;
                    }
                }
            }
            return true;
        }

        public void ShowAddNotification(ItemDef itemDef)
        {
            // Reports the entry's own amount; AddItem uses this form only for a newly placed
            // entry, whose amount is exactly what was added.
            ShowAddNotification(itemDef, itemDef.amount);
        }

        public void ShowAddNotification(ItemDef itemDef, int amount)
        {
            // An amount of 1 reads "Acquired <name>!"; any other amount uses the name with plural
            // appended, and a number appears only above 1, so 3 gives "Acquired 3
            // <name><plural>!".
            GameNotificationManager.instance.AddNotification(new GameNotification()
            {
                type = GameNotification.Type.Item,
                item = itemDef,
                message = "Acquired " + (amount > 1 ? amount + " " : string.Empty) + (amount != 1 ? (itemDef.GetInfo().name + itemDef.GetInfo().plural) : itemDef.GetInfo().name) + "!",
                date = MongoDate.NowUTC
            });
        }

        public void ShowSoldNotification(ItemInfo itemInfo, int amount, int gold)
        {
            string message = string.Empty;

            if (gold > 0)
            {
                message = "Sold " + amount + " " + (amount > 1 ? itemInfo.plural : itemInfo.name) + " for " + gold + " Gold";
            }
            else
            {
                message = "Discarded " + amount + " " + (amount > 1 ? itemInfo.plural : itemInfo.name);
            }
            
            GameNotificationManager.instance.AddNotification(new GameNotification()
            {
                type = GameNotification.Type.Gold,
                message = message,
                date = MongoDate.NowUTC
            });
        }

        public bool CanCollectItems(List<ItemDef> itemList)
        {
            return true;
        }

        /// <summary>
        /// Simulates adding the whole batch in order on a fresh clone of items, so each item sees
        /// the slots and stacks taken by those before it; the first item that would not fit ends
        /// the check with false. Items that are not inventory items are skipped.
        /// </summary>
        public bool CheckRoomForItems(List<ItemDef> itemList)
        {
            bool hasSpace = true;
            CreateTemporaryItems();
            foreach (ItemDef itemDef in itemList)
            {
                if (itemDef.IsInventoryItem())
                {
                    if (!this.CanAddTemporaryItem(itemDef))
                    {
                        hasSpace = false;
                        break;
                    }
                    AddTemporaryItem(itemDef);
                }
            }
            return hasSpace;
        }

        public bool CheckRoomForTemporaryItems(List<ItemDef> itemList)
        {
            // Same as CheckRoomForItems but keeps the current temporaryItems, continuing from
            // whatever an earlier simulation or CreateTemporaryItems left there.
            bool hasSpace = true;
            foreach (ItemDef itemDef in itemList)
            {
                if (itemDef.IsInventoryItem())
                {
                    if (!this.CanAddTemporaryItem(itemDef))
                    {
                        hasSpace = false;
                        break;
                    }
                    AddTemporaryItem(itemDef);
                }
            }
            return hasSpace;
        }

        public void RemoveTemporaryItem(ItemDef itemDef)
        {
            RemoveItem(itemDef, true);
        }
       
        public void RemoveItem(ItemDef itemDef)
        {
            RemoveItem(itemDef, false);
        }

        /// <summary>
        /// A stack over 1 loses one unit and stays; a last unit removes the entry. Real removals
        /// also let the mage tower react and clear any hero slot holding that inventory id, and the
        /// event fires for every real call, decrement included.
        /// </summary>
        public void RemoveItem(ItemDef itemDef, bool isTemp)
        {
            if (itemDef.amount > 1)
            {
                itemDef.amount--;
            }
            else
            {
                if (isTemp)
                    this.temporaryItems.Remove(itemDef);
                else
                {
                    this.items.Remove(itemDef);
                    MageTowerDef mageTower = ClientManager.client.userData.village.GetMageTower();
                    if (mageTower != null)
                    {
                        mageTower.CheckRemoveItem(itemDef);
                    }
                    ClientManager.client.userData.profile.hero.UnequipItem(itemDef.inventoryId);
                }
            }
            if (!isTemp)
                this.OnInventoryUpdated();
        }

        /// <summary>
        /// Drops every entry in that slot directly, without raising events or unequipping.
        /// </summary>
        public void RemoveItemByInventoryId(int invId)
        {
            this.items.RemoveAll(delegate(ItemDef obj) { return obj.inventoryId == invId; });
        }

        public void RemoveAmountOfItem(int itemId, int amount)
        {
            Debug.Log("RemoveAmountOfItem(" + itemId + ", " + amount + ")");
            bool reprocess = false;
            // Each pass removes one unit from the first matching entry in list order; the break
            // after items.Remove ends the foreach before the changed list is enumerated again.
            // With entries of 2 and 3 of the same item, removing 3 empties the first over two
            // passes and takes the second from 3 to 2.
            for (; amount > 0; amount--)
            {
                foreach (ItemDef itemDef in items)
                {
                    if (itemDef.itemId == itemId)
                    {
                        Debug.Log("----item.itemId:" + itemDef.itemId + ", item.amount:" + itemDef.amount);
                        if (itemDef.amount > 1)
                        {
                            Debug.Log("---------reduce");
                            itemDef.amount--;
                        }
                        else
                        {
                            Debug.Log("---------remove");
                            items.Remove(itemDef);
                        }
                        reprocess = true;
                        break;
                    }
                }
            }
            // This path neither unequips nor notifies the mage tower; the event fires once at the
            // end if any unit was taken.
            if (reprocess)
            {
                this.OnInventoryUpdated();
            }
        }

        public bool IsItemEquipped(int inventoryId)
        {
            // Compares the inventory id held in each of the hero's six equipment slots.
            if (ClientManager.client.userData.profile.hero.GetWeapon() != null && ClientManager.client.userData.profile.hero.GetWeapon().inventoryId == inventoryId)
                return true;
            if (ClientManager.client.userData.profile.hero.GetHelmet() != null && ClientManager.client.userData.profile.hero.GetHelmet().inventoryId == inventoryId)
                return true;
            if (ClientManager.client.userData.profile.hero.GetTorso() != null && ClientManager.client.userData.profile.hero.GetTorso().inventoryId == inventoryId)
                return true;
            if (ClientManager.client.userData.profile.hero.GetArms() != null && ClientManager.client.userData.profile.hero.GetArms().inventoryId == inventoryId)
                return true;
            if (ClientManager.client.userData.profile.hero.GetHands() != null && ClientManager.client.userData.profile.hero.GetHands().inventoryId == inventoryId)
                return true;
            if (ClientManager.client.userData.profile.hero.GetLegs() != null && ClientManager.client.userData.profile.hero.GetLegs().inventoryId == inventoryId)
                return true;
            return false;
        }

        public ItemDef GetUnequippedItemById(int id)
        {
            foreach (ItemDef item in items)
            {
                if (item.itemId == id)
                {
                    // The first entry of that item id whose slot is not equipped is returned, so a
                    // spare copy is found even when another copy is worn.
                    if (!IsItemEquipped(item.inventoryId))
                        return item;
                }
            }
            return null;
        }

        public ItemDef GetItemById(int id)
        {
            foreach (ItemDef item in items)
            {
                if (item.itemId == id)
                {
                    return item;
                }
            }
            return null;
        }

        void CheckInvalidItems()
        {
            // Walks backwards so RemoveAt never shifts an entry still to be visited.
            int i = items.Count - 1;
            int deleteCount = 0;
            for(; i >= 0; i--)
            {
                if (!items[i].IsInventoryItem())
                {
                    items.RemoveAt(i);
                    deleteCount++;
                }
            }
            if (deleteCount > 0)
            {
                OnInventoryUpdated();
            }
        }

        /// <summary>
        /// Merges partial stacks of the same item. Entries are walked from the end down to index 1;
        /// each partial stack seen is kept in newItems as a target, and a later-visited entry of
        /// the same item pours units into it until the target is full or the entry is empty. Full
        /// targets leave newItems, and emptied entries are removed, which leaves the lower indices
        /// still to visit in place. Example with limit 10: an 8 at index 2 becomes a target; a 4 at
        /// index 1 gives it 2, reaching 10, and stays as a new target holding 2.
        /// </summary>
        public void ReprocessItemStacks()
        {
            CheckInvalidItems();
            List<ItemDef> newItems = new List<ItemDef>();
            for (int i = items.Count - 1; i > 0; i--)
            {
                ItemDef item = items[i];
                int stackAmount = item.GetInfo().stack;
                if (stackAmount > 1)
                {
                    ItemDef overflowStack = newItems.Find(delegate(ItemDef obj) { return obj.itemId == item.itemId; });
                    if (overflowStack != null)
                    {
                        while (item.amount > 0 && overflowStack.amount < stackAmount)
                        {
                            item.amount--;
                            overflowStack.amount++;
                        }
                        if (overflowStack.amount == stackAmount)
                        {
                            newItems.Remove(overflowStack);
                        }
                        if (item.amount == 0)
                        {
                            // An amount of 0 is not over 1, so RemoveItem drops the entry rather
                            // than decrementing it, also unequipping it and raising the update
                            // event.
                            this.RemoveItem(item);
                        }
                    }
                    if (item.amount > 0 && item.amount < stackAmount)
                    {

                        newItems.Add(item);
                    }
                }
            }
        }

        public int GetTotalItems()
        {
            return items.Count;
        }

        public int GetCapacity()
        {
            // Read from the village on every call, so GetNextEmptySlot always uses the current
            // capacity.
            return ClientManager.client.userData.village.GetInventoryCapacity();
        }

        private void OnInventoryUpdated()
        {
            // The null check skips the event when nobody subscribes; OnChanged runs either way.
            if (onUpdated != null)
                onUpdated();
            this.OnChanged();
        }

        public ItemDef FindItemByInventoryId(int id)
        {
            return FindItemByInventoryId(id, false);
        }

        public ItemDef FindItemByInventoryId(int id, bool isTemp)
        {
            if (isTemp)
            {
                return this.temporaryItems.Find(delegate(ItemDef obj) { return obj.inventoryId == id; });
            }
            else
            {
                return this.items.Find(delegate(ItemDef obj)
                {
                    return obj.inventoryId == id;
                });
            }
        }

        public ItemDef FindItemByItemId(int itemId)
        {
            return this.items.Find(delegate(ItemDef obj) { return obj.itemId == itemId; });
        }
        public List<ItemDef> FindItemsByItemId(int itemId)
        {
            return this.items.FindAll(delegate(ItemDef obj) { return obj.itemId == itemId; });
        }
        public int GetAmountOfItem(int itemId)
        {
            int total = 0;
            // Sums amounts across all entries of the item, so stacks of 4 and 6 give 10.
            items.FindAll(obj => obj.itemId == itemId).ForEach(obj => total += obj.amount);
            return total;
        }

        public int GetAmountOfItemUnequipped(int itemId)
        {
            int total = 0;
            items.FindAll(obj => obj.itemId == itemId).ForEach(obj => total += obj.amount);
            // One unit is subtracted per equipped slot holding this item id, so two single swords
            // with one worn give 1.
            if (ClientManager.client.userData.profile.hero.GetWeapon() != null && ClientManager.client.userData.profile.hero.GetWeapon().itemId == itemId)
                total--;
            if (ClientManager.client.userData.profile.hero.GetHelmet() != null && ClientManager.client.userData.profile.hero.GetHelmet().itemId == itemId)
                total--;
            if (ClientManager.client.userData.profile.hero.GetTorso() != null && ClientManager.client.userData.profile.hero.GetTorso().itemId == itemId)
                total--;
            if (ClientManager.client.userData.profile.hero.GetArms() != null && ClientManager.client.userData.profile.hero.GetArms().itemId == itemId)
                total--;
            if (ClientManager.client.userData.profile.hero.GetHands() != null && ClientManager.client.userData.profile.hero.GetHands().itemId == itemId)
                total--;
            if (ClientManager.client.userData.profile.hero.GetLegs() != null && ClientManager.client.userData.profile.hero.GetLegs().itemId == itemId)
                total--;
            return total;
        }

        public List<ItemDef> FindItemsByCategory(ItemInfo.Type type)
        {
            return this.items.FindAll(delegate(ItemDef obj)
            {
                return CodexItems.instance.GetItem(obj.itemId).type == type;
            });
        }

        public bool HasArmour(ArmourItemInfo.Type armourType)
        {
            return this.FindItemsByCategory(ItemInfo.Type.Armour).Exists(delegate(ItemDef obj)
            {
                // The as-cast relies on every armour entry's info being an ArmourItemInfo.
                return (obj.GetInfo() as ArmourItemInfo).armourType == armourType;
            });
        }

        public string GenerateHash()
        {
            string value = string.Empty;
            // Each entry's hash is concatenated in list order before MD5, so the same items in a
            // different order give a different hash.
            foreach (ItemDef item in items)
            {
                value += item.GetHash();
            }
            return value.MD5();
        }
    }
}
