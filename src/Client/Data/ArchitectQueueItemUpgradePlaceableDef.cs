/*
 * Architect queue entry for upgrading a placeable: on top of the base type it writes placeableType
 * as its enum name plus a type tag, reads it back with RockWall as the fallback, and names the
 * matching defence codex entry in its status phrase.
 */
using UnityEngine;
using Client.Data.Codex;

namespace Client.Data {
	public class ArchitectQueueItemUpgradePlaceableDef : ArchitectQueueItemDef {
		public PlaceableInfo.Type placeableType;

		public ArchitectQueueItemUpgradePlaceableDef() {
		}

		public override void PopulateFromJSON(JSONWrapper json) {
			base.PopulateFromJSON(json);

			placeableType = json.GetEnum<PlaceableInfo.Type>("placeableType", PlaceableInfo.Type.RockWall);
		}

		protected override void CreateJSON() {
			base.CreateJSON();
		
			baseJson.Put("__type", "Freezer\\data\\village\\ArchitectQueueItemUpgradePlaceableDef");
			baseJson.Put("placeableType", placeableType.ToString());
		}

		public override string GetCurrentText() {
			return "upgrading " + CodexDefences.instance.Get(placeableType) + " to level ";
		}
	}
}
