/*
 * Describes one numeric stat of a placeable, loaded from short JSON keys, with an extra bonus
 * value kept in a separate field from the base amounts. The extra field uses values below -999 to
 * mean that no bonus is set: GetExtra then reads as 0, and any bonus first resets it to 0 before
 * adding. DuplicateAndApplyBoosts clones a stat list, applies every boost bonus to each clone and
 * adds a proximity bonus. The caller's stats are never changed.
 */
using System;
using System.Collections.Generic;

namespace Client.Data.Codex
{
    public class GenericStat : IJSONEntity
    {
        public enum Type
        {
            Health,
            Armour,
            MagicArmour,
            CorruptedMagicArmour,
            FireArmour,
            Damage,
            UnitGen,
            UnitNest,
            Heal,
            Weapon,
            AttackDamage,
            AttackRate,
            AttackRange,
            BoostSlots,
            CounterDamage,
            ProximityBonus,
            None
        }

        public GenericStat.Type type;
        public float amount1;
        public float amount2;
        public List<PlaceableInfo.Type> placeables;

        // injected data
        public float extra = -1000f;

        public virtual void PopulateFromJSON(JSONWrapper json) {
            this.type = json.GetEnum<GenericStat.Type>("t", GenericStat.Type.Health);
            json.Get("a1", ref this.amount1);
            json.Get("a2", ref this.amount2);
            json.GetEnumList<PlaceableInfo.Type>("p", ref this.placeables);
        }

        /// <summary>
        /// A negative amount1 is always invalid, and Weapon stats also need amount1 of at least
        /// 100.
        /// </summary>
        public bool IsValid() {
            if (this.amount1 < 0f) return false;
            if (this.type == GenericStat.Type.Weapon &&
                this.amount1 < 100f) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Lowercases the enum name, so MagicArmour gives "icon_magicarmour".
        /// </summary>
        public static string GetIconSprite(Type type) {
            return "icon_" + type.ToString().ToLower();
        }

        public void Reset()
        {
            // Uses a different sentinel from the initialiser, but any value below -999 is read the
            // same way.
            this.extra = -9999f;
        }

        public float GetExtra()
        {
            if (this.extra > -999) return this.extra;
            return 0f;
        }

        /// <summary>
        /// Copies the value fields; placeables is assigned by reference, so a clone and its source
        /// share one list.
        /// </summary>
        public GenericStat Clone()
        {
            return new GenericStat() {
                type = this.type,
                amount1 = this.amount1,
                amount2 = this.amount2,
                extra = this.extra,
                placeables = this.placeables
            };
        }

        /// <summary>
        /// Bonuses from every boost are collected first and then each one is applied to every
        /// clone; ApplyBonusToStat ignores a bonus whose type does not match the stat. Percent
        /// bonuses are based on amount1, not on extra that has already been added, so their order
        /// does not change the result.
        /// </summary>
        public static List<GenericStat> DuplicateAndApplyBoosts(List<GenericStat> stats, List<BoostDef> boosts, float proximityBonus)
        {
            List<Bonus> allBonuses = new List<Bonus>();
            foreach (var boost in boosts)
            {
                allBonuses.AddRange(boost.GetLevelInfo().bonuses);
            }

            List<GenericStat> duplicates = new List<GenericStat>();
            foreach(GenericStat stat in stats)
            {
                GenericStat dup = stat.Clone();
                duplicates.Add(dup);
            }

            foreach (var bonus in allBonuses)
            {
                foreach (var stat in duplicates)
                {
                    ApplyBonusToStat(stat, bonus);
                }
            }

            // For example, Health with amount1 200 and a 10% HealthPer bonus has extra 20; a
            // proximityBonus of 0.5 adds 100, giving 120.
            if(proximityBonus > 0f)
            {
                foreach(var stat in duplicates)
                {
                    switch (stat.type)
                    {
                        case Type.AttackDamage:
                            if (stat.extra < -999f) stat.extra = 0;
                            stat.extra += stat.amount1 * proximityBonus;
                            break;
                        case Type.Health:
                            if (stat.extra < -999f) stat.extra = 0;
                            stat.extra += stat.amount1 * proximityBonus;
                            break;
                    }
                }
            }

            return duplicates;
        }

        /// <summary>
        /// Only AttackDamage, Health and AttackRange stats respond, each to its own fixed or
        /// percent bonus types; any other combination leaves the stat unchanged.
        /// </summary>
        public static void ApplyBonusToStat(GenericStat stat, Bonus bonus)
        {
            switch (bonus.type)
            {
                case Bonus.Type.DamageFixed:
                    if (stat.type == Type.AttackDamage)
                    {
                        if (stat.extra < -999f) stat.extra = 0;
                        stat.extra += bonus.amount;
                    }
                    break;
                case Bonus.Type.DamagePer:
                    if (stat.type == Type.AttackDamage)
                    {
                        if (stat.extra < -999f) stat.extra = 0;
                        stat.extra += stat.amount1 * (bonus.amount / 100f);
                    }
                    break;
                case Bonus.Type.HealthFixed:
                    if (stat.type == Type.Health)
                    {
                        if (stat.extra < -999f) stat.extra = 0;
                        stat.extra += bonus.amount;
                    }
                    break;
                case Bonus.Type.HealthPer:
                    if (stat.type == Type.Health)
                    {
                        if (stat.extra < -999f) stat.extra = 0;
                        stat.extra += stat.amount1 * (bonus.amount / 100f);
                    }
                    break;
                case Bonus.Type.RangeFixed:
                    if (stat.type == Type.AttackRange)
                    {
                        if (stat.extra < -999f) stat.extra = 0;
                        stat.extra += bonus.amount;
                    }
                    break;
            }
        }
    }
}
