/*
 * Barracks queue entry that upgrades one kind of unit. It stores the unit type as its name and
 * restores it with Soldier as the fallback.
 */
using UnityEngine;
using System;
using Client.Data;
using Client.Data.Codex;

namespace Client.Data {
	public class BarracksQueueItemUpgradeUnitDef : BarracksQueueItemDef {
		
		public UnitInfo.Type unitType;
		public BarracksQueueItemUpgradeUnitDef () {}
		public override void PopulateFromJSON (JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			// A missing or unreadable "unitType" falls back to Soldier.
			this.unitType = json.GetEnum<UnitInfo.Type>("unitType", UnitInfo.Type.Soldier);
		}

		protected override void CreateJSON ()
		{
			base.CreateJSON();
			// Type tag that lets the entry be rebuilt as this subclass.
			this.baseJson.Put("__type", "Freezer\\data\\village\\BarracksQueueItemUpgradeUnitDef");
			this.baseJson.Put("unitType", this.unitType.ToString());
		}

		public override string GetCurrentText ()
		{
			return "upgrading troop";
		}

	}
}
