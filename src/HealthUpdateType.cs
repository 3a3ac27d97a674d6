/// <summary>
/// Lists five kinds of health update. DEPLETE is zero, so it is the default.
/// </summary>
public enum HealthUpdateType
{
    DEPLETE,
    REPLENISH,
    UPDATE,
    RESET,
    BLOCK
}
