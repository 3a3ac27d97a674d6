/*
 * Plain data holder whose fields Team.Populate copies onto a Team.
 */
using UnityEngine;

public class TeamInfo
{
    public TeamType type;
    public FactionType faction;
    public Color colour1, colour2, hairColour;
}
