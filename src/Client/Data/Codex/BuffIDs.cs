/*
 * Named integer ids for the loot gold and mine speed buffs, 1600 and 1602.
 */
namespace Client.Data.Codex
{
	public class BuffIDs
	{
		public const int LOOT_GOLD_BONUS = 1600;
		public const int MINE_SPEED_BONUS = 1602;
	
	}
}
