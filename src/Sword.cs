/*
 * Works out sword damage and maps attack types to animation names. Init stores the item, reads
 * base damage from its sword info, then replays every bonus of each enchantment's level info
 * through ApplyBonus; GetDamage returns the total. Each attack type has a main and an alternate
 * animation name, and unmapped values give an empty string.
 */
using System;
using UnityEngine;
using Client.Data.Codex;
using Client.Data;

public class Sword : Weapon
{
    public enum AttackType
    {
        SWIPE,
        CROSS,
        THRUST
    }

    public Transform strikePosition;
    public Transform heroOffset;
    public GameObject strikeEffect;

    public ItemDef itemDef;

    protected float damage;

    public void Init(ItemDef itemDef)
    {
        this.itemDef = itemDef;
        this.damage = (this.itemDef.GetInfo() as SwordInfo).damage;

        // Damage is reset to base just before the bonuses are replayed, so calling Init again does
        // not apply the enchantments twice.
        this.itemDef.enchantments.ForEach((ench) =>
        {
            Client.Data.Codex.EnchantmentLevel levelInfo = ench.GetLevelInfo();
            levelInfo.bonuses.ForEach((bonus) =>
            {
                ApplyBonus(bonus);
            });
        });
    }

    public void ApplyBonus(Bonus bonus)
    {
        // Percentage bonuses use base damage, not the running total: base 30 with two +10% bonuses
        // gives 30 + 3 + 3 = 36, not 36.3.
        float damage = (itemDef.GetInfo() as SwordInfo).damage;

        // Bonus types other than the fixed and percentage damage types leave damage unchanged.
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
            case AttackType.SWIPE:
                return "RHandAttackV1";
            case AttackType.CROSS:
                return "RHandAttackV2";
            case AttackType.THRUST:
                return "RHandAttackV3";
            default:
                return string.Empty;
        }
    }

    public string GetAlternateAttackName(AttackType attackType)
    {
        switch (attackType)
        {
            case AttackType.SWIPE:
                return "RHandAttackV1Alt";
            case AttackType.CROSS:
                return "RHandAttackV2Alt";
            case AttackType.THRUST:
                return "RHandAttackV3Alt";
            default:
                return string.Empty;
        }
    }
}
