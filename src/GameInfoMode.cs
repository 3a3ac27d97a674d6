/// <summary>
/// Lists game info modes. STANDARD is an alias of PVE, so both have the value one.
/// </summary>
public enum GameInfoMode
{
    PVP,
    PVE,
    TEST,
    INTRO,
    CAMP_RAID,
    STANDARD = PVE
}
