/*
 * Bonuses granted by this ally, read from JSON into private fields. Other code can only read them
 * through the getters, never set them. The three speed and capacity bonuses are floats and the
 * extra builder count is an int.
 */
namespace Client.Data.Codex
{
	public class LorianAlly : IJSONEntity
	{
		private float mineSpeedBonus;
		private float mineCapacityBonus;
		private float villageSpeedBonus;
		private int additionalBuilders;

		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("mSB", ref mineSpeedBonus);
			json.Get("mCB", ref mineCapacityBonus);
			json.Get("vSB", ref villageSpeedBonus);
			json.Get("aB", ref additionalBuilders);
		}

		public float GetMineSpeedBonus()
		{
			return mineSpeedBonus;
		}

		public float GetMineCapacityBonus()
		{
			return mineCapacityBonus;
		}

		public float GetVillageSpeedBonus()
		{
			return villageSpeedBonus;
		}

		public int GetAdditionalBuilders()
		{
			return additionalBuilders;
		}
	}
}
