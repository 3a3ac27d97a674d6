/*
 * The base staff has an empty Init that subclasses override to apply team settings. It maps each
 * attack type to a casting animation name and returns an empty string for any other value.
 */
using UnityEngine;
using Client.Data.Codex;
using Client;

public class Staff : Weapon
{
    public enum AttackType
    {
        CAST,
        AOE
    }

    public Transform staffBase;
    public StaffInfo info;

    public virtual void Init(Team team)
    {
    }

    public string GetAttackName(AttackType attackType)
    {
        switch (attackType)
        {
            case AttackType.CAST:
                return "MageCastingV1";
            case AttackType.AOE:
                return "MageCastingV2";
            default:
                return string.Empty;
        }
    }
}
