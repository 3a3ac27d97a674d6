/*
 * Holds a defence XP total with the previous, current and next region defence levels and a
 * progress percent.
 */
using Client.Data.Codex;

public struct DefenceXPStatus
{
    public int xp;

    public RegionDefenceLevel previousLevel;

    public RegionDefenceLevel currentLevel;

    public RegionDefenceLevel nextLevel;

    public float percent;
}
