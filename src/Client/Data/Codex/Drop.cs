/*
 * Holds one entry of a drop table, an item id with a weight and a minimum and maximum amount, read
 * from the short keys "id", "w", "mi" and "ma".
 */
namespace Client.Data.Codex
{
	public class Drop : IJSONEntity
	{
		public int itemId;
		public int weight;
		public int minAmount;
		public int maxAmount;

		public Drop()
		{
		}

		public void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("id", ref itemId);
			json.Get("w", ref weight);
			json.Get("mi", ref minAmount);
			json.Get("ma", ref maxAmount);
		}
	}
}
