/// <summary>
/// Lists six health damage types. PHYSICAL is zero, so it is the default.
/// </summary>
public enum HealthDamageType
{
    PHYSICAL,
    MAGIC,
    CORRUPTED_MAGIC,
    FIRE,
    NATURE,
    DRAGONSTRIKE
}
