/*
 * Tracks a player's progress on one mission from the mission codex. CreateActiveRequirements
 * builds a tracker for each non-immediate completion requirement, and ProgressOnRequirementEvent
 * feeds game events into those trackers and then calls UpdateState. UpdateState moves the mission
 * between ACTIVE and READY_TO_COMPLETE by also checking costs and immediate requirements against
 * live user data. Finalise pays out the rewards and marks the mission FINALISED.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Client.Data.Codex;

namespace Client.Data {
	public class MissionDef : IJSONEncodable, IJSONEntity {
		public enum State
		{
			ACTIVE,
			READY_TO_COMPLETE,
			READY_TO_FINALISE,
			FINALISED,
			/// <summary>
			/// Pending shares ACTIVE's value, so the two names compare equal.
			/// </summary>
			Pending = ACTIVE
		}
		public int missionId;
		public MissionDef.State state;
		public List<RequirementProgressDef> activeRequirements = new List<RequirementProgressDef>();
		/// <summary>
		/// Not stored in JSON; when false, GetStatus shows NEW! for a mission that is not ready.
		/// </summary>
		public bool hasSeen = true;
		
		public MissionDef() {}
		
		public void PopulateFromJSON(JSONWrapper json) {
			json.Get<int>("id", ref this.missionId);
			this.state = json.GetEnum<MissionDef.State>("s", MissionDef.State.ACTIVE);
			this.activeRequirements.Clear();
			json.Get<RequirementProgressDef>("aR", ref this.activeRequirements);
		}
		
		public virtual string ConvertToJSON() {
			JSONWrapper json = new JSONWrapper();
			json.Put("id", this.missionId);
			json.Put("s", this.state.ToString());
			json.Put<RequirementProgressDef>("aR", this.activeRequirements);
			return json.ConvertToJSON();
		}
		
		public void CreateActiveRequirements() {
			MissionInfo info = this.GetInfo();
			foreach (Requirement req in info.completeRequirements) {
				// Immediate requirements get no tracker because UpdateState checks them directly
				// against user data. This appends without clearing, so a second call adds
				// duplicate trackers.
				if (!Requirement.IsImmediate(req)) {
					this.activeRequirements.Add(new RequirementProgressDef
					    {
						requirement = req
					});
				}
			}
		}
		
		public bool ProgressOnRequirementEvent(Requirement.Type type, string targetType, int targetId, int amount) {
			bool foundRequirement = false;
			foreach (RequirementProgressDef prog in this.activeRequirements) {
				if (prog.requirement.type == type && prog.requirement.targetType == targetType) {
					// A targetId of -1 matches any target, and every matching tracker advances,
					// not just the first: an event with targetId 7 and amount 2 adds 2 to both a
					// -1 tracker and a 7 tracker of the same type.
					if ((prog.requirement.targetId == -1) || (prog.requirement.targetId == targetId)) {
						prog.Progress(amount);
						foundRequirement = true;
					}
				}
			}
			// Runs even when no tracker matched, so the cost and immediate checks are still
			// redone.
			this.UpdateState();
			return foundRequirement;
		}
		
		public void UpdateState() {
			// Promotion needs all three: costs affordable, no tracker unmet, and every immediate
			// requirement passing.
			if (this.state == MissionDef.State.ACTIVE) {
				if (Cost.HasCosts(ClientManager.client.userData, this.GetInfo().completeCosts)) {
					if (this.activeRequirements.FindAll((RequirementProgressDef req) => !req.IsMet()).Count == 0) {
						bool immediateRequirementUnmet = false;
						foreach (Requirement req in this.GetInfo().completeRequirements) {
							if (Requirement.IsImmediate(req) && !Requirement.CheckRequirement(ClientManager.client.userData, req)) {
								immediateRequirementUnmet = true;
								break;
							}
						}
						if (!immediateRequirementUnmet) {
							this.state = MissionDef.State.READY_TO_COMPLETE;
						}
					}
				}
			} else if (this.state == MissionDef.State.READY_TO_COMPLETE) {
				// Falls back to ACTIVE if a tracker is unmet or an immediate requirement now
				// fails; costs are not rechecked here. Other states are left as they are.
				if (this.activeRequirements.FindAll((RequirementProgressDef req) => !req.IsMet()).Count > 0) {
					this.state = MissionDef.State.ACTIVE;
				} else {
					foreach (Requirement req in this.GetInfo().completeRequirements) {
						if (Requirement.IsImmediate(req) && !Requirement.CheckRequirement(ClientManager.client.userData, req)) {
							this.state = MissionDef.State.ACTIVE;
							break;
						}
					}
				}
			}
		}
		
		public bool IsReadyToAction() {
			return this.state == MissionDef.State.READY_TO_COMPLETE || this.state == MissionDef.State.READY_TO_FINALISE;
		}
		
		public void Finalise() {
			// Pays each reward item, then submits gold, crystal and XP commands only for amounts
			// above zero, and sets FINALISED last; the current state is not checked first.
			MissionInfo info = this.GetInfo();
			info.rewardItems.ForEach(delegate(ItemDef itemDef) {
				ItemDef.CollectItem(itemDef, "Collected rewards for " + info.name + " quest");
			});
			int gold = info.rewardResources.gold.GetAmount();
			int crystal = info.rewardResources.crystal.GetAmount();
			int xp = info.rewardXP;
			if (gold > 0) {
				ClientManager.client.userData.SubmitCommand(new CollectGoldCommand
				                                            {
					amount = gold,
					log = "Collected " + gold + " Gold from completing " + info.name + " quest"
				});
			}
			if (crystal > 0) {
				ClientManager.client.userData.SubmitCommand(new CollectCrystalCommand
				                                            {
					amount = crystal,
					log = "Collected " + crystal + " Crystal from completing " + info.name + " quest"
				});
			}
			if (xp > 0) {
				ClientManager.client.userData.SubmitCommand(new EarnXPCommand
				                                            {
					amount = xp,
					log = "Earned " + xp + " XP from completing " + info.name + " quest"
				});
			}
			this.state = MissionDef.State.FINALISED;
		}
		
		public string GetStatus() {
			switch (this.state) {
				case MissionDef.State.READY_TO_COMPLETE:
					// Timed missions show READY! and untimed ones COMPLETE! when ready to
					// complete.
					return this.GetInfo().IsTimed() ? "READY!" : "COMPLETE!";
				case MissionDef.State.READY_TO_FINALISE:
					return "COMPLETE!";
				default:
					if (!this.hasSeen) {
						return "NEW!";
					}
					return string.Empty;
			}
		}
		
		public MissionInfo GetInfo() {
			// Looks up the codex on every call, and UpdateState may call it several times per run.
			return CodexMissions.instance.GetMissionById(this.missionId);
		}
	}
}
