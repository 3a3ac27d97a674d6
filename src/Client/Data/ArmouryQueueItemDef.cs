/*
 * Armoury queue entry for crafting or repairing. Its type, inventory id and craft item id
 * round-trip through JSON as flat keys. GetCurrentText turns the entry into a status phrase: the
 * codex item's name for Craft, or the inventory item found by id for Repair.
 */
using UnityEngine;
using Client.Data.Codex;

namespace Client.Data {
	public class ArmouryQueueItemDef : IJSONEncodable, IJSONEntity {
		public 	Type type;
		public	int inventoryId;
		public	int craftItemId;

		public enum Type {
			Craft,
			Repair,
			/// <summary>
			/// Item is an alias with the same underlying value as Craft, so it takes the Craft
			/// branch in GetCurrentText.
			/// </summary>
			Item = Craft
		};

		public ArmouryQueueItemDef() {
		}

		public virtual void PopulateFromJSON(JSONWrapper json) {
			type = json.GetEnum<Type>("type", Type.Craft);
			json.Get("inventoryId", ref inventoryId);
			json.Get("craftItemId", ref craftItemId);
		}
	
		public virtual string ConvertToJSON() {
			JSONWrapper json = new JSONWrapper();
			json.Put("type", type.ToString());
			json.Put("inventoryId", inventoryId);
			json.Put("craftItemId", craftItemId);
			return json.ConvertToJSON();
		}

		public string GetCurrentText() {
			switch(type) {
		case Type.Craft:
			return "crafting a " + CodexItems.instance.GetItem(craftItemId).name;
		case Type.Repair:
			return "repairing your " + ClientManager.client.userData.inventory.FindItemByInventoryId(inventoryId);
		default:
			return string.Empty;
			}
		}
	}
}
