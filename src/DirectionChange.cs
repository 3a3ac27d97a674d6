/// <summary>
/// Lists direction values. NONE comes first, so a default-initialised value is NONE.
/// </summary>
public enum DirectionChange
{
    NONE,
    UP,
    DOWN,
    LEFT,
    RIGHT
}
