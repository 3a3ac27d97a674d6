/*
 * Describes an armour set: its id, name, description, set bonuses and the int ids of its items,
 * loaded from JSON with each list emptied first.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class ArmourSetInfo : IJSONEntity
	{
		public int id;
		public string name;
		public string description;
		public List<Bonus> bonuses = new List<Bonus>();
		public List<int> items = new List<int>();
		
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("_id", ref id);
			json.Get("n", ref name);
			json.Get("d", ref description);
			bonuses.Clear();
			json.Get<Bonus>("b", ref bonuses);
			items.Clear();
			json.Get("i", ref items);
		}
	}
}
