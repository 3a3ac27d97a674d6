/// <summary>
/// Lists two removal reasons. DIED is an alias of DEATH and GONE is an alias of DISTANCE.
/// </summary>
public enum RemoveAttackTargetType
{
    DEATH,
    DISTANCE,
    DIED = DEATH,
    GONE = DISTANCE
}
