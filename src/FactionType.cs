/// <summary>
/// Lists faction types. FRIENDLY is an alias of NORMAL, and both have the value zero.
/// </summary>
public enum FactionType
{
    NORMAL,
    CORRUPTED,
    FRIENDLY = NORMAL
}
