public enum RemoveAttackTargetType
{
    DEATH,
    DISTANCE
}
