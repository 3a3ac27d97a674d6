/*
 * Base record for one mage tower queue entry. It reads and writes the job kind under "type", while
 * subclasses add their fields through CreateJSON and their own "__type" tag, which MageTowerDef
 * uses to pick the subclass when loading.
 */
using UnityEngine;
using System;
using Client.Data;

namespace Client.Data {
	public class MageTowerQueueItemDef : IJSONEncodable, IJSONEntity {
		
		public MageTowerQueueItemDef.Type type;
		protected JSONWrapper baseJson;
		public MageTowerQueueItemDef () {}
		public virtual void PopulateFromJSON (JSONWrapper json)
		{
			// A missing "type" falls back to EnchantItem.
			this.type = json.GetEnum("type", MageTowerQueueItemDef.Type.EnchantItem);
		}
		public virtual string ConvertToJSON ()
		{
			// A new wrapper is needed before CreateJSON because subclasses write straight into
			// baseJson.
			this.baseJson = new JSONWrapper();
			this.CreateJSON();
			return this.baseJson.ConvertToJSON();
		}
		protected virtual void CreateJSON ()
		{
			this.baseJson.Put("type", this.type.ToString());
		}
		public virtual string GetCurrentText ()
		{
			return string.Empty;
		}
		
		public enum Type {
			EnchantItem,
			UpgradeEnchantment,
			/// <summary>
			/// Has the same value as EnchantItem, so both names are one member.
			/// </summary>
			EnchantSystem = EnchantItem,
		}
	}
}
