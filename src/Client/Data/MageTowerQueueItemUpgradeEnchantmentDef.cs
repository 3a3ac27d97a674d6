/*
 * Queue entry for upgrading an enchantment the tower owns. It stores only the enchantment's id,
 * which MageTowerDef resolves against its owned list when the job completes.
 */
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

namespace Client.Data {
	public class MageTowerQueueItemUpgradeEnchantmentDef : MageTowerQueueItemDef {
		
		public int enchantmentId;
	
		public MageTowerQueueItemUpgradeEnchantmentDef ()
		{
			
		}

		public override void PopulateFromJSON (JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			json.Get("enchantmentId", ref this.enchantmentId);
		}

		protected override void CreateJSON ()
		{
			base.CreateJSON();
			this.baseJson.Put("__type", "Freezer\\data\\village\\MageTowerQueueItemUpgradeEnchantmentDef");
			this.baseJson.Put("enchantmentId", this.enchantmentId);
		}

		public override string GetCurrentText ()
		{
			// The enchantment is fetched from the codex by id.
			return "upgrading " + CodexEnchantments.instance.GetEnchantment(this.enchantmentId) + " to level ";
		}
	}
}
