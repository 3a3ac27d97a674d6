/*
 * Describes one level of an enchantment, with its times, requirements, two cost lists and bonuses,
 * all filled from short JSON keys.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class EnchantmentLevel : IJSONEntity
	{
		public int time;
		public string description;
		public int enchantTime;
		public List<Requirement> requirements = new List<Requirement>();
		public List<Cost> costs = new List<Cost>();
		public List<Cost> enchantCosts = new List<Cost>();
		public List<Bonus> bonuses = new List<Bonus>();

		public EnchantmentLevel()
		{
		}

		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("t", ref time);
			json.Get("d", ref description);
			// Each list is emptied before its key is read, so Get fills it starting from no
			// entries rather than adding to an earlier populate.
			requirements.Clear();
			json.Get<Requirement>("r", ref requirements);
			costs.Clear();
			json.Get<Cost>("c", ref costs);
			enchantCosts.Clear();
			json.Get<Cost>("eC", ref enchantCosts);
			bonuses.Clear();
			json.Get<Bonus>("b", ref bonuses);
			json.Get("eT", ref enchantTime);
		}
	}
}
