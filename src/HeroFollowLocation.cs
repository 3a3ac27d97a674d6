/*
 * A follow slot holding unit-type priorities and whichever attacker currently occupies it, or
 * null.
 */
using Client.Data.Codex;
using UnityEngine;

public class HeroFollowLocation : MonoBehaviour
{
    public UnitInfo.Type[] priorities;

    public Attacker occupier { get; private set; }

    public void SetOccupier(Attacker attacker)
    {
        occupier = attacker;
    }
}
