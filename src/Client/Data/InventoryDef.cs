/*
 * Keeps the player's item list, loaded from and saved to JSON under the key "i", and applies the
 * rules for stacking items, choosing slots, selling, removing and counting them. Each add clones
 * the item, tops up an existing stack of the same itemId that still has room, or otherwise puts it
 * in the lowest free slot below the village's capacity. Real changes to items bump localSyncId and
 * raise OnUpdated. Room checks run the same add logic against temporaryItems, a cloned scratch
 * copy of items, so earlier items in a batch use up room before later ones are checked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client.Data.Codex;

namespace Client.Data {
public class InventoryDef : IJSONEncodable, IJSONEntity {
    /// <summary>
    /// Incremented on every real inventory change and by IncSyncId; reset to zero by ResetSync.
    /// </summary>
    public int                 localSyncId;
    public int                 localSaveSyncId;

    public List<ItemDef>       items = new List<ItemDef>();

    /// <summary>
    /// Scratch copy used only for room checks; CreateTemporaryItems rebuilds it from clones of
    /// items, so simulated adds never touch real entries.
    /// </summary>
    public List<ItemDef>       temporaryItems = new List<ItemDef>();

    public event Action        OnUpdated;

    public InventoryDef() {}

    /// <summary>
    /// Replaces the current list instead of merging with it, and marks every loaded entry as owned.
    /// </summary>
    public void PopulateFromJSON(JSONWrapper json) {
        items.Clear();
        json.Get("i", ref items);
        items.ForEach (obj => { obj.isOwned = true; });
    }

    /// <summary>
    /// Only items is written; sync counters and temporaryItems are not serialized.
    /// </summary>
    public virtual string ConvertToJSON() {
        JSONWrapper json = new JSONWrapper();
        json.Put("i", items);
        return json.ConvertToJSON();
    }
    /// <summary>
    /// Only an empty inventory gets the starter helmet and sword. Each item is equipped from the
    /// ItemDef that AddItem returns, which is the stored clone rather than the local object, and is
    /// added without a notification.
    /// </summary>
    public void Init() {
        if( items.Count == 0 ) {
            ItemDef helmetItem = new ItemDef();
            helmetItem.itemId = CodexItems.instance.GetInitHelmetId();
            ClientManager.client.userData.profile.hero.EquipArmour( AddItem( helmetItem, false ) );
            ItemDef swordItem = new ItemDef();
            swordItem.itemId = CodexItems.instance.GetInitSwordId();
            ClientManager.client.userData.profile.hero.EquipWeapon( AddItem( swordItem, false ) );
        }
    }

    public bool HasEmptySlot() {
        return GetNextEmptySlot(items) > -1;
    }

    /// <summary>
    /// Returns the lowest slot index from 0 up to capacity - 1 that no item uses. For example, with
    /// items in slots 0, 1 and 3 it returns 2. It returns -1 when every slot is taken.
    /// </summary>
    public int GetNextEmptySlot( List<ItemDef> itemList ) {
        for (int i = 0; i < GetCapacity(); i++) {
            if ( !itemList.Exists( obj => obj.inventoryId == i ) ) {
                return i;
            }
        }
        return -1;
    }

    public bool CanAddItem( ItemDef itemDef ) {
        return CanAddItem(items, itemDef);
    }
    /// <summary>
    /// Non-inventory items always pass. A stackable item passes if some existing stack of the same
    /// itemId has room for its amount. For example, with stack 10, an existing amount of 7 and an
    /// incoming 3, 10 - 7 &gt;= 3 passes. Otherwise it needs a free slot.
    /// </summary>
    public bool CanAddItem( List<ItemDef> itemList, ItemDef itemDef ) {
        ItemInfo info = itemDef.GetInfo();
        if( !itemDef.IsInventoryItem() ) {
            return true;
        }
        int stack = info.stack;
        if(  stack > 1 ) {
            List<ItemDef> list = itemList.FindAll(obj=>obj.itemId == itemDef.itemId);
            bool canAdd=false;
            foreach(ItemDef def in list) {
                // Math.Max treats an amount of 0 as 1, matching AddItem, which stores zero-amount
                // items as 1.
                if ((stack - def.amount)>=Math.Max(1, itemDef.amount)) {
                    canAdd=true;
                    break;
                }
            }
            if (canAdd) {
                return true;
            }
        }
        int slot = GetNextEmptySlot (itemList);

        if( slot > -1 )
            return true;
        return false;
    }

    /// <summary>
    /// Must run before CanAddTemporaryItem or AddTemporaryItem in a fresh check, so the simulation
    /// starts from the real contents.
    /// </summary>
    public void CreateTemporaryItems() {
        temporaryItems = new List<ItemDef>();
        foreach( ItemDef itemDef in items )
            temporaryItems.Add(itemDef.Clone());
    }
    public bool CanAddTemporaryItem( ItemDef itemDef ) {
        return CanAddItem( temporaryItems, itemDef );
    }
    public ItemDef AddTemporaryItem( ItemDef itemDef ) {
        return AddItem( temporaryItems, itemDef, false, false );
    }

    public ItemDef AddItem( ItemDef itemDef ) {
        return AddItem(items, itemDef, true, false);
    }

    public ItemDef AddItem( ItemDef itemDef, bool isNotify ) {
        return AddItem(items, itemDef, true, isNotify);
    }

    /// <summary>
    /// isReal false is used for simulation: no notification and no sync bump. The caller gets back
    /// either the stack that absorbed the amount or the new clone. Non-inventory items return null
    /// and are never stored.
    /// </summary>
    public ItemDef AddItem( List<ItemDef> itemList, ItemDef itemDef, bool isReal, bool isNotify ) {
        if( !itemDef.IsInventoryItem() ) {
            return null;
        }
        // Works on a clone, so the caller's object is never placed in the list or changed.
        ItemDef newItem = itemDef.Clone();
        if (newItem.amount==0) {
            newItem.amount = 1;
        }
        if (newItem.IsGiftPack()) {
            newItem.damage = UnityEngine.Random.Range(0,Int32.MaxValue);
        }

        newItem.isOwned = true;
        int stack = newItem.GetInfo().stack;
        if (stack>1) {
            var stackable = itemList.FindAll (obj => obj.itemId == newItem.itemId);
            bool found = false;
            foreach(ItemDef def in stackable) {
                // The whole incoming amount must fit in one existing stack; amounts are never
                // split across stacks here.
                if( (stack-def.amount)>=newItem.amount) {
                    def.amount+=newItem.amount;
                    found = true;
                    // From here on, the merged stack is what gets notified and returned, not the
                    // clone.
                    newItem = def;
                    break;
                }
            }
            if(found) {
                if (isReal) {
                    if( isNotify ) {
                        // Passes the caller's requested amount, because newItem now holds the
                        // stack's total.
                        ShowAddNotification( newItem, itemDef.amount );
                    }
                    OnInventoryUpdated();
                }
                return newItem;
            }
        }
        int slot = GetNextEmptySlot (itemList);
        if( slot > -1 ) {
            newItem.inventoryId = slot;
            itemList.Add ( newItem );
            if( isReal ) {
                if( isNotify ) {
                    ShowAddNotification( newItem );
                }
                OnInventoryUpdated();
            }
        }

        // Merges partial stacks across the real items list after a new entry has been placed.
        ReprocessItemStacks();
        return newItem;
    }

    public bool SellItem( ItemDef itemDef, int amount ) {
        return SellItem(itemDef, amount, false);
    }
    /// <summary>
    /// Gold is credited through a CollectGoldCommand before the amount is reduced. It returns true
    /// only when the entry was removed entirely.
    /// </summary>
    public bool SellItem( ItemDef itemDef, int amount, bool isNotify ) {
        ItemInfo info = CodexItems.instance.GetItem(itemDef.itemId);
        int gold = info.sellPrice * amount;
        ClientManager.client.userData.SubmitCommand( new CollectGoldCommand(){ amount = gold, log="Gained "+gold+" Gold from selling "+amount+" "+info.name});
        if( isNotify ) {
            ShowSoldNotification( info, amount, gold );
        }
        if( amount >= itemDef.amount ) {
            // Setting the amount to 1 makes RemoveItem drop the whole entry instead of taking one
            // unit off.
            itemDef.amount = 1;
            RemoveItem(itemDef);
            return true;
        }
        itemDef.amount -= amount;
        OnInventoryUpdated();
        return false;
    }

    /// <summary>
    /// Blocks removal of torso armour or a melee weapon when the user's inventory holds at most one
    /// usable item of that subtype, counting this one. It shows an alert and returns false; every
    /// other item type passes.
    /// </summary>
    public bool RemoveItemCheck( ItemDef itemDef, string removeVerb ) {
        ItemInfo itemInfo = itemDef.GetInfo();
        if( itemInfo.type == ItemInfo.Type.Armour ) {
            if( (itemInfo as ArmourItemInfo).armourType == ArmourItemInfo.Type.Torso ) {
                List<ItemDef> list = ClientManager.client.userData.inventory.FindItemsByCategory( ItemInfo.Type.Armour ).FindAll( obj=>
                 { 
                    return  (obj.GetInfo() as ArmourItemInfo).armourType == (itemInfo as ArmourItemInfo).armourType &&
                            Requirement.HasRequirements(ClientManager.client.userData, obj.GetInfo().useRequirements);
                 });
                if( list.Count <= 1 ) {
                    WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>( 
                    new AlertMenuParams {
                        title = "OOPS",
                        message = "You can't "+removeVerb+" this, it's your only equippable " + (itemInfo as ArmourItemInfo).armourType.ToString() + "!",
                        but1Text = "OK",
                        but1Colour = Color.white,
                    } );
                    return false;
                }
            }
        } else if( itemInfo.type == ItemInfo.Type.Weapon ) {
            if( (itemInfo as WeaponInfo).weaponType == WeaponInfo.Type.Melee ) {
                List<ItemDef> list = ClientManager.client.userData.inventory.FindItemsByCategory( ItemInfo.Type.Weapon ).FindAll( obj=>
                {
                    return  (obj.GetInfo() as WeaponInfo).weaponType == (itemInfo as WeaponInfo).weaponType &&
                            Requirement.HasRequirements(ClientManager.client.userData, obj.GetInfo().useRequirements);
                });
                if( list.Count <= 1 ) {
                    WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>( 
                    new AlertMenuParams {
                        title = "OOPS",
                        message = "You can't "+removeVerb+" this, it's your only equippable " + (itemInfo as WeaponInfo).weaponType + "!",
                        but1Text = "OK",
                        but1Colour = Color.white,
                    } );
                    return false;
                }
            }
        }
        return true;
    }

    public void ShowAddNotification( ItemDef itemDef ) {
        ShowAddNotification(itemDef, itemDef.amount);
    }
    /// <summary>
    /// An amount above 1 adds a count prefix, and any amount other than 1 uses the name followed by
    /// the plural suffix. For example, 3 gives "Acquired 3 " plus name and plural.
    /// </summary>
    public void ShowAddNotification( ItemDef itemDef, int amount ) {
        Debug.Log("----itemDef:"+itemDef.itemId);
        GameNotificationManager.instance.AddNotification( new GameNotification() {
            type = GameNotification.Type.Item,
            item = itemDef,
            message = "Acquired "+(amount>1?amount+" ":string.Empty)+(amount!=1?itemDef.GetInfo().name+itemDef.GetInfo().plural:itemDef.GetInfo().name)+"!",
            date = MongoDate.NowUTC,
        } );
    }
    public void ShowSoldNotification( ItemInfo itemInfo, int amount, int gold ) {
        string message = string.Empty;
        // A gold value of zero or less is reported as a discard instead of a sale.
        if( gold > 0 ) {
            message = "Sold "+amount+" "+(amount>1?itemInfo.plural:itemInfo.name)+" for "+gold+" Gold";
        } else {
            message = "Discarded "+amount+" "+(amount>1?itemInfo.plural:itemInfo.name);
        }
        GameNotificationManager.instance.AddNotification( new GameNotification() {
            type = GameNotification.Type.Gold,
            message = message,
            date = MongoDate.NowUTC,
        } );
    }

    public bool CanCollectItems( List<ItemDef> itemList ) {
        return true;
    }
    /// <summary>
    /// Resets the scratch copy first, then simulates adding each inventory item in order. It stops
    /// at the first one that does not fit.
    /// </summary>
    public bool CheckRoomForItems( List<ItemDef> itemList ) {
        bool res = true;
        CreateTemporaryItems();
        foreach (ItemDef item in itemList) {
            if (item.IsInventoryItem()) {
                if( !CanAddTemporaryItem( item ) ) {
                    res = false;
                    break;
                }
                AddTemporaryItem( item );
            }
        }
        return res;
    }
    /// <summary>
    /// Unlike CheckRoomForItems, this does not reset the scratch copy, so it continues from earlier
    /// simulated adds.
    /// </summary>
    public bool CheckRoomForTemporaryItems( List<ItemDef> itemList ) {
        bool res = true;
        foreach (ItemDef item in itemList) {
            if (item.IsInventoryItem()) {
                if( !CanAddTemporaryItem( item ) ) {
                    res = false;
                    break;
                }
                AddTemporaryItem( item );
            }
        }
        return res;
    }
    public void RemoveTemporaryItem(ItemDef itemDef) {
        RemoveItem(itemDef, true);
    }
    public void RemoveItem( ItemDef itemDef ) {
        RemoveItem(itemDef, false);
    }
    /// <summary>
    /// An amount above 1 only loses one unit. Otherwise the entry leaves its list, and a real
    /// removal also notifies the mage tower and unequips whatever the hero has in that inventoryId.
    /// Temporary removals raise no update.
    /// </summary>
    public void RemoveItem( ItemDef itemDef, bool isTemp ) {
        if (itemDef.amount > 1) {
            itemDef.amount--;
        } else  if( isTemp ) {
            temporaryItems.Remove( itemDef );
        } else {
            items.Remove( itemDef );
            MageTowerDef mageTower = ClientManager.client.userData.village.GetMageTower();
            if( mageTower != null ) {
                mageTower.CheckRemoveItem(itemDef);
            }

            ClientManager.client.userData.profile.hero.UnequipItem (itemDef.inventoryId);
        }
        if( !isTemp )
            OnInventoryUpdated();
    }

    /// <summary>
    /// Acts only on the first entry with this itemId. If that entry holds no more than amount, it
    /// is removed whole and other stacks stay untouched. For example, stacks of 5 and 4 with amount
    /// 7 lose the 5 only.
    /// </summary>
    public void RemoveAmountOfItem( int itemId, int amount ) {
        foreach (ItemDef itemDef in items) {
            if( itemDef.itemId == itemId ) {
                if (itemDef.amount > amount) {
                    itemDef.amount -= amount;
                } else {
                    items.Remove (itemDef);
                }
                OnInventoryUpdated();
                // Leaving right after the change keeps the foreach from continuing over a list
                // that may have been modified.
                break;
            }
        }
    }

    /// <summary>
    /// Walks items backwards, tracking partial stacks per itemId and moving units from each
    /// later-visited entry into the partial stack seen before it. For example, with stack 10, an
    /// entry of 6 is seen first, then an entry of 7 gives it 4 units. The 10 leaves the tracking
    /// list and the remaining 3 becomes the new partial stack.
    /// </summary>
    public void ReprocessItemStacks() {
        List<ItemDef> stackable = new List<ItemDef>();
        for (int i=items.Count-1; i>0; --i) {
            ItemDef item = items[i];
            int stack = item.GetInfo().stack;
            if (stack > 1) {
                ItemDef def = stackable.Find(obj=>obj.itemId==item.itemId);
                if (def != null) {
                    while(item.amount > 0 && def.amount < stack) {
                        item.amount--;
                        def.amount++;
                    }
                    if (def.amount == stack) {
                        stackable.Remove(def);
                    }
                    if (item.amount == 0) {
                        // At amount 0 RemoveItem takes the removal branch. Going backwards means
                        // earlier indices do not shift.
                        RemoveItem (item);
                    }
                }
                if (item.amount > 0 && item.amount < stack) {
                    stackable.Add(item);
                }
            }
        }
    }

    public int GetTotalItems() {
        return items.Count;
    }
    /// <summary>
    /// Capacity belongs to the village, so free slots can change without any change to the
    /// inventory.
    /// </summary>
    public int GetCapacity() {
        return ClientManager.client.userData.village.GetInventoryCapacity();
    }

    /// <summary>
    /// Raises OnUpdated only after the counter has moved, so handlers see the new localSyncId.
    /// </summary>
    private void OnInventoryUpdated() {
        localSyncId ++;
        if(OnUpdated!=null) OnUpdated();
    }

    public ItemDef FindItemByInventoryId( int id ) {
        return FindItemByInventoryId(id, false);
    }
    /// <summary>
    /// Returns the first match or null; isTemp searches the scratch copy instead.
    /// </summary>
    public ItemDef FindItemByInventoryId( int id, bool isTemp ) {
        if (isTemp) {
            return temporaryItems.Find( obj => obj.inventoryId==id);
        }
        return items.Find( obj => obj.inventoryId==id);
    }

    public ItemDef FindItemByItemId( int itemId ) {
        return items.Find( obj => obj.itemId==itemId);
    }

    public List<ItemDef> FindItemsByItemId( int itemId ) {
        return items.FindAll( obj => obj.itemId==itemId);
    }

    public int GetAmountOfItem( int itemId ) {
        int total = 0;
        items.FindAll ( obj => { return obj.itemId == itemId; } ).ForEach(obj => { total+=obj.amount; });
        return total;
    }

    /// <summary>
    /// Sums all stacks of the itemId, then subtracts one for each of the six hero equipment slots
    /// holding that itemId.
    /// </summary>
    public int GetAmountOfItemUnequipped( int itemId ) {
        int total = 0;
        items.FindAll ( obj => { return obj.itemId == itemId;} ).ForEach(obj => { total+=obj.amount; });
        if( ClientManager.client.userData.profile.hero.GetWeapon().itemId == itemId ) total --;
        if( ClientManager.client.userData.profile.hero.GetHelmet().itemId == itemId ) total --;
        if( ClientManager.client.userData.profile.hero.GetTorso().itemId == itemId ) total --;
        if( ClientManager.client.userData.profile.hero.GetArms().itemId == itemId ) total --;
        if( ClientManager.client.userData.profile.hero.GetHands().itemId == itemId ) total --;
        if( ClientManager.client.userData.profile.hero.GetLegs().itemId == itemId ) total --;
        return total;
    }

    public List<ItemDef> FindItemsByCategory( ItemInfo.Type type ) {
        return items.FindAll(obj=>{return CodexItems.instance.GetItem(obj.itemId).type == type;});
    }

    public bool HasArmour( ArmourItemInfo.Type armourType ) {
        return FindItemsByCategory( ItemInfo.Type.Armour ).Exists(obj=>{return (obj.GetInfo() as ArmourItemInfo).armourType == armourType;});
    }

    public void ResetSync() {
        localSyncId = 0;
    }
    /// <summary>
    /// Bumps the counter without raising OnUpdated.
    /// </summary>
    public void IncSyncId() {
        localSyncId ++;
    }
}
}
