/*
 * Per-object team identity: Populate copies type, faction and colours from a TeamInfo and keeps
 * that TeamInfo; AttentionTrigger compares type to tell opponents apart.
 */
using UnityEngine;

public class Team : MonoBehaviour
{
    public TeamType type;
    public FactionType faction;

    public Color colour1, colour2, hairColour;

    public TeamInfo teamInfo { get; private set; }

    public void Populate(TeamInfo teamProps)
    {
        teamInfo = teamProps;
        this.type = teamProps.type;
        this.faction = teamProps.faction;
        this.colour1 = teamProps.colour1;
        this.colour2 = teamProps.colour2;
        this.hairColour = teamProps.hairColour;
    }
}
