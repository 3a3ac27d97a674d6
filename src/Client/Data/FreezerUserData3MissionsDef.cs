/*
 * Keeps the player's mission and expedition progress: which mission ids are completed, which
 * missions and expeditions are active, and how many expeditions are done. Missions come from two
 * places. One is CheckForNewMissions, which scans the mission codex against the user's
 * requirements. The other is ProcessActivateMission, which applies commands. Missions leave
 * through FinaliseMission or ProcessCompleteMission. Expeditions are added by StartExpedition and
 * removed by CompleteExpedition, and RunIntervalUpdate asks the server for results of finished
 * ones. State goes to a FileKeyStore in two steps: UpdateDataStore queues a JSON snapshot, and
 * ProcessSaveStorage writes it.
 */
#define SERVER_LIVE
using System;
using System.Collections.Generic;
using Client.Data.Codex;

namespace Client.Data
{
	public class FreezerUserData3MissionsDef : ClientSyncEntityDef
	{
		/// <summary>
		/// Mission ids that have been completed. CheckForNewMissions never re-adds these, and both
		/// completion paths add an id only if it is absent, so the list holds no duplicates.
		/// </summary>
		public List<int> missionsCompleted = new List<int>();
        public List<MissionDef> activeMissions = new List<MissionDef>();
        public List<ExpeditionDef> activeExpeditions = new List<ExpeditionDef>();
        public int expeditionsCompleted;

		/// <summary>
		/// Missions added since the last CustomUpdate. CheckForNewMissions and
		/// ProcessActivateMission increment it, and CustomUpdate reads it and resets it to zero.
		/// </summary>
		private int newMissionCount;

		public event Action onMissionsUpdated;
		public event Action onCheckTriggered;

		/// <summary>
		/// JSON waiting to be written. An empty string means there is nothing to save.
		/// </summary>
		private string queueDataStore = string.Empty;
		private FileKeyStore storage;

		/// <summary>
		/// The getter reads what is already saved, or "{}" when nothing is. The setter only queues,
		/// so a read just after a write still returns the old saved value until ProcessSaveStorage
		/// runs.
		/// </summary>
		private string dataStore {
			get {
				return storage.GetValue("FreezerUserData3ServerMissions", "{}");
			}
			set {
				queueDataStore = value;
			}
		}

		/// <summary>
		/// Writes at most once per queued snapshot and then clears the queue, so repeated calls
		/// with nothing new do not touch storage.
		/// </summary>
		public void ProcessSaveStorage() {
			if(queueDataStore.Length > 0) {
				storage.SetValue("FreezerUserData3ServerMissions", queueDataStore);
				queueDataStore = string.Empty;
			}
		}
		
		public void UpdateDataStore() {
			dataStore = ConvertToJSON();
		}

		/// <summary>
		/// Must run before ProcessSaveStorage has anything queued, and before the dataStore getter
		/// is used. Until then storage is null.
		/// </summary>
		public void Init(FileKeyStore storage) {
			this.storage = storage;
		}

		/// <summary>
		/// The short keys mC, aM, aE and eC must match those written in CreateJSON, or a saved
		/// state will not load back. The lists are cleared before each read so entries from an
		/// earlier populate are not kept. expeditionsCompleted is not reset first.
		/// </summary>
		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);

			missionsCompleted.Clear();
			json.Get("mC", ref missionsCompleted);

			activeMissions.Clear();
			json.Get< MissionDef>("aM", ref activeMissions);

			activeExpeditions.Clear();
			json.Get< ExpeditionDef>("aE", ref activeExpeditions);

			json.Get("eC", ref expeditionsCompleted);
		}

		protected override void CreateJSON()
		{
			base.CreateJSON();

			baseJson.Put("mC", missionsCompleted);
			baseJson.Put< MissionDef>("aM", activeMissions);
			baseJson.Put< ExpeditionDef>("aE", activeExpeditions);
			baseJson.Put("eC", expeditionsCompleted);
		}

        /// <summary>
        /// Counts active missions whose hasSeen flag is false. It is separate from the
        /// newMissionCount field, which only tracks additions for the notification.
        /// </summary>
        public int GetNewMissionCount()
        {
            return activeMissions.FindAll(delegate (MissionDef mission) { return !mission.hasSeen; }).Count;
        }
        /// <summary>
        /// First calls UpdateState on every active mission, so readiness reflects current progress.
        /// This means a call changes mission state as well as counting it.
        /// </summary>
        public int GetMissionsReadyToComplete()
        {
            activeMissions.ForEach(delegate (MissionDef mission) 
            {
                mission.UpdateState();
            });
            return activeMissions.FindAll(delegate (MissionDef mission) {  return mission.IsReadyToAction();  }).Count;
        }

        /// <summary>
        /// For each codex mission that is active, not completed and not already active, creates a
        /// MissionDef once the user meets its activation requirements. OnChanged fires once per
        /// mission added. Example: codex has active missions 1, 2 and 3; 1 is completed and 2 is
        /// active, so only 3 is tested.
        /// </summary>
        public void CheckForNewMissions()
        {
            CodexMissions.instance.GetMissions().ForEach(delegate(MissionInfo mission)
            {
                if (mission.isActive && !missionsCompleted.Contains(mission.id))
                {
                    MissionDef def = activeMissions.Find(delegate(MissionDef obj) { return obj.missionId == mission.id; });
                    // The def == null test stops a mission that is already active from being added
                    // a second time.
                    if (def == null && Requirement.HasRequirements(ClientManager.client.userData, mission.activeRequirements))
                    {
                        def = new MissionDef()
                        {
                            missionId = mission.id
                        };

                        def.hasSeen = false;
                        // Requirements are created before the mission joins the list, so progress
                        // events can reach it right away.
                        def.CreateActiveRequirements();
                        activeMissions.Add(def);

                        newMissionCount++;
                        OnChanged();
                    }
                }
            });
        }

		public void TriggerCheck() {
			if(onCheckTriggered != null) {
				onCheckTriggered.Invoke();
			}
		}
        
        public void ProgressOnRequirementEvent(Requirement.Type type, string targetType = "", int targetId = -1, int amount = 1)
        {
            // Loops over a copy of the list. activeMissions may change during the loop, for
            // example through OnChanged subscribers, and changing a List while a foreach walks it
            // would throw.
            foreach (MissionDef mission in new List<MissionDef>(activeMissions))
            {
                // OnChanged runs once for each mission that reports progress, so one event can
                // fire several notifications.
                if (mission.ProgressOnRequirementEvent(type, targetType, targetId, amount))
                {
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Checks inventory room first. If there is none, shows an alert and returns without
        /// calling onComplete. If CanCollectItems fails, nothing changes and onComplete is not
        /// called either. Otherwise removes the mission, then calls onComplete even when the id was
        /// already recorded as completed.
        /// </summary>
        public void FinaliseMission(MissionDef missionDef, bool isIgnoreGoldCheck, bool isIgnoreItemCheck, Action onComplete)
        {
            // first check if there's enough room...
            if (!ClientManager.client.userData.inventory.CheckRoomForItems(missionDef.GetInfo().rewardItems))
            {
                WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
                {
                    title = "HOLD UP",
                    message = "You don't have enough space in your inventory to collect your rewards!",
                    but1Text = "OK",
                    but1Colour = UnityEngine.Color.white
                });

                return;
            }
            else if (ClientManager.client.userData.inventory.CanCollectItems(missionDef.GetInfo().rewardItems))
            {
                if (missionDef != null)
                {
                    activeMissions.Remove(missionDef);

                    // Finalise, the follow-up mission scan, OnChanged and tracking all run only
                    // the first time a mission id is completed.
                    if (!missionsCompleted.Contains(missionDef.missionId))
                    {
                        missionsCompleted.Add(missionDef.missionId);

                        missionDef.Finalise();
                        // Runs after the id is recorded, so the finished mission is not picked up
                        // again while missions it unlocks can appear.
                        CheckForNewMissions();

                        OnChanged();

                        // track
                        TrackingManager.Track("CompleteQuest", missionDef.missionId, missionDef.GetInfo().name);
                        TrackingManager.TrackGAEvent("Quests", "Complete", missionDef.missionId.ToString());
                        TrackingManager.TrackUnity("CompleteQuest", new Dictionary<string, object> { { "id", missionDef.missionId } });
                    }

                    if (onComplete != null) {
                        onComplete();
                    }
                }
            }
        }
        
        /// <summary>
        /// When the game settings supply a "MiniQuest" tracking item, GetIxveroItem fills raw
        /// through ref. raw then carries the expedition id and troop count. The expedition is added
        /// and a notification posted in either case.
        /// </summary>
        public void StartExpedition(ExpeditionDef expeditionDef)
        {
            IxveroItem raw = new IxveroItem();
            if (GameSettings.instance.definition.GetIxveroItem(ref raw, "MiniQuest"))
            {
                raw.intParamOne = expeditionDef.id.ToString();
                raw.stringParamOne = expeditionDef.indTroops.Count.ToString();
                Ixvero.Track(raw);
            }

            activeExpeditions.Add(expeditionDef);

            GameNotificationManager.instance.AddNotification(new GameNotification
            {
                type = GameNotification.Type.NewMission,
                date = MongoDate.NowUTC,
                message = "Mini Quest started!"
            });
            OnChanged();

        }
        /// <summary>
        /// Tries the upgrade result.deviceUpgradeCount times on the region "b" defence and counts
        /// only the attempts that return true. That count then replaces the stored value. Example:
        /// the result says 3 and two attempts succeed, so deviceUpgradeCount becomes 2.
        /// </summary>
        public void CompleteExpedition(ExpeditionDef expeditionDef)
        {

            TrackingManager.TrackAdjust("MiniQuestComplete", new Dictionary<string, string> { { "id", expeditionDef.id.ToString() } });
            int deviceUpgradeCount = 0;
            for (int i = 0; i < expeditionDef.result.deviceUpgradeCount; i++)
            {

				if(ClientManager.client.userData.defences.GetDefenceByRegion("b").UpgradeDefenceType(PlaceableInfo.Type.GateDevice)) {
					deviceUpgradeCount ++;
				}
            }

            expeditionDef.result.deviceUpgradeCount = deviceUpgradeCount;
            activeExpeditions.Remove(expeditionDef);
            
            OnChanged();
        }
        /// <summary>
        /// Returns null when no active expedition has that id.
        /// </summary>
        public ExpeditionDef GetActiveExpeditionById(int id)
        {
            return activeExpeditions.Find(named => named.id == id);

        }
        /// <summary>
        /// Picks the expeditions at or past 100% that are not waiting on a request and whose result
        /// type is None or Pending. Before sending, it marks them Pending with isGettingResult set,
        /// so later interval ticks do not send them again. The callback clears isGettingResult on
        /// every sent expedition, even on error, and the type stays Pending, so a failed request is
        /// retried on the next tick.
        /// </summary>
        private void CheckExpeditionsForCompletion()
        {
            List<ExpeditionDef> expeditionsToCheck = new List<ExpeditionDef>();

            foreach (ExpeditionDef expedition in activeExpeditions)
            {
                if (expedition.GetPercentComplete() >= 1f && !expedition.result.isGettingResult)
                {
                    if (expedition.result.type == ExpeditionResult.Type.None || expedition.result.type == ExpeditionResult.Type.Pending) 
                    {
                        expedition.result.isGettingResult = true;
                        expedition.result.type = ExpeditionResult.Type.Pending;
                        expeditionsToCheck.Add(expedition);
                    }
                }
            }

            if (expeditionsToCheck.Count > 0)
            {
                ClientManager.client.Send<CompleteExpeditionsRequest>(new CompleteExpeditionsRequest(ClientManager.client.userData.village.GetBarracks().displayLevel, expeditionsToCheck), delegate (CompleteExpeditionsRequest request, AuthWWW.Result result)
                {
                    foreach (ExpeditionDef expedition in request.expeditions)
                    {
                        expedition.result.isGettingResult = false;
                    }
                    if (result.error == null)
                    {
                        List<ExpeditionResult> results = new List<ExpeditionResult>();
                        result.json.Get<ExpeditionResult>("results", ref results);
                        // Each result is matched by id to an active expedition and replaces its
                        // result. Results whose expedition is no longer active are dropped.
                        foreach (ExpeditionResult res in results)
                        {
                            foreach (ExpeditionDef expe in activeExpeditions)
                            {
                                if (expe.id == res.id)
                                {
                                    expe.result = res;
                                    break;
                                }
                            }
                        }
                        OnChanged();
                    }
                }); 
            }
        }

        /// <summary>
        /// Returns the first troop with this id across all active expeditions, or null when there
        /// is none.
        /// </summary>
        public UnitIndDef FindTroopById(int id)
        {
            foreach (ExpeditionDef expedition in activeExpeditions)
            {
                foreach (UnitIndDef troop in expedition.indTroops)
                {
                    if (troop.id == id)
                    {
                        return troop;
                    }
                }
            }
            return null;
        }

		/// <summary>
		/// Notifies mission listeners first, then runs the base class handling.
		/// </summary>
		public override void OnChanged() {
			if(onMissionsUpdated != null) {
				onMissionsUpdated();
			}

			base.OnChanged();
		}

		/// <summary>
		/// Starts the completion check for expeditions, which only sends a request when some
		/// expedition is finished and not already waiting.
		/// </summary>
		public void RunIntervalUpdate() {
            CheckExpeditionsForCompletion();
        }

        /// <summary>
        /// Posts one notification for all new missions, and only when the village is not empty. The
        /// counter is reset either way, so missions added while the village is empty are never
        /// announced. Example: a count of 2 gives "You have 2 new " followed by the quest word and
        /// "S".
        /// </summary>
        public void CustomUpdate()
        {
            if (newMissionCount > 0)
            {
                if (!ClientManager.client.userData.village.IsEmpty())
                {
                    GameNotificationManager.instance.AddNotification(new GameNotification
                    {
                        type = GameNotification.Type.NewMission,
                        date = MongoDate.NowUTC,
                        message = "You have " + newMissionCount + " new " + CodexLexicon.instance.GetGeneral(CodexLexicon.General.Quest).content + (newMissionCount > 1 ? "S" : string.Empty)
                    });
                }

                newMissionCount = 0;
            }
        }

        /// <summary>
        /// Unlike CheckForNewMissions, this checks neither requirements nor missions already in the
        /// list, and raises no OnChanged. It always returns true.
        /// </summary>
        public bool ProcessActivateMission(ActivateMissionCommand cmd)
        {
            MissionDef def = new MissionDef()
            {
                missionId = cmd.missionId
            };

            def.hasSeen = false;
            def.CreateActiveRequirements();
            activeMissions.Add(def);

            newMissionCount++;

            return true;
        }

        public bool ProcessUpdateMission(UpdateMissionCommand cmd)
        {
            return true;
        }

        /// <summary>
        /// Same completion steps as FinaliseMission, but found by id and without the inventory
        /// checks. Returns false when no active mission has the id, and true even if the id was
        /// already completed.
        /// </summary>
        public bool ProcessCompleteMission(CompleteMissionCommand cmd)
        {
            // remove the active mission if it exists
            MissionDef def = activeMissions.Find(delegate (MissionDef obj) { return obj.missionId == cmd.missionId; });
            if (def != null)
            {
                activeMissions.Remove(def);

                if (!missionsCompleted.Contains(cmd.missionId))
                {
                    missionsCompleted.Add(cmd.missionId);

                    def.Finalise();
                    CheckForNewMissions();

                    OnChanged();

                    // track
                    TrackingManager.Track("CompleteQuest", def.missionId, def.GetInfo().name);
                    TrackingManager.TrackGAEvent("Quests", "Complete", def.missionId.ToString());
                    TrackingManager.TrackUnity("CompleteQuest", new Dictionary<string, object> { { "id", def.missionId } });
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Joins the mission ids in list order and then calls MD5() on the result, so the order
        /// matters. Example: [3, 12] hashes "312", while [12, 3] hashes "123".
        /// </summary>
        public string GenerateHash()
        {
            string hashSource = string.Empty;

            foreach (MissionDef def in activeMissions)
            {
                hashSource = hashSource + def.missionId;
            }

            return hashSource.MD5();
        }
	}
}
