/*
 * Represents one item instance, an item id with amount, damage and enchantments, and ties it to
 * the static item data and the player's state. Most classification methods test fixed id ranges,
 * and several ranges overlap, so the order of checks in CollectItem decides which branch an id
 * takes. The static helpers route a collected item to resources, to a village building that learns
 * a blueprint, to the current region's dragon defence or into the inventory, and open alert
 * overlays when a needed building is missing. The dragon ranking used when collecting is repeated
 * in HasBetterDragon, which backs CanKeep and GetKeepError.
 */
using System;
using System.Collections.Generic;
using Client.Data.Codex;

namespace Client.Data
{
    public class ItemDef : IJSONEncodable, IJSONEntity
    {
        /// <summary>
        /// -1 is the value before one is read from "in"; CollectItem also returns -1 when no
        /// inventory entry is made.
        /// </summary>
        public int inventoryId = -1;
        public int itemId = -1;
        public int amount = 1;
        public float damage = 0f;
        /// <summary>
        /// Neither conversion method reads or writes this flag; Clone copies it.
        /// </summary>
        public bool isOwned = false;
        public List<EnchantmentDef> enchantments = new List<EnchantmentDef>();

        public ItemDef()
        {

        }

        /// <summary>
        /// Enchantments are cleared before reading so repopulation replaces them; the keys match
        /// ConvertToJSON.
        /// </summary>
        public void PopulateFromJSON(JSONWrapper json)
        {
            json.Get("in", ref inventoryId);
            json.Get("it", ref itemId);
            json.Get("a", ref amount);
            json.Get("d", ref damage);
            enchantments.Clear();
            json.Get<EnchantmentDef>("e", ref enchantments);
        }

        public virtual string ConvertToJSON()
        {
            var json = new JSONWrapper();
            json.Put("in", inventoryId);
            json.Put("it", itemId);
            json.Put("a", amount);
            json.Put("d", damage);
            json.Put<EnchantmentDef>("e", enchantments);
            return json.ConvertToJSON();
        }

        /// <summary>
        /// Static data comes from the item codex by itemId; GetSellPrice reads sellPrice from the
        /// same lookup.
        /// </summary>
        public ItemInfo GetInfo()
        {
            return CodexItems.instance.GetItem(itemId);
        }

        public int GetSellPrice()
        {
            return CodexItems.instance.GetItem(itemId).sellPrice;
        }

        /// <summary>
        /// Trims the list to the item's slot count, then places the enchantment at slotId,
        /// replacing whatever is there. Entries beyond slots are dropped first, then slotId is
        /// clamped to the list length so a slot past the end appends. Example with slots 3 and [A,
        /// B]: slotId 5 clamps to 2 and gives [A, B, X]; slotId 0 removes A and gives [X, B].
        /// </summary>
        public void AddEnchantmentAt(EnchantmentDef enchantmentDef, int slotId)
        {
            var slots = GetInfo().slots;

            if (enchantments.Count > slots)
            {
                enchantments.RemoveRange(slots, enchantments.Count - slots);
            }

            if (slotId > enchantments.Count)
            {
                slotId = enchantments.Count;
            }

            // if we are adding to a slot that already exists
            // we need to remove the item that is currenly there.
            if (enchantments.Count > 0 && slotId < enchantments.Count)
            {
                enchantments.RemoveAt(slotId);
            }

            enchantments.Insert(slotId, enchantmentDef);
        }

        #region Item Def States

        /// <summary>
        /// Whether the item is a resource type
        /// </summary>
        /// <returns>
        /// The resource.
        /// </returns>
        public bool IsResource()
        {
            // True only for the six named resource constants; IsInventoryItem rejects all of them.
            return itemId == ItemIDs.GOLD || itemId == ItemIDs.CRYSTAL || itemId == ItemIDs.XP || itemId == ItemIDs.MINE_XP || itemId == ItemIDs.CREDITS || itemId == ItemIDs.MINE_RATING;
        }

        /// <summary>
        /// Whether the itme is an externalr resource
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is external resource; otherwise, <c>false</c>.
        /// </returns>
        public bool IsExternalResource()
        {
            return itemId == ItemIDs.ARCLITE_SHARD;
        }

        /// <summary>
        /// Gets the resource amount
        /// </summary>
        /// <returns>
        /// The resource amount.
        /// </returns>
        public static int GetResourceAmount(int itemId)
        {
            // Only ids 100 and 101 read a live amount, from the user's gold and crystal resources;
            // every other id gives 0.
            switch (itemId)
            {
                case 100:
                    return ClientManager.client.userData.resources.gold.GetAmount();
                case 101:
                    return ClientManager.client.userData.resources.crystal.GetAmount();
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Whether the item is a consumable defence item
        /// </summary>
        /// <returns>
        /// <c>true</c> if is consumable defence; otherwise, <c>false</c>.
        /// </returns>
        public bool IsConsumableDefence()
        {
            // The inclusive range 500 to 530 also covers the common and rare dragon ranges, so
            // every dragon item counts as a consumable defence.
            return itemId >= 500 && itemId <= 530;
        }

        public static bool IsScroll(int id)
        {
            // Inclusive 800 to 830, so troop scrolls, the gate scroll at 820, gate upgrades 821 to
            // 829 and 830, which IsDragonBait also accepts, all count as scrolls.
            return id >= 800 && id <= 830;
        }

        public bool IsTroopScroll()
        {
            return itemId >= 800 && itemId <= 810;
        }

        public bool IsGateScroll()
        {
            return itemId == 820;
        }

        public bool IsDragonBait()
        {
            // Inclusive at both ends, so 830 is a scroll under IsScroll as well.
            return itemId >= 830 && itemId <= 840;
        }

        public bool IsTroopUpgrade()
        {
            // Upper bound is exclusive, giving ids 850 to 859.
            return itemId >= 850 && itemId < 860;
        }

        public bool IsGateUpgrade()
        {
            // Ids 821 to 829, inside the IsScroll range but outside IsTroopScroll and
            // IsGateScroll.
            return itemId >= 821 && itemId < 830;
        }

        /// <summary>
        /// Whether the item is a common dragon
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is common dragon; otherwise, <c>false</c>.
        /// </returns>
        public bool IsCommonDragon()
        {
            return itemId >= 500 && itemId <= 509;
        }

        /// <summary>
        /// Whether the item is a rare dragon
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is rare dragon; otherwise, <c>false</c>.
        /// </returns>
        public bool IsRareDragon()
        {
            // Rare dragons take ids 510 to 514 inclusive; CollectItem ranks any of them above
            // every common dragon.
            return itemId >= 510 && itemId <= 514;
        }

        /// <summary>
        /// Whether the item is a unit
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is unit; otherwise, <c>false</c>.
        /// </returns>
        public bool IsUnit()
        {
            // Units collected through CollectItem are not stored in the inventory.
            return itemId >= 130 && itemId <= 140;
        }

        /// <summary>
        /// Whether the item is a gift pack item
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is gift pack; otherwise, <c>false</c>.
        /// </returns>
        public bool IsGiftPack()
        {
            // Ids 120 to 129, which contains the loot sack range 125 to 129, so every loot sack is
            // also a gift pack.
            return itemId >= 120 && itemId < 130;
        }


        /// <summary>
        /// Whether the item is a loot sack item
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is loot sack; otherwise, <c>false</c>.
        /// </returns>
        public bool IsLootSack()
        {
            return itemId >= 125 && itemId <= 129;
        }

        /// <summary>
        /// Whether the item is a bluerprint
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is blueprint; otherwise, <c>false</c>.
        /// </returns>
        public bool IsBlueprint()
        {
            // Blueprints span 3400 up to but not including 5000; for these the methods below cast
            // GetInfo to BlueprintInfo.
            return itemId >= 3400 && itemId < 5000;
        }

        /// <summary>
        /// Whether the item is a unit individual
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is unit ind; otherwise, <c>false</c>.
        /// </returns>
        public bool IsUnitInd()
        {
            return itemId == ItemIDs.UNIT_IND || itemId == ItemIDs.UNIT_IND_EXPEDITION;
        }

        /// <summary>
        /// Whether the item is an inventory item
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is inventory item; otherwise, <c>false</c>.
        /// </returns>
        public bool IsInventoryItem()
        {
            // Anything outside the six excluded categories passes, so blueprints, scrolls, gift
            // packs and loot sacks all count as inventory items.
            return !IsResource() && !IsUnit() && !IsExternalResource() && !IsConsumableDefence() && !IsTroopUpgrade() && !IsGateUpgrade();
        }

        #endregion

        #region Item Def Helpers

        /// <summary>
        /// Returns the icon background for the item
        /// </summary>
        /// <returns>
        /// The icon background.
        /// </returns>
        public String GetIconBackground()
        {
            // Blueprints choose by blueprint type, unit individuals always use the plain slot, and
            // every other item chooses by rarity; a type or rarity not listed falls to that
            // group's default.
            if (IsBlueprint())
            {
                var blueprintItemInfo = GetInfo() as BlueprintInfo;
                switch (blueprintItemInfo.type)
                {
                    case BlueprintInfo.Type.Enchantment:
                        return "icon_enchantment_blueprint";
                    case BlueprintInfo.Type.Boost:
                        return "icon_boost_slot_blueprint";
                    default:
                        return "icon_slot_blueprint";
                }
            }
            else if (IsUnitInd())
            {
                return "icon_slot";
            }
            else
            {
                var itemInfo = GetInfo();

                switch (itemInfo.rarity)
                {
                    case ItemInfo.Rarity.Rare:
                        return "icon_slot_rare";
                    case ItemInfo.Rarity.Epic:
                        return "icon_slot_epic";
                    case ItemInfo.Rarity.Legendary:
                        return "icon_slot_legendary";
                    default:
                        return "icon_slot";
                }
            }

        }
        /// <summary>
        /// Check if an item can be used if not raise the error window
        /// </summary>
        /// <param name="item">Item.</param>
        public static bool CheckUseItem(ItemDef item)
        {
            // Only blueprints are checked, so every other item returns true. A failed check opens
            // an alert overlay and returns false, so callers need only test the result.
            if (item.IsBlueprint())
            {
                var blueprintItemInfo = item.GetInfo() as BlueprintInfo;
                switch (blueprintItemInfo.type)
                {
                    case BlueprintInfo.Type.ApothecaryItem:
                        var apoitemInfo = blueprintItemInfo.GetItem();
                        var apothecary = ClientManager.client.userData.village.GetApothecary();
                        if (apothecary == null)
                        {
                            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
                            {
                                title = "OOPS",
                                message = "You need to build a Laboratory in your Village before you can use this!",
                                but1Text = "OK"
                            });
                            return false;
                        }
                        // This is the only blueprint type also rejected when already known; the
                        // other types check only that their building exists.
                        if (apothecary.DoesKnow(apoitemInfo.id))
                        {
                            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
                            {
                                title = "OOPS",
                                message = "You already know this blueprint!",
                                but1Text = "OK"
                            });
                            return false;
                        }
                        break;
                    case BlueprintInfo.Type.ArmouryItem:
                        var armoryitemInfo = blueprintItemInfo.GetItem();
                        if (ClientManager.client.userData.village.GetArmoury() == null)
                        {
                            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
                            {
                                title = "OOPS",
                                message = "You need to build an Armory in your Village before you can use this!",
                                but1Text = "OK"
                            });
                            return false;
                        }
                        break;
                    case BlueprintInfo.Type.Enchantment:
                        var enchantment = blueprintItemInfo.GetEnchantment();
                        if (ClientManager.client.userData.village.GetMageTower() == null)
                        {
                            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
                            {
                                title = "OOPS",
                                message = "You need to build a Mage Tower in your Village before you can use this!",
                                but1Text = "OK"
                            });
                            return false;
                        }
                        break;
                    // Boost and Placeable blueprints both depend on the architect, so both show
                    // the same message.
                    case BlueprintInfo.Type.Boost:
                        var boost = blueprintItemInfo.GetBoost();
                        if (ClientManager.client.userData.village.GetArchitect() == null)
                        {
                            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
                            {
                                title = "OOPS",
                                message = "You need to build an Architect in your Village before you can use this!",
                                but1Text = "OK"
                            });
                            return false;
                        }
                        break;
                    case BlueprintInfo.Type.Placeable:
                        var placable = blueprintItemInfo.GetPlaceable();
                        if (ClientManager.client.userData.village.GetArchitect() == null)
                        {
                            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
                            {
                                title = "OOPS",
                                message = "You need to build an Architect in your Village before you can use this!",
                                but1Text = "OK"
                            });
                            return false;
                        }
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Collects an item and adds it to the inventory or applies its effect
        /// </summary>
        /// <param name="item">Item.</param>
        /// <param name="log">Log.</param>
        public static void CollectItem(ItemDef item, string log)
        {
            // Always notifies and drops the inventory id that the full overload returns.
            CollectItem(item, true, log);
        }

        /// <summary>
        /// Collects an item and adds it to the inventory or applies its effect
        /// </summary>
        /// <param name="item">Item.</param>
        /// <param name="isNotify">Is notify.</param>
        /// <param name="log">Log.</param>
        public static int CollectItem(ItemDef item, bool isNotify, string log)
        {
            // Returns the new inventory id only when the item reaches the final branch; every
            // other path, including a blueprint stored as a fallback, returns -1. Branches are
            // tested in order, so a dragon id, which also matches IsConsumableDefence, never
            // reaches the inventory.
            var info = item.GetInfo();

            if (item.IsResource())
            {
                // Ids 100 and 101 go through submitted commands carrying the log text, 102 adds XP
                // directly, and any other resource id does nothing here.
                switch (item.itemId)
                {
                    case 100:
                        ClientManager.client.userData.SubmitCommand(
                            new CollectGoldCommand { amount = item.amount, log = log });
                        break;
                    case 101:
                        ClientManager.client.userData.SubmitCommand(
                            new CollectCrystalCommand { amount = item.amount, log = log });
                        break;
                    case 102:
                        ClientManager.client.userData.resources.AddXP(item.amount);
                        break;
                }
            }
            else if (item.IsBlueprint())
            {
                var blueprintItemInfo = info as BlueprintInfo;
                switch (blueprintItemInfo.type)
                {
                    case BlueprintInfo.Type.ApothecaryItem:
                        var apoitemInfo = blueprintItemInfo.GetItem();
                        var apothecary = ClientManager.client.userData.village.GetApothecary();
                        // Unlike the other blueprint types, a missing laboratory or an already
                        // known recipe sends the blueprint to the inventory without an alert.
                        if (apothecary != null && !apothecary.DoesKnow(apoitemInfo.id))
                        {
                            ClientManager.client.userData.village.GetApothecary().DiscoverRecipe(apoitemInfo.id, isNotify);
                        }
                        else
                        {
                            ClientManager.client.userData.inventory.AddItem(item, isNotify);
                        }
                        break;
                    case BlueprintInfo.Type.ArmouryItem:
                        var armoryitemInfo = blueprintItemInfo.GetItem();
                        var armoury = ClientManager.client.userData.village.GetArmoury();
                        if (armoury != null)
                        {
                            armoury.DiscoverItem(armoryitemInfo.id, isNotify);
                        }
                        else
                        {
                            // The blueprint is stored in the inventory before the alert, so it is
                            // kept when the building is missing.
                            ClientManager.client.userData.inventory.AddItem(item, isNotify);
                            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
                            {
                                title = "OOPS",
                                message = "You need to build an Armory first!",
                                but1Text = "OK"
                            });
                        }
                        break;
                    case BlueprintInfo.Type.Enchantment:
                        var enchantment = blueprintItemInfo.GetEnchantment();
                        var mageTower = ClientManager.client.userData.village.GetMageTower();
                        if (mageTower != null)
                        {
                            mageTower.DiscoverEnchantment(enchantment.id, isNotify);
                        }
                        else
                        {
                            ClientManager.client.userData.inventory.AddItem(item, isNotify);
                            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
                            {
                                title = "OOPS",
                                message = "You need to build a Mage Tower first!",
                                but1Text = "OK"
                            });
                        }
                        break;
                    case BlueprintInfo.Type.Boost:
                        var boost = blueprintItemInfo.GetBoost();
                        var architect = ClientManager.client.userData.village.GetArchitect();
                        if (architect != null)
                        {
                            architect.DiscoverBoost(boost.id, isNotify);
                        }
                        else
                        {
                            ClientManager.client.userData.inventory.AddItem(item, isNotify);
                            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
                            {
                                title = "OOPS",
                                message = "You need to build an Architect first!",
                                but1Text = "OK"
                            });
                        }
                        break;
                    case BlueprintInfo.Type.Placeable:
                        var placable = blueprintItemInfo.GetPlaceable();
                        var myArchitect = ClientManager.client.userData.village.GetArchitect();
                        if (myArchitect != null)
                        {
                            myArchitect.DiscoverPlaceable(placable.type, isNotify);
                        }
                        else
                        {
                            ClientManager.client.userData.inventory.AddItem(item, isNotify);
                            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
                            {
                                title = "OOPS",
                                message = "You need to build an Architect first!",
                                but1Text = "OK"
                            });
                        }
                        break;
                }
            }
            else if (item.IsUnit())
            {
                // don't need to add unit to inventory
            }
            else if (item.IsConsumableDefence())
            {
                // Without a loaded map or a defence for the current region the dragon is not
                // placed anywhere and -1 is returned.
                if (Map.instance != null)
                {
                    var userDefenceDef = ClientManager.client.userData.defences.GetDefenceByRegion(Map.instance.currentRegion.id);
                    if (userDefenceDef != null)
                    {
                        var dragon = ConvertToDragon(item);
                        var defence = userDefenceDef.GetDragon();
                        if (defence != null)
                        {
                            // temp var used to rank rare dragons above
                            // regular dragons
                            var defenceLevel = defence.level;
                            // Rare dragons get 10 added so any rare outranks any common dragon,
                            // whose levels run 0 to 4. Example: a common level 4 in place scores 4
                            // and a new rare level 0 scores 10, so the new one replaces it; the
                            // reverse keeps the rare. Equal scores keep the existing dragon.
                            if (defence.type == PlaceableInfo.Type.RareDragon)
                            {
                                defenceLevel += 10;
                            }

                            var level = dragon.level;
                            if (dragon.type == PlaceableInfo.Type.RareDragon)
                            {
                                level += 10;
                            }

                            if (defenceLevel < level)
                            {
                                userDefenceDef.RemoveDragon(defence);
                                userDefenceDef.AddDragon(dragon);
                            }
                        }
                        else
                        {
                            // An empty defence takes the new dragon whatever its level.
                            userDefenceDef.AddDragon(dragon);
                        }
                    }
                }
            }
            else if (item.IsTroopUpgrade()) { }
            else if (item.IsGateUpgrade()) { }
            else
            {
                // The id returned is read from the ItemDef that AddItem hands back.
                var resultItem = ClientManager.client.userData.inventory.AddItem(item, isNotify);
                return resultItem.inventoryId;
            }
            return -1;
        }

        /// <summary>
        /// Checks the blueprints.
        /// </summary>
        /// <returns><c>true</c>, if blueprint was checkded,  <c>false</c> not.</returns>
        /// <param name="blueprintItemInfo">Blueprint item info.</param>
        public static bool CheckBlueprintExist(BlueprintInfo blueprintItemInfo)
        {
            // Reports whether the player's building already knows this blueprint; a missing
            // building or an unlisted type returns false, the same answer as an unknown blueprint.
            switch (blueprintItemInfo.type)
            {
                case BlueprintInfo.Type.ApothecaryItem:
                    var apoitemInfo = blueprintItemInfo.GetItem();
                    var apothecary = ClientManager.client.userData.village.GetApothecary();
                    if (apothecary != null)
                    {
                        return apothecary.DoesKnow(apoitemInfo.id);
                    }
                    break;
                case BlueprintInfo.Type.ArmouryItem:
                    var armoryitemInfo = blueprintItemInfo.GetItem();
                    var armoury = ClientManager.client.userData.village.GetArmoury();
                    if (armoury != null)
                    {
                        return armoury.DoesKnow(armoryitemInfo.id);
                    }
                    break;
                case BlueprintInfo.Type.Enchantment:
                    var enchantment = blueprintItemInfo.GetEnchantment();
                    var mageTower = ClientManager.client.userData.village.GetMageTower();
                    if (mageTower != null)
                    {
                        return mageTower.HasEnchantment(enchantment.id);
                    }
                    break;
                case BlueprintInfo.Type.Boost:
                    var boost = blueprintItemInfo.GetBoost();
                    var architect = ClientManager.client.userData.village.GetArchitect();
                    if (architect != null)
                    {
                        return architect.HasBoost(boost.id);
                    }
                    break;
                case BlueprintInfo.Type.Placeable:
                    var placable = blueprintItemInfo.GetPlaceable();
                    var myArchitect = ClientManager.client.userData.village.GetArchitect();
                    if (myArchitect != null)
                    {
                        return myArchitect.HasPlaceable(placable.type);
                    }
                    break;
            }

            return false;
        }

        private static PlaceableDef ConvertToDragon(ItemDef item)
        {
            PlaceableDef placeable = new PlaceableDef();
            // Ids 500 to 504 map to Dragon levels 0 to 4 and 510 to 514 to RareDragon levels 0 to
            // 4; any other id keeps the level and type a new PlaceableDef starts with. Every
            // result gets one life and the same position info.
            if (item.itemId == 500)
            {
                placeable.level = 0;
                placeable.type = PlaceableInfo.Type.Dragon;
            }
            else if (item.itemId == 501)
            {
                placeable.level = 1;
                placeable.type = PlaceableInfo.Type.Dragon;
            }
            else if (item.itemId == 502)
            {
                placeable.level = 2;
                placeable.type = PlaceableInfo.Type.Dragon;
            }
            else if (item.itemId == 503)
            {
                placeable.level = 3;
                placeable.type = PlaceableInfo.Type.Dragon;
            }
            else if (item.itemId == 504)
            {
                placeable.level = 4;
                placeable.type = PlaceableInfo.Type.Dragon;
            }
            else if (item.itemId == 510)
            {
                placeable.level = 0;
                placeable.type = PlaceableInfo.Type.RareDragon;
            }
            else if (item.itemId == 511)
            {
                placeable.level = 1;
                placeable.type = PlaceableInfo.Type.RareDragon;
            }
            else if (item.itemId == 512)
            {
                placeable.level = 2;
                placeable.type = PlaceableInfo.Type.RareDragon;
            }
            else if (item.itemId == 513)
            {
                placeable.level = 3;
                placeable.type = PlaceableInfo.Type.RareDragon;
            }
            else if (item.itemId == 514)
            {
                placeable.level = 4;
                placeable.type = PlaceableInfo.Type.RareDragon;
            }
            placeable.lives = 1;
            placeable.positionInfoDef = new PlaceablePositionInfoDef { type = 2 };
            return placeable;
        }

        private static bool HasBetterDragon(ItemDef item)
        {
            // Uses the same scoring as CollectItem, rare dragons plus 10, and returns true when
            // the existing dragon scores at least as high, which is exactly when CollectItem would
            // not replace it. No region defence or no current dragon gives false.
            var userDefenceDef = ClientManager.client.userData.defences.GetDefenceByRegion(Map.instance.currentRegion.id);
            if (userDefenceDef != null)
            {
                var defence = userDefenceDef.GetDragon();
                if (defence != null)
                {
                    var dragon = ConvertToDragon(item);

                    // temp var used to rank rare dragons above
                    // regular dragons
                    var defenceLevel = defence.level;
                    if (defence.type == PlaceableInfo.Type.RareDragon)
                    {
                        defenceLevel += 10;
                    }

                    var level = dragon.level;
                    if (dragon.type == PlaceableInfo.Type.RareDragon)
                    {
                        level += 10;
                    }

                    return defenceLevel >= level;
                }
            }

            return false;
        }

        public static bool CanKeep(ItemDef item)
        {
            // Only consumable defences can be refused; GetKeepError returns its message in exactly
            // the cases where this returns false.
            if (item.IsConsumableDefence())
            {
                return !HasBetterDragon(item);
            }
            return true;
        }

        public static string GetKeepError(ItemDef item)
        {
            if (item.IsConsumableDefence() && HasBetterDragon(item))
            {
                return "You already have an equal or better dragon in this region's mine!";
            }
            return string.Empty;
        }

        #endregion

        public ItemDef Clone()
        {
            // Copies every field including isOwned; the enchantment list is new but holds the same
            // entries.
            return new ItemDef
            {
                itemId = itemId,
                inventoryId = inventoryId,
                amount = amount,
                damage = damage,
                enchantments = new List<EnchantmentDef>(enchantments),
                isOwned = isOwned
            };
        }

        /// <summary>
        /// extra sword damage granted by the enchantment bonuses
        /// </summary>
        /// <returns></returns>
        public float GetExtraDamage()
        {
            // Sums bonuses across every enchantment's level info: a fixed damage bonus adds its
            // amount, a percentage bonus adds that share of the sword's base damage. Example: base
            // 50 with a fixed 5 and a 10 percent bonus gives 5 + 5 = 10. The base damage itself is
            // not included, and non-sword items return 0.
            var info = GetInfo();

            if (info is SwordInfo)
            {
                var sword = info as SwordInfo;

                float baseDamage = sword.damage;
                float extraDamage = 0f;

                enchantments.ForEach(delegate (EnchantmentDef ench)
                {
                    EnchantmentLevel levelInfo = ench.GetLevelInfo();

                    levelInfo.bonuses.ForEach(delegate (Bonus bonus)
                    {
                        switch (bonus.type)
                        {
                            case Bonus.Type.DamageFixed:
                                extraDamage += bonus.amount;
                                break;
                            case Bonus.Type.DamagePer:
                                extraDamage += (baseDamage * (bonus.amount / 100f));
                                break;
                        }
                    });
                });
                return extraDamage;
            }
            return 0f;
        }

        /// <summary>
        /// Only fixed armour bonuses count, with no percentage branch; items that are not armour
        /// return 0.
        /// </summary>
        public float GetExtraArmour()
        {
            var info = GetInfo();

            if (info is ArmourItemInfo)
            {
                float extraArmour = 0f;

                enchantments.ForEach(delegate (EnchantmentDef ench)
                {
                    EnchantmentLevel levelInfo = ench.GetLevelInfo();

                    levelInfo.bonuses.ForEach(delegate (Bonus bonus)
                    {
                        switch (bonus.type)
                        {
                            case Bonus.Type.ArmourFixed:
                                extraArmour += bonus.amount;
                                break;
                        }
                    });
                });
                return extraArmour;
            }
            return 0f;
        }

        public string GetHash()
        {
            // Amount and itemId are joined as decimal text with no separator, so amount 3 of item
            // 100 gives "3100".
            return string.Empty + amount + itemId;
        }
    }
}
