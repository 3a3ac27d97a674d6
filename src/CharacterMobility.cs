/// <summary>
/// Lists the mobility values. IMMOBILE is an alias of STATIC, so the two compare equal.
/// </summary>
public enum CharacterMobility
{
    MOBILE,
    NESTED,
    STATIC,
    IMMOBILE = STATIC
}
