/*
 * Holds the barracks work queue and drives recruiting and unit upgrades through the building
 * status. RecruitUnit and UpgradeUnit add queue entries, spend costs, set status to Processing
 * with an end time and report the change through DoStatusChange. CompleteProcess then settles the
 * head entry, either one recruited unit per call or an upgrade of every eligible troop of a type,
 * and CancelProcess drops it. The queue, notification id and troop id counter round-trip through
 * JSON, and a static factory table picks each queue entry's subclass.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data.Codex;

namespace Client.Data {
	public class BarracksDef : VillageBuildingDef {
		/// <summary>
		/// Only queue[0] is completed, cancelled or described, but RecruitUnit can merge into the
		/// first RecruitUnits entry found anywhere in the list.
		/// </summary>
		public 	List<BarracksQueueItemDef> queue = new List<BarracksQueueItemDef>();
		/// <summary>
		/// Maps the type tag stored with each queue entry to a constructor, so GetList can rebuild
		/// the right subclass. It is shared by all instances and filled once in the static
		/// constructor.
		/// </summary>
		private static Dictionary<string, JSONWrapper.GetDefaultEntity> factorys;
		/// <summary>
		/// Id of the pending troops-ready local notification, kept so it can be cancelled later;
		/// saved under bNI.
		/// </summary>
		private int	barracksNotificationId;
		/// <summary>
		/// Last troop id handed out, saved under cTI; both id generators pre-increment it, so a
		/// counter at 0 yields 1 first.
		/// </summary>
		public int currentTroopId;

		static BarracksDef () {
			factorys = new Dictionary<string, JSONWrapper.GetDefaultEntity>();
			factorys.Add("Freezer\\data\\village\\BarracksQueueItemRecruitUnitsDef", delegate() {return new BarracksQueueItemRecruitUnitsDef();});
			factorys.Add("Freezer\\data\\village\\BarracksQueueItemUpgradeUnitDef", delegate() {return new BarracksQueueItemUpgradeUnitDef();});
		}
		
		/// <summary>
		/// Base fields load first, and CheckForCodexContent runs only after the queue and counters
		/// are set.
		/// </summary>
		public override void PopulateFromJSON(JSONWrapper json) {
			base.PopulateFromJSON(json);

			queue = json.GetList<BarracksQueueItemDef>("queue", factorys);
			json.Get("bNI", ref barracksNotificationId);
			json.Get("cTI", ref currentTroopId);

			CheckForCodexContent();
		}

		/// <summary>
		/// Base keys are written first, then the type tag and this class's fields; the key names
		/// must match those read in PopulateFromJSON.
		/// </summary>
		protected override void CreateJSON() {
			base.CreateJSON();

			baseJson.Put("__type", "Freezer\\data\\village\\BarracksDef");
			baseJson.Put("queue", queue);
			baseJson.Put("bNI", barracksNotificationId);
			baseJson.Put("cTI", currentTroopId);
		}

		override public void CheckForCodexContent() {
		}
		
		/// <summary>
		/// Recruiting is allowed when the building is idle, or when the head entry is already a
		/// recruit job so units stack onto it. Any other state asks the player to finish the
		/// current action, and the whole call is retried afterwards.
		/// </summary>
		public void RecruitUnit(Client.Data.UnitStateDef unitStateDef) {
			bool isRecruitable = true;
			if(status.type != VillageBuildingStatusDef.Type.Idle) {
				isRecruitable = false;
				if(status.type  == VillageBuildingStatusDef.Type.Processing && queue.Count > 0 &&  queue[0].type == BarracksQueueItemDef.Type.RecruitUnits)
					isRecruitable = true;
			}

			if(isRecruitable) {
				//Track
				int unitLevel = unitStateDef.level;
				
				TrackingManager.Track("BarracksRecruitUnit", unitStateDef.unitType.ToString());
				TrackingManager.TrackGAEvent("Troops", "Recruit", unitStateDef.unitType.ToString(), unitStateDef.level);
		
				string eventName = "BarracksRecruitUnit";
				Dictionary<string, object> eventParams = new Dictionary<string, object>();
				eventParams.Add("type", unitStateDef.unitType.ToString());
				TrackingManager.TrackUnity(eventName, eventParams);

				// Captured before the switch to Processing so that DoStatusChange can report the
				// transition.
				VillageBuildingStatusDef.Type oldStatus = status.type;
				
				status.type = VillageBuildingStatusDef.Type.Processing;
				
				// The notification is cancelled on every recruit; a new one is scheduled below
				// only when a fresh queue entry is created.
				LocalNotifications.CancelLocalNotification(barracksNotificationId);
				
				// Merging into an existing job matches on unit type only, so a type already queued
				// keeps its first level and just gains amount; for example, two queued of a type
				// plus one more gives amount 3.
				if(queue.Count > 0) {
					BarracksQueueItemRecruitUnitsDef recruitUnitsQueueItem = queue.Find(
						delegate(BarracksQueueItemDef obj) {
							return obj.type == BarracksQueueItemDef.Type.RecruitUnits;
						}
						
						) as BarracksQueueItemRecruitUnitsDef;
					if(recruitUnitsQueueItem != null) {
						UnitCollectionDef unitCollectionDef = recruitUnitsQueueItem.unitCollectionDefs.Find(
							delegate(UnitCollectionDef obj) {
								return obj.unitDef.type == unitStateDef.unitType;
							}
						);
						
						if(unitCollectionDef != null) {
							unitCollectionDef.amount++;
						} else {
							unitCollectionDef = new UnitCollectionDef();
							unitCollectionDef.unitDef = new UnitDef();
							unitCollectionDef.unitDef.type = unitStateDef.unitType;
							unitCollectionDef.unitDef.level = unitStateDef.level;
							unitCollectionDef.amount = 1;
							recruitUnitsQueueItem.unitCollectionDefs.Add(unitCollectionDef);
						}
					}
				} else {
					// With an empty queue a new job starts, and its timer covers only this first
					// unit; later units' time is added in CompleteProcess.
					UnitCollectionDef unitCollectionDef = new UnitCollectionDef();
					unitCollectionDef.unitDef = new UnitDef();
					unitCollectionDef.unitDef.type = unitStateDef.unitType;
					unitCollectionDef.unitDef.level = unitStateDef.level;
					unitCollectionDef.amount = 1;
					List<UnitCollectionDef> col = new List<UnitCollectionDef>();
					col.Add(unitCollectionDef);
					BarracksQueueItemRecruitUnitsDef recruitUnitsQueueItem = new BarracksQueueItemRecruitUnitsDef();
					recruitUnitsQueueItem.unitCollectionDefs = col;
					queue.Add(recruitUnitsQueueItem);
					
					// The end time is the server-adjusted clock now plus the first unit's recruit
					// time, and initCosts gets its own copy of that unit's cost list.
					int time = GetRecruitTime(unitStateDef.GetLevelInfo().recruitTime);
					status.end = ClientManager.client.serverAdjustedUTC.AddSeconds(time);
					status.initCosts = new List<Client.Data.Codex.Cost>( unitStateDef.GetLevelInfo().recruitCosts);
					
					barracksNotificationId = LocalNotifications.AddLocalNotification(
						LocalNotifications.LocalNotificationType.TROOPS, 
						time, 
						"Troops recruited!"
						);
				}
				GlobalSoundManager.instance.PlayOneShotById( "recruit", 0.6f );

				// Costs are spent in both branches, after the queue has changed, once for every
				// unit added.
				Cost.SpendCosts(
					ClientManager.client.userData, 
					unitStateDef.GetLevelInfo().recruitCosts, 
					"Recruiting of Level " + unitStateDef.displayLevel +" "+ unitStateDef.unitType.ToString()
				);
				DoStatusChange(new VillageBuildingStatusChange() {
					buildingDef = this,
					newStatus = status.type,
					oldStatus = oldStatus
				});
			} else {
				// The retry callback calls RecruitUnit again, so the state check runs anew at that
				// point.
				AskFinishCurrentAction(
					delegate() {
						RecruitUnit(unitStateDef);
					}
				);
			}
		}
	
		/// <summary>
		/// Pre-increments, so with the counter at 0 the first id returned is 1.
		/// </summary>
		public int GenerateNextUnitId() {
			this.currentTroopId++;

			return currentTroopId;
		}
		
		/// <summary>
		/// Shares the counter with GenerateNextUnitId, so ids from either method stay distinct;
		/// OnUpdated is raised because the counter changed.
		/// </summary>
		public UnitIndDef GenerateUnit(UnitInfo.Type type, int level) {
			UnitIndDef newUnit = new UnitIndDef ();
			newUnit.type = type;
			newUnit.level = level;
			this.currentTroopId++;
			newUnit.id = this.currentTroopId;
			newUnit.name = TroopNameGenerator.GenerateName ();
			OnUpdated();
			return newUnit;
		}
	
		//returns sum of units in barracks being recruited
		public int GetTotalRecruitingUnits() {
			int totalUnits = 0;
			// Only the head entry counts: collection amounts of 3 and 2 give 5, while an empty
			// queue or a head UpgradeUnit entry gives 0.
			if(queue.Count > 0 && queue[0].type == BarracksQueueItemDef.Type.RecruitUnits)
				(queue[0] as BarracksQueueItemRecruitUnitsDef).unitCollectionDefs.ForEach(
				delegate(UnitCollectionDef obj) {
					totalUnits += obj.amount;
				}
				);
			return totalUnits;
		}
		
		/// <summary>
		/// An upgrade starts only when the queue is empty, whatever the status, and its costs are
		/// spent up front. Returns false when the player is asked to finish the current action
		/// instead; the result of the retried call is not passed back.
		/// </summary>
		public bool UpgradeUnit(Client.Data.UnitStateDef unitStateDef) {

			if(queue.Count < 1) {
				Cost.SpendCosts(
					ClientManager.client.userData,
					unitStateDef.GetNextLevelInfo().costs,
					"Upgrading " + unitStateDef.GetInfo().name
				);

				BarracksQueueItemUpgradeUnitDef queueItem = new BarracksQueueItemUpgradeUnitDef();
				queueItem.type = BarracksQueueItemDef.Type.UpgradeUnit;
				queueItem.unitType = unitStateDef.unitType;
				queue.Add(queueItem);
	
				VillageBuildingStatusDef.Type oldStatus = status.type;
				status.type = VillageBuildingStatusDef.Type.Processing;
				// Unlike recruiting, the timer uses the next level's time and costs, because the
				// whole unit type is upgraded in one job.
				status.end = ClientManager.client.serverAdjustedUTC.AddSeconds(unitStateDef.GetNextLevelInfo().time);
				status.initCosts = new List<Client.Data.Codex.Cost>( unitStateDef.GetNextLevelInfo().costs);
				
				DoStatusChange(new VillageBuildingStatusChange() {
					buildingDef = this,
					newStatus = status.type,
					oldStatus = oldStatus
				}, new GameNotification() {
					message = "Starting upgrade of " + unitStateDef.GetInfo().name + " to Level " + (unitStateDef.displayLevel + 1),
					type = GameNotification.Type.Item
				});
				return true;
			} else {
				AskFinishCurrentAction(
					delegate() {
						UpgradeUnit(unitStateDef);
					}
				);
				return false;
			}
		}
	
		/// <summary>
		/// Returns its input unchanged; every recruit time in this class passes through it.
		/// </summary>
		public int GetRecruitTime(int time) {
			return time;
		}

		/// <summary>
		/// Builds one state per codex unit, each at its current level, fresh on every call.
		/// </summary>
		public List<UnitStateDef> GetUnitStates() {
			List<UnitStateDef> unitStateDefs = new List<UnitStateDef>();
			foreach (UnitInfo info in CodexUnits.instance.GetAllUnits()) {
				unitStateDefs.Add(new UnitStateDef() { unitType = info.type, level = info.GetCurrentLevel() });
			}
			return unitStateDefs;
		}
		
		public UnitStateDef GetUnitState(Client.Data.Codex.UnitInfo.Type type) {
			UnitStateDef unitStateDef = new UnitStateDef() { unitType = type, level = CodexUnits.instance.Get(type).GetCurrentLevel() };
			return unitStateDef;
		}
		
		/// <summary>
		/// Settles the head entry only. Each call yields one recruited unit, so a collection with
		/// amount 3 needs three completions.
		/// </summary>
		override protected void CompleteProcess() {
			if(queue.Count == 0)
				return;
			
			TrainingCampDef trainingCamp = ClientManager.client.userData.village.GetTrainingCamp();
			BarracksQueueItemDef queueItem = queue [0];
			
			switch (queueItem.type) {
				case BarracksQueueItemDef.Type.RecruitUnits:
					if((queueItem as BarracksQueueItemRecruitUnitsDef).unitCollectionDefs.Count == 0)
						return;
					
					// Units come out in collection order, starting with the first collection.
					UnitCollectionDef unitCollectionDef = (queueItem as BarracksQueueItemRecruitUnitsDef).unitCollectionDefs[0];
					UnitIndDef newUnit = GenerateUnit (unitCollectionDef.unitDef.type, unitCollectionDef.unitDef.level);
					trainingCamp.AddTroop (newUnit);
					ClientManager.client.userData.missions.ProgressOnRequirementEvent (
						Client.Data.Codex.Requirement.Type.RecruitUnit,
						newUnit.type.ToString (),
						newUnit.level,
						1
					);
					// Champions also report a separate event keyed by their generated name.
					if (newUnit.type == UnitInfo.Type.Champion) {
						ClientManager.client.userData.missions.ProgressOnRequirementEvent (
							Client.Data.Codex.Requirement.Type.RecruitChampionCalled, 
							newUnit.name,
							0,
							1
						);
					}
					
					// A collection that reaches 0 is removed, and an entry with no collections
					// left is dequeued below.
					unitCollectionDef.amount--;
					if(unitCollectionDef.amount == 0)
						(queueItem as BarracksQueueItemRecruitUnitsDef).unitCollectionDefs.Remove(unitCollectionDef);
					
					VillageBuildingStatusDef.Type oldStatus = status.type;
					
					// The last unit is done: dequeue the entry and go Idle.
					if((queueItem as BarracksQueueItemRecruitUnitsDef).unitCollectionDefs.Count == 0) {
						queue.RemoveAt(0);
						status.type = VillageBuildingStatusDef.Type.Idle;
						
						DoStatusChange(new VillageBuildingStatusChange() {
							buildingDef = this,
							newStatus = status.type,
							oldStatus = oldStatus
						}, new GameNotification() {
							message = CodexUnits.instance.Get(newUnit.type).name + " recruited!",
							type = GameNotification.Type.Item,
							item = new ItemDef() {
								itemId = UnitInfo.GetItemIdByType(newUnit.type),
								damage = newUnit.displayLevel
							}
						});
					} else {
						// More units remain, so status stays Processing and the end moves forward
						// from the previous end, not from now, by the next unit's recruit time; an
						// end of T with a 30 s recruit time becomes T plus 30 s.
						UnitDef nextUnit = (queue[0] as BarracksQueueItemRecruitUnitsDef).unitCollectionDefs[0].unitDef;
						// levels is indexed directly by the unit's level value.
						UnitLevel level = CodexUnits.instance.Get(nextUnit.type).levels[nextUnit.level];
						status.end = status.end.AddSeconds(GetRecruitTime(level.recruitTime));
						status.initCosts = new List<Client.Data.Codex.Cost>( level.recruitCosts);
						
						DoStatusChange(new VillageBuildingStatusChange() {
							buildingDef = this,
							newStatus = status.type,
							oldStatus = oldStatus
						}, new GameNotification() {
							message = CodexUnits.instance.Get(newUnit.type).name + " recruited!",
							type = GameNotification.Type.Item,
							item = new ItemDef() {
								itemId = UnitInfo.GetItemIdByType(newUnit.type),
								damage = newUnit.displayLevel
							}
						});

					}
					
					// The pending notification is cancelled on each completion, and no new one is
					// scheduled here.
					LocalNotifications.CancelLocalNotification(barracksNotificationId);
					break;
				
				case BarracksQueueItemDef.Type.UpgradeUnit:
					UnitInfo.Type unitType = (queueItem as BarracksQueueItemUpgradeUnitDef).unitType;
					// Every training-camp troop of this type that has a next level is upgraded;
					// troops with no next level are left as they are.
					trainingCamp.GetTroops().FindAll(obj => obj.type == unitType && obj.HasNextLevel()).ForEach(obj => obj.Upgrade());
					
					VillageBuildingStatusDef.Type oldUpgradeStatus = status.type;
					queue.RemoveAt(0);
					status.type = VillageBuildingStatusDef.Type.Idle;
					
					DoStatusChange(new VillageBuildingStatusChange() {
						buildingDef = this,
						newStatus = status.type,
						oldStatus = oldUpgradeStatus
					}, new GameNotification() {
						message = CodexUnits.instance.Get(unitType).name + " upgraded!",
						type = GameNotification.Type.Item
					});
					break;
			}
		}
		
		/// <summary>
		/// Removes only the head entry and sets Idle; the two cases differ only in their message.
		/// </summary>
		override protected void CancelProcess() {
			if(queue.Count == 0)
				return;
			
			BarracksQueueItemDef queueItem = queue [0];
			// If the head type matches neither case, nothing changes and no status change is sent.
			VillageBuildingStatusDef.Type oldStatus = VillageBuildingStatusDef.Type.Idle;
			
			switch (queueItem.type) {
				case BarracksQueueItemDef.Type.RecruitUnits:
					oldStatus = status.type;
					status.type = VillageBuildingStatusDef.Type.Idle;
					queue.RemoveAt(0);
					DoStatusChange(new VillageBuildingStatusChange() {
						buildingDef = this,
						newStatus = status.type,
						oldStatus = oldStatus,
						message = "recruiting units cancelled"
					});
					break;
				
				case BarracksQueueItemDef.Type.UpgradeUnit:
					oldStatus = status.type;
					status.type = VillageBuildingStatusDef.Type.Idle;
					queue.RemoveAt(0);
					DoStatusChange(new VillageBuildingStatusChange() {
						buildingDef = this,
						newStatus = status.type,
						oldStatus = oldStatus,
						message = "upgrading troop cancelled"
					});
					break;
			}
		}
		
		/// <summary>
		/// Describes the head entry while Processing; other states, an empty queue or other entry
		/// types fall through to the base text.
		/// </summary>
		override public string GetFinishNowText() {
			switch(status.type) {
				case VillageBuildingStatusDef.Type.Processing:
					if(queue.Count > 0) {
						switch(queue[0].type) {
							case BarracksQueueItemDef.Type.RecruitUnits:
								return "Your lieutenant is busy recruiting troops";
							case BarracksQueueItemDef.Type.UpgradeUnit:
							
								// The target level is the current display level plus one, looked
								// up in GetUnitStates by unit type.
								return "Your lieutenant is busy upgrading " + CodexUnits.instance.Get((queue[0] as BarracksQueueItemUpgradeUnitDef).unitType).name +
								" to Level " + 
								(GetUnitStates().Find(
									delegate(UnitStateDef obj) {
										return obj.unitType == (queue[0] as BarracksQueueItemUpgradeUnitDef).unitType;
									}
								).displayLevel + 1);
						}
					}
					break;
			}
			return base.GetFinishNowText();
		}
		
		/// <summary>
		/// Gives the same text as GetStatusText for a processing head entry, and otherwise returns
		/// base GetStatusText.
		/// </summary>
		override public string GetVerboseStatusText() {
			switch(status.type) {
				case VillageBuildingStatusDef.Type.Processing:
					if(queue.Count > 0) {
						switch(queue[0].type) {
							case BarracksQueueItemDef.Type.RecruitUnits:
								string msg = string.Empty;
								List<UnitCollectionDef> collectionDefs = (queue[0] as BarracksQueueItemRecruitUnitsDef).unitCollectionDefs;
								if(collectionDefs.Count > 1) {
									msg = "troops";
								} else {
									collectionDefs.ForEach(
										delegate(UnitCollectionDef obj) {
											msg += (msg.Length > 0 ? ", " : string.Empty) + obj.amount + " " + CodexUnits.instance.Get(obj.unitDef.type).name + (obj.amount > 1 ? "s" : string.Empty);
										}
									);
								}
								return "recruiting " + msg;
							case BarracksQueueItemDef.Type.UpgradeUnit:
								UnitInfo.Type unitType = (queue[0] as BarracksQueueItemUpgradeUnitDef).unitType;
								UnitStateDef unitState = GetUnitStates().Find(
									delegate(UnitStateDef obj) {
										return obj.unitType == unitType;
									}
								);
								return "upgrading " + CodexUnits.instance.Get((queue[0] as BarracksQueueItemUpgradeUnitDef).unitType).name +
								" to Level " + 
									(unitState.displayLevel + 1);
						}
					}
					break;
			}
			return base.GetStatusText();
		}
		
		override public string GetStatusText() {
			switch(status.type) {
				case VillageBuildingStatusDef.Type.Processing:
					if(queue.Count > 0) {
						switch(queue[0].type) {
							case BarracksQueueItemDef.Type.RecruitUnits:
								string msg = string.Empty;
								List<UnitCollectionDef> collectionDefs = (queue[0] as BarracksQueueItemRecruitUnitsDef).unitCollectionDefs;
								// More than one collection reads as "recruiting troops". A single
								// collection of amount 2 of a unit named Guard reads "recruiting 2
								// Guards", and amount 1 drops the s.
								if(collectionDefs.Count > 1) {
									msg = "troops";
								} else {
									collectionDefs.ForEach(
										delegate(UnitCollectionDef obj) {
											msg += (msg.Length > 0 ? ", " : string.Empty) + obj.amount + " " + CodexUnits.instance.Get(obj.unitDef.type).name + (obj.amount > 1 ? "s" : string.Empty);
										}
									);
								}
								return "recruiting " + msg;
							case BarracksQueueItemDef.Type.UpgradeUnit:
								UnitInfo.Type unitType = (queue[0] as BarracksQueueItemUpgradeUnitDef).unitType;
								UnitStateDef unitState = GetUnitStates().Find(
									delegate(UnitStateDef obj) {
										return obj.unitType == unitType;
									}
								);
								// The target level is the display level plus one, taken from a
								// fresh GetUnitStates lookup.
								return "upgrading " + CodexUnits.instance.Get((queue[0] as BarracksQueueItemUpgradeUnitDef).unitType).name +
								" to Level " + 
									(unitState.displayLevel + 1);
						}
					}
					break;
			}
			// Any other state, an empty queue or an unknown head type uses the base status text.
			return base.GetStatusText();
		}
	}
}
