/*
 * Turns trigger entries into sighted targets for the attacker passed to Init, which must run
 * before the first entry because attacker is read there. A collider tagged Target on a different
 * team type is added, unless it is hero-only or this is a melee trigger and the target's hex is
 * not walkable.
 */
using UnityEngine;

public class AttentionTrigger : MonoBehaviour
{
    public Attacker.AttackType attackType;

    private Attacker attacker;

    public void Init(Attacker attacker)
    {
        this.attacker = attacker;
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.CompareTag("Target"))
        {
            Team otherTeam = col.gameObject.GetComponent<Team>();

            if (otherTeam.type != attacker.team.type)
            {
                Attackable otherAttackable = col.gameObject.GetComponent<Attackable>();

                if (!otherAttackable.isHeroOnly)
                {
                    // Melee triggers skip targets whose hex position has walkable 0; targets
                    // without a hexEntity are never filtered here.
                    if (attackType == Attacker.AttackType.MELEE && otherAttackable.hexEntity != null && otherAttackable.hexEntity.definition.position.walkable == 0)
                    {
                        return;
                    }

                    attacker.AddTarget(null, otherAttackable, AddAttackType.SIGHTED);
                }
            }
        }
    }
}
