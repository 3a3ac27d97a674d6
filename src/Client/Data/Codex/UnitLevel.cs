/*
 * Unit level that adds a recruit time and recruit costs to the base level fields. The costs list
 * is emptied before key _rC is read.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class UnitLevel : Level
	{
		public int					recruitTime				= 0;
		public List<Cost>			recruitCosts			= new List<Cost>();

		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			
			json.Get("_rT", ref recruitTime);

			recruitCosts.Clear();
			json.Get("_rC", ref recruitCosts);
		}
	}
}
