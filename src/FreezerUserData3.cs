/*
 * Live user-data model used by the client, holding profile, defences, inventory, missions,
 * village, resources, stats, menagerie and alliance sections. Init binds storage for the first
 * seven. Sub-commands are applied locally through SubmitCommand and kept until the next request's
 * Populate uploads and clears them. The GetNew methods return a section only when it has changed,
 * which is how FreezerRequest chooses between sending full data and a syncId. RunIntervalUpdate
 * and CustomUpdate drive the timed and per-frame updates of the sections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class FreezerUserData3 : IJSONEncodable, IJSONEntity {

	bool isUpdating;
	FileKeyStore storage;
	public event Action onUpdated;
	
	public FreezerUserData3ProfileDef profile = new FreezerUserData3ProfileDef();
	public FreezerUserData3DefencesDef defences = new FreezerUserData3DefencesDef();
	public Client.Data.FreezerUserData3InventoryDef inventory = new Client.Data.FreezerUserData3InventoryDef();
	public FreezerUserData3MissionsDef missions = new FreezerUserData3MissionsDef();
	public FreezerUserData3VillageDef village = new FreezerUserData3VillageDef();
	public FreezerUserData3ResourcesDef resources = new FreezerUserData3ResourcesDef();
	public FreezerUserData3StatsDef stats = new FreezerUserData3StatsDef();
	public MenagerieInventoryDef menagerie = new MenagerieInventoryDef();
	public Client.Data.Codex.Alliance alliance = new Client.Data.Codex.Alliance (); //mine for alliances

	private List<SubCommand> pendingCommands = new List<SubCommand>();
	/// <summary>
	/// Commands already applied locally and waiting for upload; emptied only by ClearCommands or
	/// Clear.
	/// </summary>
	private List<SubCommand> processedCommands = new List<SubCommand>();

	public void ProcessSaveStorage(){
	}
	
	public void UpdateDataStore(){

	}
	
	public void Init(FileKeyStore storage) {
		this.storage = storage;
		
		this.profile.Init (storage);
		this.defences.Init (storage);
		this.inventory.Init (storage);
		this.missions.Init (storage);
		this.village.Init (storage);
		this.resources.Init (storage);
		this.stats.Init (storage);
	}

	/// <summary>
	/// A command whose Process returns false is dropped and never sent; one that succeeds is kept
	/// for upload.
	/// </summary>
	public void SubmitCommand(SubCommand command){

		if (command.Process (this)) {
			processedCommands.Add(command); //keep track to send back to server on next ping
		}

	
	}

	/// <summary>
	/// Returns the live list, not a copy, so ClearCommands also empties the list a caller holds.
	/// </summary>
	public List<SubCommand> GetProcessedCommands(){
		return processedCommands;
	}


	public void ClearCommands(){
		processedCommands.Clear();
	}

	private void HandleonClientUpdated(){
		this.TriggerUpdate ();
	}
	
	private void HandleonServerUpdated(){
		this.TriggerUpdate ();
	}
	
	private void TriggerUpdate(){
		if (this.onUpdated != null) {
			this.onUpdated();
		}
	}
	
	#region Views
	
	/// <summary>
	/// Wipes storage and replaces every section with a fresh instance, so references to the old
	/// sections held elsewhere go stale. The new sections are not initialised on storage here.
	/// </summary>
	public void Clear() {
		storage.Delete ();
		profile = new FreezerUserData3ProfileDef();
		defences = new FreezerUserData3DefencesDef();
		inventory = new Client.Data.FreezerUserData3InventoryDef();
		missions = new FreezerUserData3MissionsDef();
		village = new FreezerUserData3VillageDef();
		resources = new FreezerUserData3ResourcesDef();
		stats = new FreezerUserData3StatsDef();
		menagerie = new MenagerieInventoryDef();
		alliance = new Client.Data.Codex.Alliance ();
		pendingCommands.Clear ();
		processedCommands.Clear ();
	}
	
	/// <summary>
	/// Each key is optional; the alliance is not read here, because it arrives separately under
	/// uD2A in FreezerClient.
	/// </summary>
	public virtual void PopulateFromJSON(JSONWrapper json) {
		Debug.Log ("USERDATA.PopulateFromJSON--- json:" + json);
		json.Get<FreezerUserData3ProfileDef> ("profile", ref profile); 
		json.Get<FreezerUserData3DefencesDef> ("defences", ref defences); 
		json.Get<FreezerUserData3InventoryDef> ("inventory", ref inventory); 
		json.Get<FreezerUserData3MissionsDef> ("missions", ref missions); 
		json.Get<FreezerUserData3VillageDef> ("village", ref village); 
		json.Get<FreezerUserData3ResourcesDef> ("resources", ref resources); 
		json.Get<FreezerUserData3StatsDef> ("stats", ref stats); 
		json.Get<MenagerieInventoryDef> ("menagerie", ref menagerie); 
	}
	
	/// <summary>
	/// Writes the same eight sections that PopulateFromJSON reads, so the output can be fed back
	/// in.
	/// </summary>
	public virtual string ConvertToJSON() {
		JSONWrapper j = new JSONWrapper();
		j.Put("profile", profile);
		j.Put("defences", defences);
		j.Put("inventory", inventory);
		j.Put("missions", missions);
		j.Put("resources", resources);
		j.Put("village", village);
		j.Put("stats", stats);
		j.Put("menagerie", menagerie);
		return j.ConvertToJSON();
	}
	#endregion


	public int GetBonusCredits() {
		return 0;
	}
	
	public bool IsAlly() {
		return stats.lorianAllyDef.IsActive();
	}
	
	
	/// <summary>
	/// An empty allianceId in stats means no alliance; the check assumes the id is non-null.
	/// </summary>
	public bool IsInAlliance() {
		return stats.allianceId.Length > 0;
	}


	/// <summary>
	/// Null means unchanged; FreezerRequest then sends only the section's syncId.
	/// </summary>
	public FreezerUserData3ProfileDef GetNewProfile(){
		return profile.HasChanged () ? profile : null;
	}

	public FreezerUserData3InventoryDef GetNewInventory(){
		return inventory.HasChanged () ? inventory : null;
	}

	public FreezerUserData3MissionsDef GetNewMissions(){
		return missions.HasChanged () ? missions : null;
	}

	public FreezerUserData3VillageDef GetNewVillage(){
		return village.HasChanged () ? village : null;
	}
	
	//reduces fraction
	public void RunIntervalUpdate() {
		// Ticks every defence, then the village, profile and missions; other sections get no
		// interval update.
		this.defences.defences.ForEach (defence=>{defence.RunIntervalUpdate();});
		this.village.RunIntervalUpdate ();
		this.profile.RunIntervalUpdate ();
		this.missions.RunIntervalUpdate ();
	}

	//called every frame
	public void CustomUpdate(){
		// Only missions receive per-frame updates.
		this.missions.CustomUpdate ();
	}
	
}
