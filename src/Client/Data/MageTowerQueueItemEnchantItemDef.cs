/*
 * Queue entry for enchanting one inventory item. It records the item's inventoryId, the target
 * slot and the enchantment to attach. The enchantment is kept both as an id and as an embedded
 * EnchantmentDef, and MageTowerDef reads the id only when it is positive.
 */
using UnityEngine;
using Client.Data;

namespace Client.Data {
	public class MageTowerQueueItemEnchantItemDef : MageTowerQueueItemDef {
		
		public int inventoryId;
		/// <summary>
		/// Stays 0 unless it is loaded from JSON.
		/// </summary>
		public int enchantmentId;
		public int slotId;
		/// <summary>
		/// Starts as an empty EnchantmentDef, so it is not null before loading.
		/// </summary>
		public EnchantmentDef enchantmentDef = new EnchantmentDef();
	
		public MageTowerQueueItemEnchantItemDef ()
		{
			
		}

		public override void PopulateFromJSON (JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			json.Get("inventoryId", ref this.inventoryId);
			json.Get("enchantmentId", ref this.enchantmentId);
			json.Get("slotId", ref this.slotId);
			json.Get<EnchantmentDef>("enchantmentDef", ref this.enchantmentDef);
		}

		protected override void CreateJSON ()
		{
			base.CreateJSON();
			this.baseJson.Put("__type", "Freezer\\data\\village\\MageTowerQueueItemEnchantItemDef");
			this.baseJson.Put("inventoryId", this.inventoryId);
			this.baseJson.Put("enchantmentId", this.enchantmentId);
			this.baseJson.Put("slotId", this.slotId);
			this.baseJson.Put("enchantmentDef", this.enchantmentDef);
		}

		public override string GetCurrentText ()
		{
			// Looks the item up in the player's inventory by inventoryId and adds the
			// enchantment's display level to the text.
			return "enchanting your " + ClientManager.client.userData.inventory.FindItemByInventoryId(this.inventoryId) + " with Level " + this.enchantmentDef.displayLevel + " " + this.enchantmentDef.GetInfo();
		}
	}
}
