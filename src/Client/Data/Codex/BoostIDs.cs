/*
 * Named integer ids for the health and damage boosts, 1500 and 1501.
 */
namespace Client.Data.Codex
{
	public class BoostIDs
	{
		public const int HEALTH_BOOST = 1500;
		public const int DAMAGE_BOOST = 1501;
	}
}
