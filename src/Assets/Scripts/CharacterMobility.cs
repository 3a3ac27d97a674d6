public enum CharacterMobility
{
    MOBILE,
    NESTED,
    STATIC
}
