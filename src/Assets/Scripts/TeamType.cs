public enum TeamType
{
    ATTACK,
    DEFENCE
}
