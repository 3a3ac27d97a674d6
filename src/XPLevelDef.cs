/*
 * Plain data holder pairing a level id with its attack rank and pips.
 */
using Client.Data.Codex;

public class XPLevelDef
{
    public int id;    
    public AttackRankLevel attackRank;    
    public int pips;
}
