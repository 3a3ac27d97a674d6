/// <summary>
/// Lists five game modes. EDIT is zero, so it is the default.
/// </summary>
public enum GameMode
{
    EDIT,
    GAME,
    REPLAY,
    CORRUPTED,
    CAMP_RAID
}
