/*
 * Pet level with a time, a health value, requirements and costs. Both lists are emptied before
 * reading, so a repeat populate starts from empty lists.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class PetLevel : IJSONEntity
	{
		public int time;
		public int health;
		public List<Requirement> requirements = new List<Requirement>();
		public List<Cost> costs = new List<Cost>();

		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("t", ref time);
			json.Get("h", ref health);

			requirements.Clear();
			json.Get("r", ref requirements);

			costs.Clear();
			json.Get("c", ref costs);
		}
	}
}
