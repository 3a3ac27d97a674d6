/*
 * Barracks queue entry that recruits units. It carries a list of unit groups, each with a unit and
 * an amount, and adds a "__type" tag and that list to the base entry's JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data;

namespace Client.Data {
	public class BarracksQueueItemRecruitUnitsDef : BarracksQueueItemDef {
		
		public List<UnitCollectionDef> unitCollectionDefs = new List<UnitCollectionDef>();
		public BarracksQueueItemRecruitUnitsDef () {}
		public override void PopulateFromJSON (JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			// The list is emptied before loading so that entries from an earlier load are not
			// mixed with the new ones.
			this.unitCollectionDefs.Clear();
			json.Get<UnitCollectionDef>("unitCollectionDefs", ref this.unitCollectionDefs);
		}

		protected override void CreateJSON ()
		{
			base.CreateJSON();
			// Type tag that lets a reader of this JSON rebuild the entry as this subclass.
			this.baseJson.Put("__type", "Freezer\\data\\village\\BarracksQueueItemRecruitUnitsDef");
			this.baseJson.Put("unitCollectionDefs", this.unitCollectionDefs);
		}

		public override string GetCurrentText ()
		{
			return "recruiting troops";
		}

	}
}
