/*
 * Named integer constants giving the ids of two specific enchantments.
 */
namespace Client.Data.Codex
{
	public class EnchantmentIDs
	{
		public const int HEALTH_BOOST = 1300;
		public const int DAMAGE_BOOST = 1301;
	}
}
