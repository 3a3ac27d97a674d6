/*
 * Codex entry for a buff, holding its id, name, length, bonuses, requirements and costs, loaded
 * from JSON with each list emptied before reading; BuffDef.GetInfo finds it by buffId.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class BuffInfo : IJSONEntity
	{
		
		public int id;
		public string name;
		public int length;
		public List<Bonus> bonuses = new List<Bonus>();
		public List< Requirement> requirements = new List< Requirement>();
		public List<Cost> costs = new List<Cost>();

		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			
			json.Get("id", ref id);
			json.Get("n", ref name);
			json.Get("l", ref length);
			bonuses.Clear();
			json.Get<Bonus>("b", ref bonuses);
			requirements.Clear();
			json.Get< Requirement>("r", ref requirements);
			costs.Clear();
			json.Get<Cost>("c", ref costs);
			
		}


		public string GetLabel()
		{
			return name;
		}

		public static string GetIconSprite(int id)
		{
			// Every id, 1600 or any other, returns the same "icon_xp" sprite.
			switch (id)
			{
				case 1600:
				default:
					return "icon_xp";
			}
		}

	}
}
