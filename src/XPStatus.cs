/*
 * Holds an XP total with the previous, current and next XPLevel and a progress percent.
 */
using Client.Data.Codex;

public struct XPStatus
{
    public int xp;

    public XPLevel previousLevel;

    public XPLevel currentLevel;

    public XPLevel nextLevel;

    public float percent;
}
