/*
 * Mage tower building that runs one enchanting job at a time, either enchanting an inventory item
 * or upgrading an owned enchantment. A job starts as a single queue entry, sets the building's
 * status to Processing with an end time shortened by the level's speed bonus, and ends through
 * CompleteProcess or CancelProcess. Each of those takes entry 0, sets the status back to Idle,
 * removes the entry and reports the change. The list of owned enchantments is loaded from JSON and
 * then topped up with every auto-add enchantment from the codex.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client.Data;
using Client.Data.Codex;

namespace Client.Data {
	public class MageTowerDef : VillageBuildingDef {
		
		/// <summary>
		/// Holds at most one entry in practice, because new jobs are only added while the list is
		/// empty; index 0 is always the active job.
		/// </summary>
		public List<MageTowerQueueItemDef> queue = new List<MageTowerQueueItemDef>();
		public List<EnchantmentDef> enchantments = new List<EnchantmentDef>();

		/// <summary>
		/// Maps each queue entry's "__type" tag to a constructor, so loading rebuilds every entry
		/// as its own subclass instead of the base class.
		/// </summary>
		private static readonly Dictionary<string, JSONWrapper.GetDefaultEntity> factorys;
		
		public MageTowerDef () {
		}

		/// <summary>
		/// Runs once before the class is first used, so the table is filled before any
		/// PopulateFromJSON call.
		/// </summary>
		static MageTowerDef ()
		{
			MageTowerDef.factorys = new Dictionary<string, JSONWrapper.GetDefaultEntity>();
			MageTowerDef.factorys.Add("Freezer\\data\\village\\MageTowerQueueItemEnchantItemDef", new JSONWrapper.GetDefaultEntity(GetMageTowerQueueItemEnchantItemDef));
			MageTowerDef.factorys.Add("Freezer\\data\\village\\MageTowerQueueItemUpgradeEnchantmentDef", new JSONWrapper.GetDefaultEntity(GetMageTowerQueueItemUpgradeEnchantmentDef));
		}
		private static MageTowerQueueItemDef GetMageTowerQueueItemEnchantItemDef ()
		{
			return new MageTowerQueueItemEnchantItemDef();
		}
		private static MageTowerQueueItemDef GetMageTowerQueueItemUpgradeEnchantmentDef ()
		{
			return new MageTowerQueueItemUpgradeEnchantmentDef();
		}

		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			this.queue.Clear();
			// GetList returns a new list that replaces the old one; the Clear above only empties
			// the list being discarded.
			this.queue = json.GetList<MageTowerQueueItemDef>("queue", MageTowerDef.factorys);
			this.enchantments.Clear();
			json.Get<EnchantmentDef>("enchantments", ref this.enchantments);
			// This runs after the owned enchantments are loaded, so the ownership check sees the
			// saved entries and only adds the ones that are missing.
			this.CheckForCodexContent();
		}

		protected override void CreateJSON()
		{
			base.CreateJSON();
			this.baseJson.Put("__type", "Freezer\\data\\village\\MageTowerDef");
			this.baseJson.Put("queue", this.queue);
			this.baseJson.Put("enchantments", this.enchantments);
		}

		/// <summary>
		/// For each codex enchantment marked isAutoAdd that has no entry with the same id, adds a
		/// new EnchantmentDef and calls OnUpdated once per addition. Owned ones are skipped, so
		/// calling this again adds nothing.
		/// </summary>
		public override void CheckForCodexContent()
		{
			CodexEnchantments.instance.GetAllEnchantments().ForEach(delegate(EnchantmentInfo enchantment) {
				if( enchantment.isAutoAdd && !this.enchantments.Exists(delegate(EnchantmentDef obj) {
					return obj.enchantmentId == enchantment.id;
				})){
					this.enchantments.Add(new EnchantmentDef(){enchantmentId = enchantment.id});
					this.OnUpdated();
				}
			});
		}

		public void EnchantItem( ItemDef itemDef, EnchantmentDef enchantmentDef, int slotId)
		{
			// Both conditions must hold. Otherwise the player is asked to finish the current
			// action, and the callback retries this call with the same arguments.
			if(this.status.type == VillageBuildingStatusDef.Type.Idle && this.queue.Count < 1){//creates an ongoing process
				TrackingManager.Track("MageTowerEnchantItem", itemDef.itemId, enchantmentDef.enchantmentId );
				TrackingManager.TrackGAEvent("Mage", "Enchant Item", itemDef.itemId + " - " + enchantmentDef.enchantmentId + " (L" + enchantmentDef.displayLevel + ")");
				TrackingManager.TrackUnity("MageTowerEnchantItem", new Dictionary<string, object>(){
					{ "itemId", itemDef.itemId},
					{ "enchantmentId", enchantmentDef.enchantmentId}
				});
				EnchantmentLevel enchantmentLevel = enchantmentDef.GetLevelInfo();
				// The costs are spent before the queue entry is built and the status changes.
				Cost.SpendCosts(ClientManager.client.userData, enchantmentLevel.enchantCosts, "Enchanting " + itemDef.GetInfo().name + " with L" + enchantmentDef.displayLevel + " " + enchantmentDef.GetInfo().name);
				MageTowerQueueItemEnchantItemDef queueItem = new MageTowerQueueItemEnchantItemDef();
				queueItem.type = MageTowerQueueItemDef.Type.EnchantItem;
				// Only enchantmentDef is set here, so enchantmentId stays 0 on entries made by
				// this method.
				queueItem.enchantmentDef = enchantmentDef;
				queueItem.inventoryId = itemDef.inventoryId;
				queueItem.slotId = slotId;
				this.queue.Add(queueItem);
				VillageBuildingStatusDef.Type oldStatus = this.status.type;
				this.status.type = VillageBuildingStatusDef.Type.Processing;
				// The end time is the server-adjusted current time plus the shortened time. For
				// example, enchantTime 100 with a bonus of 0.15 gives 85 seconds.
				this.status.end = ClientManager.client.serverAdjustedUTC.AddSeconds(this.GetEnchantItemProcessTime(enchantmentLevel.enchantTime));
				// Stores a separate list holding the level's cost entries.
				this.status.initCosts = new List<Cost>(enchantmentLevel.enchantCosts);
				this.DoStatusChange(new VillageBuildingStatusChange(){
					buildingDef = this,
					newStatus = this.status.type,
					oldStatus = oldStatus,
					message = "Enchanting " + itemDef.GetInfo().name + " with level " + enchantmentDef.displayLevel + " " + enchantmentDef.GetInfo().name
				});
			}else{
				this.AskFinishCurrentAction(delegate() {
					this.EnchantItem(itemDef, enchantmentDef, slotId);
				});
			}
		}

		/// <summary>
		/// Returns true when the upgrade starts and false when it is deferred to the
		/// finish-current-action prompt. Only an empty queue is required here; the status is not
		/// checked.
		/// </summary>
		public bool UpgradeEnchantment(EnchantmentDef enchantmentDef)
		{
			if(this.queue.Count < 1)//creates an ongoing process
			{  
				MageTowerQueueItemUpgradeEnchantmentDef queueItem = new MageTowerQueueItemUpgradeEnchantmentDef();
				queueItem.type = MageTowerQueueItemDef.Type.UpgradeEnchantment;
				queueItem.enchantmentId = enchantmentDef.enchantmentId;
				this.queue.Add(queueItem);
				VillageBuildingStatusDef.Type oldStatus = this.status.type;
				this.status.type = VillageBuildingStatusDef.Type.Processing;
				// Duration and costs come from the enchantment's next level, not its current one.
				this.status.end = ClientManager.client.serverAdjustedUTC.AddSeconds(this.GetUpgradeEnchantmentProcessTime(enchantmentDef.GetNextLevelInfo().time));
				this.status.initCosts = new List<Cost>(enchantmentDef.GetNextLevelInfo().costs);
				this.DoStatusChange(new VillageBuildingStatusChange(){
					buildingDef = this,
					newStatus = this.status.type,
					oldStatus = oldStatus,
					message = "Starting upgrade of " + enchantmentDef.GetInfo().name + " to level " + enchantmentDef
				});
				return true;
			}
			else{
				this.AskFinishCurrentAction(delegate() {
					this.UpgradeEnchantment(enchantmentDef);
				});
				return false;
			}
		}

		/// <summary>
		/// Computes time minus time × enchantSpeedBonus, rounded to an int. For example, 100
		/// seconds with a bonus of 0.15 gives 85, and a bonus of 0 leaves the time unchanged.
		/// </summary>
		public int GetEnchantItemProcessTime( int time)
		{
			return Mathf.RoundToInt(time-((float)time)*((MageTowerLevel)this.GetLevelInfo()).enchantSpeedBonus);
		}

		/// <summary>
		/// Uses the same reduction as GetEnchantItemProcessTime.
		/// </summary>
		public int GetUpgradeEnchantmentProcessTime( int time)
		{
			return Mathf.RoundToInt(time-((float)time)*((MageTowerLevel)this.GetLevelInfo()).enchantSpeedBonus);
		}

		/// <summary>
		/// Returns null when the tower owns no enchantment with that id.
		/// </summary>
		public EnchantmentDef GetEnchantmentById( int enchantmentId)
		{
			return this.enchantments.Find(delegate(EnchantmentDef obj) {
				return obj.enchantmentId == enchantmentId;
			});
		}
		/// <summary>
		/// Keeps owned enchantments whose codex info lists the given item type.
		/// </summary>
		public List<EnchantmentDef> GetEnchantmentsByItemType( ItemInfo.Type type)
		{
			return this.enchantments.FindAll(delegate(EnchantmentDef obj) {
				return obj.GetInfo().itemTypes.Exists(delegate(ItemInfo.Type obj2) {
					return obj2 == type;
				});
			});		
		}

		/// <summary>
		/// Applies the same item-type filter, then keeps only the enchantments whose IsUnlocked is
		/// true.
		/// </summary>
		public List<EnchantmentDef> GetUnlockedEnchantmentsByItemType( ItemInfo.Type type)
		{
			return this.enchantments.FindAll(delegate(EnchantmentDef obj) {
				return obj.GetInfo().itemTypes.Exists(delegate(ItemInfo.Type obj2) {
					return obj2 == type;
				});
			}).FindAll( delegate(EnchantmentDef obj3) {
				return obj3.IsUnlocked();
			});	
		}

		/// <summary>
		/// Cancels only when the active job is enchanting this exact inventory item, matched by
		/// inventoryId; other items and upgrade jobs are left running.
		/// </summary>
		public void CheckRemoveItem( ItemDef itemDef)
		{
			if( this.status.type == VillageBuildingStatusDef.Type.Processing && this.queue.Count > 0 && this.queue[0].type == MageTowerQueueItemDef.Type.EnchantItem && (this.queue[0] as MageTowerQueueItemEnchantItemDef).inventoryId == itemDef.inventoryId){
				this.CancelProcess();
			}
		}

		protected override void CompleteProcess()
		{
			// With an empty queue there is nothing to apply, and the status is left as it is.
			if(this.queue.Count == 0)//no item to complete
			{
				return;
			}
			MageTowerQueueItemDef currentQueueItem = this.queue[0];
			VillageBuildingStatusDef.Type oldStatus = this.status.type;
			switch( currentQueueItem.type)
			{
				case MageTowerQueueItemDef.Type.EnchantItem:
					ItemDef itemDef = ClientManager.client.userData.inventory.FindItemByInventoryId(( currentQueueItem as MageTowerQueueItemEnchantItemDef).inventoryId);
					// Reports one EnchantItem event for this item's id to mission progress before
					// the enchantment is attached at the stored slot.
					ClientManager.client.userData.missions.ProgressOnRequirementEvent(  Requirement.Type.EnchantItem, string.Empty, itemDef.itemId, 1);
					itemDef.AddEnchantmentAt(( currentQueueItem as MageTowerQueueItemEnchantItemDef).enchantmentDef, ( currentQueueItem as MageTowerQueueItemEnchantItemDef).slotId);
					// Status is set and the entry removed before DoStatusChange, so anything
					// reacting to the change sees the building already idle with an empty queue.
					this.status.type = VillageBuildingStatusDef.Type.Idle;
					this.queue.RemoveAt(0);
					this.DoStatusChange(new VillageBuildingStatusChange(){
						buildingDef = this,
						newStatus = this.status.type,
						oldStatus = oldStatus,
					},new GameNotification(){ //optional notification
						message = itemDef.GetInfo().name + " enchanted!",
						item = itemDef,
						type = GameNotification.Type.Item,
					});
					break;
				case MageTowerQueueItemDef.Type.UpgradeEnchantment:
					EnchantmentDef enchantmentDef = this.GetEnchantmentById(( currentQueueItem as MageTowerQueueItemUpgradeEnchantmentDef).enchantmentId);
					// Upgrades the tower's own entry, found by id, not a copy stored in the queue.
					enchantmentDef.Upgrade();
					this.status.type = VillageBuildingStatusDef.Type.Idle;
					this.queue.RemoveAt(0);
					this.DoStatusChange(new VillageBuildingStatusChange(){
						buildingDef = this,
						newStatus = this.status.type,
						oldStatus = oldStatus,
					},new GameNotification(){ //optional notification
						message = enchantmentDef.GetInfo().name + " Enchantment upgraded!",
						enchantment = enchantmentDef,
						type = GameNotification.Type.Enchantment,
					});
					break;
			}

		}
		/// <summary>
		/// Drops the active entry without applying it. The message is built from the inventory item
		/// or the codex enchantment, depending on the job type.
		/// </summary>
		protected override void CancelProcess()
		{
			if(this.queue.Count == 0)//no item to cancel
			{
				return;
			}
			MageTowerQueueItemDef currentQueueItem = this.queue[0];
			switch( currentQueueItem.type)
			{
			case MageTowerQueueItemDef.Type.EnchantItem:
				VillageBuildingStatusDef.Type oldStatus = this.status.type;
				this.status.type = VillageBuildingStatusDef.Type.Idle;
				this.queue.RemoveAt(0);
				this.DoStatusChange(new VillageBuildingStatusChange(){
				buildingDef = this,
				newStatus = this.status.type,
				oldStatus = oldStatus,
				message = "Enchanting of " + ClientManager.client.userData.inventory.FindItemByInventoryId(( currentQueueItem as MageTowerQueueItemEnchantItemDef).inventoryId).GetInfo().name + " cancelled"
				});
				break;
			case MageTowerQueueItemDef.Type.UpgradeEnchantment:
				VillageBuildingStatusDef.Type oldStatus2 = this.status.type;
				this.status.type = VillageBuildingStatusDef.Type.Idle;
				this.queue.RemoveAt(0);
				this.DoStatusChange(new VillageBuildingStatusChange(){
					buildingDef = this,
					newStatus = this.status.type,
					oldStatus = oldStatus2,
					message = "Upgrading of " + CodexEnchantments.instance.GetEnchantment((currentQueueItem as MageTowerQueueItemUpgradeEnchantmentDef).enchantmentId).name+ " enchantment cancelled"
				});
				break;
			}
		}

		/// <summary>
		/// Only ids that the codex knows are added. The new entry is appended without checking
		/// whether it is already owned, and a notification is posted only when isNotify is set.
		/// </summary>
		public void DiscoverEnchantment(int enchantmentId, bool isNotify)
		{
			if(CodexEnchantments.instance.GetEnchantment(enchantmentId) != null){
				EnchantmentDef enchantment = new EnchantmentDef(){enchantmentId = enchantmentId};

				this.enchantments.Add(enchantment);

				if(isNotify){
					GameNotificationManager.instance.AddNotification(new GameNotification()
	                {
						type = GameNotification.Type.Enchantment,
	                    enchantment = enchantment,
	                    message = enchantment.GetInfo().name + " Enchantment discovered!",
	                    date = MongoDate.NowUTC
	                }); 
				}
				this.OnUpdated();
			}
		}
		public bool HasEnchantment( int enchantmentId )
		{
			return this.enchantments.Exists(delegate(EnchantmentDef obj) {
				return obj.enchantmentId == enchantmentId;
			});
		}



		/// <summary>
		/// Describes the active job while Processing with a non-empty queue; any other case falls
		/// through to the base text.
		/// </summary>
		public override string GetFinishNowText()
		{
			if(base.status.type == VillageBuildingStatusDef.Type.Processing){
				if(this.queue.Count > 0){
					switch(this.queue[0].type)
					{
						case MageTowerQueueItemDef.Type.UpgradeEnchantment:
							EnchantmentDef enchantmentDef = this.GetEnchantmentById(( this.queue[0] as MageTowerQueueItemUpgradeEnchantmentDef).enchantmentId);
							return "Your mage is busy upgrading the " + enchantmentDef.GetInfo().name + " enchantment";
						case MageTowerQueueItemDef.Type.EnchantItem:
							MageTowerQueueItemEnchantItemDef queueItem = this.queue[0] as MageTowerQueueItemEnchantItemDef;
							ItemDef itemDef = ClientManager.client.userData.inventory.FindItemByInventoryId(queueItem.inventoryId);
							EnchantmentDef enchantmentDef2;
							// A positive enchantmentId, which only comes from loaded JSON, is
							// looked up among the tower's owned enchantments. Entries made by
							// EnchantItem keep 0 and use the enchantmentDef they embed.
							if(queueItem.enchantmentId > 0){
								enchantmentDef2 = this.GetEnchantmentById((this.queue[0] as MageTowerQueueItemEnchantItemDef).enchantmentId);
							}else{
								enchantmentDef2 = (this.queue[0] as MageTowerQueueItemEnchantItemDef).enchantmentDef;			
							}

							EnchantmentInfo enchantmentInfo = enchantmentDef2.GetInfo();
							// Returns an empty string when the codex has no info for the
							// enchantment.
							if(enchantmentInfo != null){
								return "Your mage is busy enchanting your " + itemDef.GetInfo().name + " with a Level " + enchantmentDef2.displayLevel + " " + enchantmentInfo.name+" enchantment.";
							}else{
								return string.Empty;
							}
					}
				}
			}
			return base.GetFinishNowText();
		}
		
		/// <summary>
		/// Uses the same job lookup as GetFinishNowText, with a longer sentence.
		/// </summary>
		public override string GetVerboseStatusText()
		{
			if(base.status.type == VillageBuildingStatusDef.Type.Processing){
				if(this.queue.Count > 0){
					switch(this.queue[0].type)
					{
						case MageTowerQueueItemDef.Type.UpgradeEnchantment:
							EnchantmentDef enchantmentDef = this.GetEnchantmentById(( this.queue[0] as MageTowerQueueItemUpgradeEnchantmentDef).enchantmentId);
							// Shows the level being reached: displayLevel 3 shows "to level 4".
							return "upgrading " + enchantmentDef.GetInfo().name + " to level " + (enchantmentDef.displayLevel+1);
						case MageTowerQueueItemDef.Type.EnchantItem:
							MageTowerQueueItemEnchantItemDef queueItem = this.queue[0] as MageTowerQueueItemEnchantItemDef;
							ItemDef itemDef = ClientManager.client.userData.inventory.FindItemByInventoryId(queueItem.inventoryId);
							EnchantmentDef enchantmentDef2;
							if(queueItem.enchantmentId > 0){
								enchantmentDef2 = this.GetEnchantmentById((this.queue[0] as MageTowerQueueItemEnchantItemDef).enchantmentId);
							}else{
								enchantmentDef2 = (this.queue[0] as MageTowerQueueItemEnchantItemDef).enchantmentDef;			
							}
							
							EnchantmentInfo enchantmentInfo = enchantmentDef2.GetInfo();
							return "enchanting " + itemDef.GetInfo().name + " with a Level " + enchantmentDef2.displayLevel + " " + enchantmentInfo.name+" enchantment.";
					}
				}
			}
			return base.GetVerboseStatusText();
		}

		/// <summary>
		/// Short status line built the same way as the verbose one. It returns an empty string when
		/// the enchantment has no codex info.
		/// </summary>
		public override string GetStatusText()
		{
			if(base.status.type == VillageBuildingStatusDef.Type.Processing){
				if(this.queue.Count > 0){
					switch(this.queue[0].type)
					{
						case MageTowerQueueItemDef.Type.UpgradeEnchantment:
							EnchantmentDef enchantmentDef = this.GetEnchantmentById(( this.queue[0] as MageTowerQueueItemUpgradeEnchantmentDef).enchantmentId);
							return "upgrading " + enchantmentDef.GetInfo().name + " to level " + (enchantmentDef.displayLevel+1);
						case MageTowerQueueItemDef.Type.EnchantItem:
							MageTowerQueueItemEnchantItemDef queueItem = this.queue[0] as MageTowerQueueItemEnchantItemDef;
							ItemDef itemDef = ClientManager.client.userData.inventory.FindItemByInventoryId(queueItem.inventoryId);
							EnchantmentDef enchantmentDef2;
							if(queueItem.enchantmentId > 0){
								enchantmentDef2 = this.GetEnchantmentById((this.queue[0] as MageTowerQueueItemEnchantItemDef).enchantmentId);
							}else{
								enchantmentDef2 = (this.queue[0] as MageTowerQueueItemEnchantItemDef).enchantmentDef;			
							}

							EnchantmentInfo enchantmentInfo = enchantmentDef2.GetInfo();
							if(enchantmentInfo != null){
								return "enchanting " + itemDef.GetInfo().name + " with level " + enchantmentDef2.displayLevel + " " + enchantmentInfo.name;
							}else{
								return string.Empty;
							}
					}
				}
			}
			return base.GetStatusText();
		}

		/// <summary>
		/// Returns the time unchanged, with no speed bonus applied.
		/// </summary>
		public int GetProcessTime( int time)
		{
			return time;
		}
	}
}
