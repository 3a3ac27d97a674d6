/*
 * Pairs a float amount with one of seven stat kinds, from hit points through luck.
 */
using System;

namespace Client.Data.Codex
{
    public class HeroStat
    {
        public enum Type
        {
            HitPoints,
            Attack,
            Crit,
            Armour,
            MagicArmour,
            FireArmour,
            Luck
        }

        public float amount;
        public HeroStat.Type type;
    }
}
