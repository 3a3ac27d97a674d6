/// <summary>
/// Lists team sides. OFFENCE is an alias of ATTACK, and both have the value zero.
/// </summary>
public enum TeamType
{
    ATTACK,
    DEFENCE,
    OFFENCE = ATTACK
}
