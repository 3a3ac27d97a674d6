/*
 * Base architect queue entry that writes its type to JSON and reads it back, with UpgradePlaceable
 * as the fallback. ConvertToJSON makes a fresh baseJson and then calls the CreateJSON hook, so
 * subclasses override CreateJSON and call base first to add their own keys.
 */
using UnityEngine;
using Client.Data.Codex;

namespace Client.Data {
	public class ArchitectQueueItemDef : IJSONEncodable, IJSONEntity {
		
		public enum Type {
			UpgradePlaceable,
			UpgradeBoost
		}

		public ArchitectQueueItemDef.Type type;
		protected JSONWrapper baseJson;

		public ArchitectQueueItemDef() {
		}

		public virtual void PopulateFromJSON(JSONWrapper json) {
			type = json.GetEnum<ArchitectQueueItemDef.Type>("type", ArchitectQueueItemDef.Type.UpgradePlaceable);
		}
	
		public virtual string ConvertToJSON() {
			baseJson = new JSONWrapper();
			CreateJSON();
			return baseJson.ConvertToJSON();
		}

		protected virtual void CreateJSON() {
			baseJson.Put("type", type.ToString());
		}

		public virtual string GetCurrentText() {
			return string.Empty;
		}
	}
}
