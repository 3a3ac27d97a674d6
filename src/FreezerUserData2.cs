/*
 * User-data container split into client, server and dispo sections, with alliance data kept beside
 * them. Most getters delegate to clientDef. Init must run first: it binds storage and routes
 * updates from the client, server and dispo sections into the single onUpdated event. JSON
 * serialization covers the three sections, but not the alliance or log data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

//global beacuse it makes the PopulateFromJSON easier to call
public class FreezerUserData2 : IJSONEncodable, IJSONEntity {

	bool isUpdating;

	FileKeyStore storage;
	public event Action onUpdated;

	//FIRST SECTION  - these keys can only be edited by the client
	public FreezerUserDataClientDef clientDef = new FreezerUserDataClientDef();

	/// <summary>
	/// Read-only views into clientDef; the empty setters discard any assignment.
	/// </summary>
	public Client.Data.ProfileDef profile{get{return clientDef.profile;}set{}}
	
	public Client.Data.InventoryDef inventory{get{return clientDef.inventory;}set{}}
	
	public Client.Data.ResourceCollectionDef resources{get{return clientDef.resources;}set{}}
	
	public Client.Data.VillageDef village{get{return clientDef.village;}set{}}

	public Client.Data.FreezerUserDataLogDef logDef = new Client.Data.FreezerUserDataLogDef();
	public Client.Data.FreezerUserDataDispoDef dispoDef = new Client.Data.FreezerUserDataDispoDef();
	public Client.Data.FreezerUserDataServerDef serverDef = new Client.Data.FreezerUserDataServerDef();
	public Client.Data.Codex.Alliance alliance = new Client.Data.Codex.Alliance (); //mine for alliances


	public List<SubCommand> subCommands = new List<SubCommand>();

	public void ProcessSaveStorage(){
		clientDef.ProcessSaveStorage ();
		serverDef.ProcessSaveStorage ();
		dispoDef.ProcessSaveStorage ();
		alliance.ProcessSaveStorage ();
	}
	
	
	/// <summary>
	/// The alliance is initialised on storage but not subscribed to, so its changes do not raise
	/// onUpdated.
	/// </summary>
	public void Init(FileKeyStore storage) {
		this.storage = storage;

		clientDef.Init (storage);
		clientDef.onUpdated += HandleonClientUpdated;
		serverDef.Init (storage);
		serverDef.onUpdated += HandleonServerUpdated;

		dispoDef.Init (storage);
		dispoDef.onUpdated += HandleonServerUpdated;


		alliance.Init (storage);
	}

	public void MigrateFromOldUserData(string dataStore) {
		

		if (dataStore.Length < 5) {
			string jsonStr = storage.GetValue ("FreezerUserDataStore", "{}");
		}
		
	}

	private void HandleonClientUpdated(){
		this.TriggerUpdate ();
	}

	private void HandleonServerUpdated(){
		this.TriggerUpdate ();
	}

	/// <summary>
	/// The null check covers the case where no handler has subscribed.
	/// </summary>
	private void TriggerUpdate(){
		if (this.onUpdated != null) {
			this.onUpdated();
		}
	}

	#region Views

	/// <summary>
	/// Deletes persisted storage only; the in-memory sections keep their values, unlike
	/// FreezerUserData3.Clear.
	/// </summary>
	public void Clear() {
		storage.Delete ();
	}
	
	public virtual void PopulateFromJSON(JSONWrapper json) {
		// Reads the same three keys that ConvertToJSON writes, so its output can be fed back in.
		json.Get<FreezerUserDataClientDef> ("client", ref clientDef); 
		json.Get<Client.Data.FreezerUserDataServerDef> ("server", ref serverDef); 
		json.Get<Client.Data.FreezerUserDataDispoDef> ("dispo", ref dispoDef); 
	}
	
	public virtual string ConvertToJSON() {
		JSONWrapper j = new JSONWrapper();
		j.Put("client", clientDef);
		j.Put("server", serverDef);
		j.Put("dispo", dispoDef);
				
		return j.ConvertToJSON();
	}
	#endregion
	
	#region Setters and Getters
	
	/// <summary>
	/// True once at least one defence exists.
	/// </summary>
	public bool HasDoneIntroMine() {
		return clientDef.GetDefencesCount () > 0;
	}


	public int GetDefencesCount() {
		return clientDef.GetDefencesCount ();
	}

	public List<Client.Data.UserDefenceDef> GetDefences(){
		return clientDef.GetDefences ();
	}

	public void AddDefence(Client.Data.UserDefenceDef userDefence){
		clientDef.AddDefence (userDefence);
	}

	public Client.Data.UserDefenceDef GetDefenceByRegion(string regionId){
		// Returns the first defence whose regionId matches exactly, or null when none matches.
		return clientDef.GetDefences ().Find (obj=>obj.regionId == regionId);
	}

	/// <summary>
	/// Returns -1 when the region has no defence.
	/// </summary>
	public int GetDefenceSyncId(string region) {
		Client.Data.UserDefenceDef d = this.GetDefenceByRegion (region);
		
		if (d != null)
			return d.syncId;
		else
			return -1;
	}


	/// <summary>
	/// Every placeable of the upgraded type in every defence takes the new level, and each match
	/// bumps that defence's localSyncId; for example, two matches in one defence raise it by 2.
	/// </summary>
	public void UpdatePlaceableStates(Client.Data.PlaceableStateDef upgradedPlaceableDef){
		clientDef.GetDefences ().ForEach (defence => {
			defence.data.placeables.ForEach(placeableDef=>{
				if (placeableDef.type == upgradedPlaceableDef.placeableType) {
					placeableDef.level = upgradedPlaceableDef.level;
					defence.localSyncId++;
				}
			});
		});
	}

	public int GetBonusCredits() {
		return 0;
	}
	
	public bool IsAlly() {
		return serverDef.lorianAllyDef.IsActive();
	}


	/// <summary>
	/// An empty allianceId means no alliance; the check assumes the id is non-null.
	/// </summary>
	public bool IsInAlliance() {
		return serverDef.allianceId.Length > 0;
	}


	#endregion
	
	//reduces fraction
	public void RunIntervalUpdate() {
		this.clientDef.RunIntervalUpdate ();
	}
	
}
