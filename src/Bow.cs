/*
 * A bow weapon with rate and range values and one fixed attack name.
 */
using Client;
using UnityEngine;

public class Bow : Weapon
{
    public float rate;
    public float range;

    public string GetAttackName()
    {
        return "BowAttack";
    }
}
