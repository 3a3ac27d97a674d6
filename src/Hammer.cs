/*
 * Works out hammer damage and maps attack types to animation names. Init stores the item, reads
 * its base damage, and passes every bonus of each enchantment's level info through ApplyBonus,
 * which adds to the running total that GetDamage returns. ApplyBonus needs itemDef set first.
 */
using System;
using UnityEngine;
using Client;
using Client.Data.Codex;
using Client.Data;

public class Hammer : Weapon
{
    public enum AttackType
    {
        BLAST,
        SWING
    }

    public Transform strikePosition;
    public Transform heroOffset;
    public GameObject strikeEffect;

    public ItemDef itemDef;

    protected float damage;

    public void Init(ItemDef itemDef)
    {
        this.itemDef = itemDef;
        this.damage = (this.itemDef.GetInfo() as HammerInfo).damage;

        this.itemDef.enchantments.ForEach((ench) =>
        {
            EnchantmentLevel levelInfo = ench.GetLevelInfo();
            levelInfo.bonuses.ForEach((bonus) =>
            {
                ApplyBonus(bonus);
            });
        });
    }

    public void ApplyBonus(Bonus bonus)
    {
        // Percentage bonuses are taken from base damage, not the running total, so they add rather
        // than compound: base 20 with +10% and +5 fixed gives 20 + 2 + 5 = 27 in either order.
        float damage = (itemDef.GetInfo() as HammerInfo).damage;

        switch (bonus.type)
        {
            case Bonus.Type.DamageFixed:
                this.damage += bonus.amount;
                break;
            case Bonus.Type.DamagePer:
                this.damage += damage * (bonus.amount / 100f);
                break;
        }
    }

    public float GetDamage()
    {
        return damage;
    }

    public string GetAttackName(AttackType attackType)
    {
        switch (attackType)
        {
            case AttackType.BLAST:
                return "HeroAttackV1";
            case AttackType.SWING:
                return "HeroAttackV2";
            default:
                return string.Empty;
        }
    }
}
