/*
 * Holds the armoury's saved state: a list of known item blueprints and a crafting queue, both read
 * from and written to JSON alongside the base building data. CraftItem spends the item's costs,
 * replaces the queue with one craft entry and moves the building to Processing with an end time
 * shortened by the level bonus. CompleteProcess and CancelProcess later act on queue[0] and return
 * the building to Idle. While Processing, the text methods describe queue[0] and otherwise defer
 * to the base building.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data.Codex;

namespace Client.Data {
	public class ArmouryDef : VillageBuildingDef {
		/// <summary>
		/// Only index 0 is ever read, and CraftItem clears the list before adding, so crafting
		/// leaves at most one entry.
		/// </summary>
		public 	List<ArmouryQueueItemDef> queue = new List<ArmouryQueueItemDef>();
		/// <summary>
		/// Blueprint ids the smith knows; DiscoverItem never adds an id that is already present.
		/// </summary>
		public 	List<KnownItemDef> items = new List<KnownItemDef>();

		private Client.Data.Codex.ItemInfo queueActionItemInfo;

		public ArmouryDef () {
		}

		public override void PopulateFromJSON(JSONWrapper json) {
			base.PopulateFromJSON(json);

			// Each list is emptied before reading, so entries from an earlier population do not
			// survive next to whatever Get adds.
			queue.Clear();
			json.Get <ArmouryQueueItemDef>("queue", ref queue);

			items.Clear();
			json.Get <KnownItemDef>("items", ref items);
		}
	
		protected override void CreateJSON() {
			base.CreateJSON();
		
			// The type tag is written after the base fields and stored in the same JSON object as
			// queue and items.
			baseJson.Put("__type", "Freezer\\data\\village\\ArmouryDef");
			baseJson.Put("queue", queue);
			baseJson.Put("items", items);
		}

		override public void CheckForCodexContent() {
		}

		/// <summary>
		/// Does nothing if the id is already known; otherwise it records the id, optionally posts a
		/// notification and then calls OnUpdated.
		/// </summary>
		public void DiscoverItem(int itemId, bool isNotify) {
			List<KnownItemDef> objs = items.FindAll(
				delegate(KnownItemDef obj) {
					return obj.id == itemId;
				}
			);
			if(objs.Count > 0)
				return;
			
			KnownItemDef knownItemDef = new KnownItemDef();
			knownItemDef.id = itemId;
			items.Add(knownItemDef);
			
			ItemInfo info = CodexItems.instance.GetItem(itemId);

			ItemDef newItem = new ItemDef();
			newItem.itemId = itemId;

			// Only the notification depends on isNotify; the new blueprint is recorded and
			// OnUpdated runs either way.
			if(isNotify)
			GameNotificationManager.instance.AddNotification(new GameNotification(){
				type = GameNotification.Type.Item,
				date = MongoDate.NowUTC,
				item = newItem,
				message = "Gained blueprint for crafting " + info.name
			});
			
			OnUpdated();
		}
		
		public List<KnownItemDef> GetKnownItems() {
			return items;
		}
		
		public bool DoesKnow(int id) {
			List<KnownItemDef> objs = items.FindAll(
				delegate(KnownItemDef obj) {
					return obj.id == id;
				}
			);
			
			return objs.Count > 0;
		}
		
		/// <summary>
		/// Crafting starts only from Idle. In any other state the player is asked to finish the
		/// current action, and the callback calls CraftItem again with the same item.
		/// </summary>
		public void CraftItem(ItemInfo itemInfo) {
			if(status.type == VillageBuildingStatusDef.Type.Idle) {
				// Costs are spent before the queue and status change.
				Cost.SpendCosts(ClientManager.client.userData, itemInfo.costs, "Crafting of " + itemInfo.name);
				
				queue.Clear();
				
				ArmouryQueueItemDef queueItem = new ArmouryQueueItemDef();
				queueItem.type = ArmouryQueueItemDef.Type.Craft;
				queueItem.craftItemId = itemInfo.id;
				queue.Add(queueItem);
				
				// The previous status is kept so the change event can report both the old and the
				// new state.
				VillageBuildingStatusDef.Type oldStatus = status.type;
				status.type = VillageBuildingStatusDef.Type.Processing;
				status.end = ClientManager.client.serverAdjustedUTC.AddSeconds(GetProcessTime(itemInfo.time));
				// A separate copy of the cost list is stored, so later changes to status.initCosts
				// do not alter itemInfo.costs.
				status.initCosts = new List<Client.Data.Codex.Cost> (itemInfo.costs);
				
				DoStatusChange(new VillageBuildingStatusChange() {
					buildingDef = this,
					newStatus = status.type,
					oldStatus =  oldStatus,
					message = "Crafting of a " + GetInfo().name + " started!"
				});
			} else {
				AskFinishCurrentAction(
					delegate() {
						CraftItem(itemInfo);
					}
				);
			}
		}
		
		/// <summary>
		/// The bonus is a fraction of the time removed: time 100 with bonus 0.25 gives 100 - 25 =
		/// 75 seconds, and bonus 0.333 gives 66.7, rounded to 67. The level info must be an
		/// ArmouryLevel, or the cast yields null.
		/// </summary>
		public int GetProcessTime(int time) {
			return Mathf.RoundToInt(time - time * (GetLevelInfo() as ArmouryLevel).buildSpeedBonus);
		}
		
		override protected void CompleteProcess() {
			// With an empty queue there is nothing to complete and the status is left unchanged.
			if(queue.Count == 0)
				return;
			
			ArmouryQueueItemDef queueItem = queue[0];
			ItemDef item;
			VillageBuildingStatusDef.Type oldStatus;
			
			switch(queueItem.type) {
		case ArmouryQueueItemDef.Type.Craft:
			item = new ItemDef();
			item.itemId = queueItem.craftItemId;
			item.amount = 1;
			// If the inventory cannot take the item, the status stays Processing and the entry
			// stays queued, so completion can be tried again later; GetFinishedText reports the
			// full inventory in that state.
			if(ClientManager.client.userData.inventory.CanAddItem(item)) {
				ClientManager.client.userData.inventory.AddItem(item);	
						
				oldStatus = status.type;
				status.type = VillageBuildingStatusDef.Type.Idle;

				DoStatusChange(new VillageBuildingStatusChange() {
					buildingDef = this,
					newStatus = status.type,
					oldStatus = oldStatus
							}, new GameNotification() {
							message = CodexItems.instance.GetItem(queueItem.craftItemId).name + " crafted!",
					item = item,
					type = GameNotification.Type.Item
						});
						
				// The entry is removed only after a successful add and status change.
				queue.RemoveAt(0);
			}
			break;
			}
		}
		
		override protected void CancelProcess() {
			if(queue.Count == 0)
				return;
			
			ArmouryQueueItemDef queueItem = queue[0];
			VillageBuildingStatusDef.Type oldStatus;
			
			switch(queueItem.type) {
		case ArmouryQueueItemDef.Type.Craft:
			oldStatus = status.type;
			status.type = VillageBuildingStatusDef.Type.Idle;
			// Cancelling removes the entry and returns to Idle without any inventory check.
			queue.RemoveAt(0);
					
			DoStatusChange(new VillageBuildingStatusChange() {
					buildingDef = this,
					newStatus = status.type,
					oldStatus = oldStatus,
					message = "Crafting of " + CodexItems.instance.GetItem(queueItem.craftItemId).name + " cancelled"
			});
			break;
			}
		}
		
		/// <summary>
		/// Only Craft and Repair entries get custom text; for Repair, the item is looked up in the
		/// inventory by its inventoryId rather than by item id.
		/// </summary>
		override public string GetFinishNowText() {
			switch(status.type) {
		case VillageBuildingStatusDef.Type.Processing:
			if(queue.Count > 0) {
				switch(queue[0].type) {
						case ArmouryQueueItemDef.Type.Craft:
							ItemInfo info = CodexItems.instance.GetItem(queue[0].craftItemId);
							return "Your smith is busy crafting a " + info.name;
						case ArmouryQueueItemDef.Type.Repair:
							ItemDef item = ClientManager.client.userData.inventory.FindItemByInventoryId(queue[0].inventoryId);
							return "Your smith is busy repairing your " + item.GetInfo().name;
				}
			}
			break;
			}
			return base.GetFinishNowText();
		}
		
		override public string GetVerboseStatusText() {
			switch(status.type) {
		case VillageBuildingStatusDef.Type.Processing:
			if(queue.Count > 0) {
				switch(queue[0].type) {
						case ArmouryQueueItemDef.Type.Craft:
							ItemInfo info = CodexItems.instance.GetItem(queue[0].craftItemId);
							return "crafting " + info.name;
						case ArmouryQueueItemDef.Type.Repair:
							ItemDef item = ClientManager.client.userData.inventory.FindItemByInventoryId(queue[0].inventoryId);
							return "repairing " + item.GetInfo().name;
				}
			}
			break;
			}
			return base.GetVerboseStatusText();
		}
		
		override public string GetStatusText() {
			switch(status.type) {
		case VillageBuildingStatusDef.Type.Processing:
			if(queue.Count > 0) {
				switch(queue[0].type) {
						case ArmouryQueueItemDef.Type.Craft:
							ItemInfo info = CodexItems.instance.GetItem(queue[0].craftItemId);
							return "crafting " + info.name;
						case ArmouryQueueItemDef.Type.Repair:
							ItemDef item = ClientManager.client.userData.inventory.FindItemByInventoryId(queue[0].inventoryId);
							return "repairing " + item.GetInfo().name;
				}
			}
			break;
			}
			return base.GetStatusText();
		}
		
		override public string GetFinishedText() {
			switch(status.type) {
		case VillageBuildingStatusDef.Type.Processing:
			if(queue.Count > 0) {
				switch(queue[0].type) {
						case ArmouryQueueItemDef.Type.Craft:
							ItemInfo info = CodexItems.instance.GetItem(queue[0].craftItemId);
							// This mirrors the CanAddItem check in CompleteProcess, so the message
							// appears exactly when completion would be refused.
							if(!ClientManager.client.userData.inventory.CanAddItem(new ItemDef(){itemId = info.id, amount = 1})) {
									return "Can't complete,\ninventory is full!";
							}
							break;
				}
			}
			break;
			}
			return base.GetFinishedText();
		}
		
		// We get new items on all levels, these it the ones which our smith can craft on the next level, without any other requirements  
		public List<ItemDef> GetNewItemFromCurrentLevel() {
			// Candidates are the recorded blueprints plus every armour and weapon flagged known in
			// the codex, so one item can appear in both sources.
			List <ItemDef> newItems = new List<ItemDef>();
			List <ItemInfo> possibleItems = new List<ItemInfo>();
			
			//Items alredy known
			foreach (KnownItemDef smithKnowItem in items) {
				//ItemsInfo
				ItemInfo item = CodexItems.instance.GetItem(smithKnowItem.id);
				possibleItems.Add(item);
			}
			//Armors, easible bye dafualt
			possibleItems.AddRange(CodexItems.instance.GetItemsByType(ItemInfo.Type.Armour).FindAll(
				delegate(ItemInfo item) {
					bool knowItem = true;
					return item.known == knowItem;
				}
			));
			//Weapons, easible bye dafualt
			possibleItems.AddRange(CodexItems.instance.GetItemsByType(ItemInfo.Type.Weapon).FindAll(
				delegate(ItemInfo item) {
					bool knowItem = true;
					return item.known == knowItem;
				}
			));
			
			foreach (ItemInfo possibleItem in possibleItems) {
				Requirement reqToForge = possibleItem.craftRequirements.Find(
					delegate(Requirement obj) {
							return obj.type == Requirement.Type.BuildingLevel && obj.targetId == Client.Data.Codex.VillageBuildingIDs.ARMOURY;
					}
				);
				// ItemInfo can be forged only in SmithsForge X alevel using X level as a requirement
				if(reqToForge != null && reqToForge.amount == level) {
					ItemDef itemDef = new ItemDef();
					itemDef.itemId = possibleItem.id;
					newItems.Add(itemDef);
				}
			}
			
			return newItems;
		}
	}
}
