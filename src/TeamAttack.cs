/*
 * Team subtype that sets its type to ATTACK at Awake; a later Populate can overwrite it.
 */
using UnityEngine;

public class TeamAttack : Team
{
    void Awake()
    {
        type = TeamType.ATTACK;
    }
}
