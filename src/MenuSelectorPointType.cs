/// <summary>
/// Lists selector point types. ASAP is an alias of BOTH, and both have the value zero.
/// </summary>
public enum MenuSelectorPointType
{
    BOTH,
    LEFT,
    RIGHT,
    NONE,
    ASAP = BOTH
}
