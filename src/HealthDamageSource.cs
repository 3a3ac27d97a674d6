/// <summary>
/// Lists damage sources. CHARACTER is an alias of SWORD, and both have the value zero.
/// </summary>
public enum HealthDamageSource
{
    SWORD,
    ARROW,
    OTHER,
    ROOT_TRAP,
    EXPLOSION,
    TOTEM,
    POISON,
    CRYSTAL,
    CHARACTER = SWORD
}
