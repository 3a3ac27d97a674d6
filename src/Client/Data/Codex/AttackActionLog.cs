/*
 * Records which units were used and killed and which items were used in an attack, round-tripping
 * the three lists through JSON under uU, uK and iU.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class AttackActionLog : IJSONEncodable, IJSONEntity
	{

		public List<UnitIndDef> unitsUsed = new List<UnitIndDef>();		
		public List<UnitIndDef> unitsKilled = new List<UnitIndDef>();
		public List<ItemDef> itemsUsed = new List<ItemDef>();
		
		
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			unitsUsed.Clear();
			json.Get<UnitIndDef>("uU", ref unitsUsed);
			
			unitsKilled.Clear();
			json.Get<UnitIndDef>("uK", ref unitsKilled);
			
			itemsUsed.Clear();
			json.Get<ItemDef>("iU", ref itemsUsed);
		}

		public string ConvertToJSON()
		{
			var json = new JSONWrapper();
			json.Put<UnitIndDef>("uU", unitsUsed);
			json.Put<UnitIndDef>("uK", unitsKilled);
			json.Put<ItemDef>("iU", itemsUsed);
			return json.ConvertToJSON();
		}
		
		
		
		public List<UnitIndDef> GetTroopsSummary()
		{
			// This is a new list with the same entries and order as unitsUsed, so adding to or
			// removing from the result leaves unitsUsed unchanged; each entry whose id also
			// appears in unitsKilled gets isKilled set.
			List<UnitIndDef> troops = new List<UnitIndDef>(unitsUsed);
			
			foreach (UnitIndDef t in troops)
				{
					var cT = t;
					if (unitsKilled.Exists(obj => obj.id == cT.id))
					{
						cT.isKilled = true;
					}

				}
			
			return troops;
		}
		

	}
}
