/*
 * Team subtype that sets its type to DEFENCE at Awake; a later Populate can overwrite it.
 */
using UnityEngine;

public class TeamDefence : Team
{
    void Awake()
    {
        type = TeamType.DEFENCE;
    }
}
