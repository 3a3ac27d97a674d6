/*
 * Architect queue entry for a boost upgrade: on top of the base type it stores boostId under "id"
 * plus a type tag, and builds its status phrase from the boost codex entry for that id.
 */
using UnityEngine;
using Client.Data.Codex;

namespace Client.Data {
	public class ArchitectQueueItemUpgradeBoostDef : ArchitectQueueItemDef {
		public int boostId;

		public ArchitectQueueItemUpgradeBoostDef() {
		}

		public override void PopulateFromJSON(JSONWrapper json) {
			base.PopulateFromJSON (json);
		
			json.Get("id", ref boostId);
		}

		protected override void CreateJSON() {
			base.CreateJSON();
		
			baseJson.Put("__type", "Freezer\\data\\village\\ArchitectQueueItemUpgradeBoostDef");
			baseJson.Put("id", boostId);
		}

		public override string GetCurrentText() {
			return "upgrading " + CodexBoosts.instance.GetBoost(boostId) + " to level ";
		}
	}
}
