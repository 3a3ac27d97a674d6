/*
 * Gives fixed numeric item ids, the per-item definition read from JSON, and the lookup from an
 * item to its icon sprite path. ItemInfo.PopulateFromJSON fills fields from short keys and empties
 * each list before it is read. It also gives any Usable item that arrives with no use requirements
 * an XP-level requirement taken from CodexGeneral. The GetIconSprite overloads end in the
 * integer-id switch, except that individual-unit ItemDefs are first resolved to a troop through
 * the player's village or missions. IsBlueprint classifies an item purely by its id range.
 */
using System.Collections.Generic;
using Client;
using UnityEngine;
using System;

namespace Client.Data.Codex
{
    public class ItemIDs
    {
        /// <summary>
        /// Negative, so it cannot collide with any of the positive ids below.
        /// </summary>
        public const int EMPTY_LOADOUT_EQUIP = -1;
        public const int GOLD = 100;
        public const int CRYSTAL = 101;
        public const int XP = 102;
        public const int MINE_XP = 103;
        public const int MINE_RATING = 104;
        public const int CREDITS = 105;
        public const int VILLAGE_BUILDING = 106;
        public const int ARCLITE_SHARD = 107;
        public const int WOOD = 110;
        public const int STONE = 111;

        public const int GIFT_PACK_BASIC = 120;
        public const int GIFT_PACK_SMALL = 121;
        public const int GIFT_PACK_MEDIUM = 122;
        public const int GIFT_PACK_RARE = 123;
        public const int GIFT_PACK_EPIC = 124;

        public const int UNIT_SOLDIER = 130;
        public const int UNIT_ARCHER = 131;
        public const int UNIT_MAGE = 132;
        public const int UNIT_HEALER = 133;
        public const int UNIT_CHAMPION = 134;
        /// <summary>
        /// GetIconSprite(ItemDef) handles these two ids specially: it takes the troop id from the
        /// item's damage field and looks the troop up in the training camp for UNIT_IND or in the
        /// missions for UNIT_IND_EXPEDITION.
        /// </summary>
        public const int UNIT_IND_EXPEDITION = 138;
        public const int UNIT_IND = 139;

        public const int HOLMWOOD_SAP = 600;
        public const int NIGHTWIND_MOSS = 601;
        public const int FIRESTORM_LEAF = 602;
        public const int BRIARTHORN_SPIKE = 603;
        public const int LOOMIN_GUANA = 604;
        public const int GLOWBERRY_SEED = 605;

        public const int POTION_HERO_REVIVE_1 = 650;
        public const int POTION_HERO_REVIVE_2 = 651;
        public const int POTION_HERO_REVIVE_3 = 652;
        public const int POTION_SPEED = 660;
        public const int POTION_HERO_TIME_1 = 670;
        public const int POTION_HERO_TIME_2 = 671;
        public const int POTION_HERO_TIME_3 = 672;
        public const int POTION_FIRESTRIKE_1 = 675;
        public const int POTION_FIRESTRIKE_2 = 676;
        public const int DISCOMBOBULATOR_1 = 680;
        public const int DISCOMBOBULATOR_2 = 681;
        public const int DISCOMBOBULATOR_3 = 682;
        public const int STUN_BOMB_1 = 685;
        public const int STUN_BOMB_2 = 686;
        public const int STUN_BOMB_3 = 687;

        public const int SOLDIER_SCROLL = 800;
        public const int ARCHER_SCROLL = 801;
        public const int MAGE_SCROLL = 802;
        public const int CHAMPION_SCROLL = 803;
        public const int GENERATOR_SCROLL_1 = 820;
        public const int GENERATOR_SCROLL_2 = 821;

        public const int RABBIT = 830;
        public const int LAMB = 831;
        public const int BOAR = 832;
        public const int SOLDIER_UPGRADE = 850;
        public const int ARCHER_UPGRADE = 851;
        public const int MAGE_UPGRADE = 852;
        public const int CHAMPION_UPGRADE = 853;
    }

    public class ItemInfo : IJSONEntity
    {
        public enum Rarity
        {
            Common,
            Rare,
            Epic,
            Legendary
        }

        public enum Type
        {
            Item,
            Armour,
            Weapon,
            Usable,
            Scroll,
            /// <summary>
            /// Junk and None are aliases with the same value 0 as Item, so a test for Type.Item
            /// also matches them and the three cannot be told apart at run time.
            /// </summary>
            Junk = Item, None = Item
        }

        public int id;
        public string plural = string.Empty;
        public ItemInfo.Type type;
        public string name;
        public ItemInfo.Rarity rarity;
        public string description = string.Empty;
        public List<Requirement> useRequirements = new List<Requirement>();
        public List<Requirement> craftRequirements = new List<Requirement>();
        public List<Cost> costs = new List<Cost>();
        public List<Bonus> inGameBonuses = new List<Bonus>();
        public int slots;
        public int stack;
        public int sellPrice;
        public bool known;
        public bool bound;
        public int time;
        public int limitPerAttack;
        public int upgradeItemId = -1;
        public int upgradeCount;

        public virtual void PopulateFromJSON(JSONWrapper json)
        {
            json.Get("id", ref this.id);
            this.type = json.GetEnum<ItemInfo.Type>("t", ItemInfo.Type.Item);
            int itemRarityInt = 0;
            // Rarity arrives as an integer and is cast without a range check: 2 gives Epic, while
            // 9 gives an unnamed Rarity value.
            json.Get("r", ref itemRarityInt);
            this.rarity = (ItemInfo.Rarity)itemRarityInt;
            json.Get("n", ref this.name);
            json.Get("p", ref this.plural);
            json.Get("d", ref this.description);
            json.Get("sl", ref this.slots);
            json.Get("st", ref this.stack);
            json.Get("sP", ref this.sellPrice);
            json.Get("kn", ref this.known);
            json.Get("bo", ref this.bound);
            json.Get("ti", ref this.time);
            this.useRequirements.Clear();
            json.Get<Requirement>("uR", ref this.useRequirements);
            // Runs after the type and the use requirements are read, since it depends on both; it
            // needs CodexGeneral.instance loaded first, as it dereferences it to get the XP
            // level's id.
            if (this.type == ItemInfo.Type.Usable && this.useRequirements.Count == 0) {
                this.useRequirements.Add(new Requirement() {
                    type = Requirement.Type.XpLevel,
                    targetId = CodexGeneral.instance.GetXPLevelForUsables().id
                });
            }
            this.craftRequirements.Clear();
            json.Get<Requirement>("cR", ref this.craftRequirements);
            this.costs.Clear();
            json.Get<Cost>("co", ref this.costs);
            this.inGameBonuses.Clear();
            json.Get<Bonus>("iB", ref this.inGameBonuses);
            json.Get("lPA", ref this.limitPerAttack);
            json.Get("uII", ref this.upgradeItemId);
            json.Get("uC", ref this.upgradeCount);
        }

        /// <summary>
        /// For individual-unit items the troop id is the item's damage truncated to int, and the
        /// icon comes from that troop's unit type; an individual-unit id other than UNIT_IND or
        /// UNIT_IND_EXPEDITION gets an empty string. Every other item falls through to the id
        /// switch.
        /// </summary>
        public static string GetIconSprite(ItemDef item)
        {
            if (item.IsUnitInd()) {
                if(item.itemId == ItemIDs.UNIT_IND) {
                    return UnitInfo.GetIconSprite(ClientManager.client.userData.village.GetTrainingCamp().GetTroopById((int)item.damage).type);
                } else if (item.itemId == ItemIDs.UNIT_IND_EXPEDITION) {
                    return UnitInfo.GetIconSprite(ClientManager.client.userData.missions.FindTroopById((int)item.damage).type);
                }
                return string.Empty;
            } else
                return GetIconSprite(item.itemId);
        }

        public static string GetIconSprite(ItemInfo itemInfo)
        {
            return GetIconSprite(itemInfo.id);
        }

        /// <summary>
        /// Reserved currency-like ids return an empty string, the five basic unit ids map through
        /// UnitInfo, and all other ids build a path from the number, e.g. 600 gives
        /// "items/icon_item_600". Ids such as VILLAGE_BUILDING, WOOD or UNIT_IND are not listed, so
        /// they take the default path.
        /// </summary>
        public static string GetIconSprite(int id)
        {
            switch (id)
            {
                //  reserved
                case ItemIDs.GOLD:
                case ItemIDs.CRYSTAL:
                case ItemIDs.XP:
                case ItemIDs.MINE_XP:
                case ItemIDs.MINE_RATING:
                case ItemIDs.CREDITS:
                case ItemIDs.ARCLITE_SHARD:
                    return string.Empty;
                case ItemIDs.UNIT_SOLDIER:
                case ItemIDs.UNIT_ARCHER:
                case ItemIDs.UNIT_MAGE:
                case ItemIDs.UNIT_HEALER:
                case ItemIDs.UNIT_CHAMPION:
                    return UnitInfo.GetIconSprite(UnitInfo.GetUnitByItemId(id));
                default:
                    return "items/icon_item_" + id;
            }
        }

        /// <summary>
        /// Lower bound inclusive, upper exclusive: 3400 and 4999 count as blueprints, 3399 and 5000
        /// do not.
        /// </summary>
        public bool IsBlueprint() {
            return this.id >= 3400 &&
                this.id < 5000;
        }
    }
}
