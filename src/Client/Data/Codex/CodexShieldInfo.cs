/*
 * Shield entry with a name, a length and a list of costs. The costs list is emptied before key c
 * is read, so costs from an earlier populate never remain.
 */
using System.Collections.Generic;
using Client.Data.Codex;

namespace Client.Data.Codex
{
	public class ShieldInfo : IJSONEntity
	{
		public string				name;
		public int					length	= 0;
		public List<Cost>			costs = new List<Cost>();
		
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("n", ref name);
			json.Get("l", ref length);

			costs.Clear();
			json.Get("c", ref costs);
		}
	}
}
