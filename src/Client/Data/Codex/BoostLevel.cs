/*
 * One level of a boost: time, description, credits, requirements, costs and bonuses read from
 * JSON; BoostDef.IsUnlocked checks the level-0 requirements against the user's data.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class BoostLevel : IJSONEntity
	{

		public int time;
		public string description;
		public int credits;
		public List< Requirement> requirements = new List< Requirement>();
		public List<Cost> costs = new List<Cost>();
		public List<Bonus> bonuses = new List<Bonus>();

		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("t", ref time);
			json.Get("d", ref description);
			json.Get< Requirement>("r", ref requirements);
			json.Get<Cost>("c", ref costs);
			json.Get<Bonus>("b", ref bonuses);
			json.Get("cr", ref credits);
		}

	}
}
