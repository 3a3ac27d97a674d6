/*
 * A boost reference: boostId plus the inherited level, saved after the BasicDef fields; the level
 * helpers read the levels list of the BoostInfo found in CodexBoosts.
 */
using Client.Data.Codex;

namespace Client.Data
{
	public class BoostDef : BasicDef
	{
		public int boostId;

		protected override void CreateJSON()
		{
			base.CreateJSON ();
			
			baseJson.Put("boostId", boostId);
		}

		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON (json);
			
			json.Get("boostId", ref boostId);
			
		}

		public BoostInfo GetInfo()
		{
			return CodexBoosts.instance.GetBoost(boostId);
		}

		public BoostLevel GetLevelInfo()
		{
			return GetInfo().levels[level];
		}

		public bool HasNextLevel()
		{
			return level + 1 < GetInfo().levels.Count;
		}

		public BoostLevel GetNextLevelInfo()
		{
			BoostInfo info = GetInfo();
			if (level >= info.levels.Count - 1)
				return null;
			return info.levels[level + 1];
		}

		public bool IsUnlocked()
		{
			// Any level above 0 counts as unlocked; at level 0, the level-0 requirements are
			// checked against the current user's data.
			return level > 0 || Requirement.HasRequirements(ClientManager.client.userData, GetLevelInfo().requirements);
		}

		public BoostDef Clone()
		{
			return new BoostDef()
			{
				level = level,
				boostId = boostId
			};
		}

	}
}
