public enum FactionType
{
    NORMAL,
    CORRUPTED
}
