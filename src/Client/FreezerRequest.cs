/*
 * Base request for game commands. When the player is logged in, every request, whatever its
 * command, uploads local user-data changes in Populate. For each section, changed data is sent
 * whole and its sync state reset; otherwise only its syncId is sent. ForcedPingRequest is a
 * guest.ping that carries the same uploads.
 */
using System;
using System.Collections.Generic;
using DravaRel;
using UnityEngine;
using Client.Data;

namespace Client
{
	public class ForcedPingRequest : FreezerRequest {
		
		public ForcedPingRequest() {
			
		}
		
		public override void OnResult(AuthWWW.Result result) {
		}
		
		
		public override string GetCommand() {
			
			return "guest.ping";	
		}
		
		
		public override void Populate(AuthWWWForm form) {
			base.Populate (form);
		}
		
	}

    public class FreezerRequest : DravaRel.ClientRequest {


        public FreezerRequest() { }

		/// <summary>
		/// Does nothing for guests; subclasses call this before adding their own fields, so the
		/// sync fields come first.
		/// </summary>
		public override void Populate (AuthWWWForm form){
			Debug.Log ("FreezerRequest[" + this + "].Populate");

			bool isPopulatingStuff = false;


			if (ClientManager.client.isLoggedIn) {

				// PROFILE
				FreezerUserData3ProfileDef profileDef = ClientManager.client.userData.GetNewProfile();
				// A non-null profile means it changed. ResetSync runs when the form is built, not
				// when the server confirms the upload.
				if (profileDef != null) {
					form.Add ("o_uD3_pr", profileDef.ConvertToJSON());
					profileDef.ResetSync();
					isPopulatingStuff = true;
				} else {
					form.Add ("o_pr_sId", ClientManager.client.userData.profile.syncId);
				}
				
				// DEFENCES
				JSONWrapper defencesJson = new JSONWrapper();
				List<UserDefenceDef> defenceArray = new List<UserDefenceDef>();
				if (ClientManager.client.userData.defences.GetDefences().Count > 0) {
					foreach (UserDefenceDef d in ClientManager.client.userData.defences.GetDefences()) {
						// A defence with local edits has its syncId bumped and is sent in full. An
						// unchanged one sends only its current syncId under a per-region key; for
						// example, region "a" gives o_dA_sId.
						if (d.localSyncId > 0) {
							d.syncId++;
							defenceArray.Add (d);
						} else {
							form.Add ("o_d" + d.regionId.ToUpper() + "_sId", d.syncId);
						}
					}
					
					if (defenceArray.Count > 0) {
						defencesJson.Put ("defs", defenceArray);
						form.Add ("o_uD3_de", defencesJson.ConvertToJSON());

						foreach (UserDefenceDef d in defenceArray) {
							d.ResetSync();
						}
						isPopulatingStuff = true;
					}
				} else {
					// With no defences at all, -1 is sent as the defence sync id.
					form.Add ("o_d_sId", -1);
				}
				
				// INVENTORY
				FreezerUserData3InventoryDef inventoryDef = ClientManager.client.userData.GetNewInventory();
				if (inventoryDef != null) {
					form.Add ("o_uD3_in", inventoryDef.ConvertToJSON());
					inventoryDef.ResetSync();
					isPopulatingStuff = true;
				} else {
					form.Add ("o_in_sId", ClientManager.client.userData.inventory.syncId);
				}
				
				// MISSIONS
				FreezerUserData3MissionsDef missionsDef = ClientManager.client.userData.GetNewMissions();
				if (missionsDef != null) {
					form.Add ("o_uD3_mi", missionsDef.ConvertToJSON());
					missionsDef.ResetSync();
					isPopulatingStuff = true;
				} else {
					form.Add ("o_mi_sId", ClientManager.client.userData.missions.syncId);
				}
				
				// VILLAGE
				FreezerUserData3VillageDef villageDef = ClientManager.client.userData.GetNewVillage();
				if (villageDef != null) {
					form.Add ("o_uD3_vi", villageDef.ConvertToJSON());
					villageDef.ResetSync();
					isPopulatingStuff = true;
				} else {
					form.Add ("o_vi_sId", ClientManager.client.userData.village.syncId);
				}


				if (ClientManager.client.isLoggedIn) {
					// SUB COMMANDS - Requires the player to be logged in
					List<SubCommand> processedCommands =  ClientManager.client.userData.GetProcessedCommands();
					foreach(SubCommand sc in processedCommands){
						Debug.Log ("       cmd:" + sc.ToString());
					}
					// Processed sub-commands are sent as a cmds array and then cleared, so each
					// one goes into a single built form.
					if(processedCommands.Count > 0){
						JSONWrapper cmdArrayJson = new JSONWrapper();
						cmdArrayJson.Put<SubCommand>("cmds", processedCommands);
						
						form.Add ("o_uD3_cmds", cmdArrayJson.ConvertToJSON ());
						ClientManager.client.userData.ClearCommands ();
					}

				} else {
					ClientManager.client.userData.ClearCommands ();
				}
				
				// RESOURCES
				form.Add ("o_re_H", ClientManager.client.userData.resources.GenerateHash());
				
				// STATS
				form.Add ("o_st_sId", ClientManager.client.userData.stats.syncId);


				Debug.Log ("---ClientManager.client.userData.IsInAlliance():" + ClientManager.client.userData.IsInAlliance());
				// The alliance sync id and the alliance id from stats are sent on every logged-in
				// request.
				form.Add ("uDASid", ClientManager.client.userData.alliance.syncId);
				form.Add ("uDAId", ClientManager.client.userData.stats.allianceId);
				

				// Both camp-raid flags come from static scene settings and are added only when
				// set.
				if (GameSceneSettings.shouldCheckServerCampRaid) {
					form.Add ("chkRaid", 1);
				}

				if (GameSceneSettings.isDoingCampRaid) {
					form.Add ("dontCheckAttCampRaid", 1);
				}
			}
		}


		public override void OnResult(AuthWWW.Result result) {
		}
		
		
		public override string GetCommand() {
			return "guest.ping";	
		}
    }


}
