/*
 * Holds the player's pets, loaded from and written to the pets array, with lookups by slot and by
 * pet type. AddPet bumps localSyncId and raises OnUpdated, and ResetSync zeroes that counter only
 * when it equals localSaveSyncId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Client.Data.Codex;

namespace Client.Data
{
public class MenagerieInventoryDef : IJSONEncodable {
	
	public List<PetDef> pets = new List<PetDef>();

	public int localSyncId;
	public int localSaveSyncId;
	
	public void PopulateFromJSON(JSONWrapper json) {
		this.pets.Clear();

		json.Get<PetDef>("pets", ref this.pets);
	}

	public virtual string ConvertToJSON() {
		JSONWrapper json = new JSONWrapper();
		json.Put<PetDef>("pets", this.pets);
		return json.ConvertToJSON();
	}
	
	public event Action OnUpdated;
	public void AddPet(PetDef petDef) {
		pets.Add(petDef);
		this.OnMenagerieUpdated();
	}

	void OnMenagerieUpdated()
	{
		localSyncId++;

		if(this.OnUpdated != null)
		{
			this.OnUpdated();
		}
	}
	public PetDef GetPetBySlotId(int slotId) {
		// Find returns the first match, or null when no pet has that slot.
		return pets.Find(obj => obj.slotId == slotId);
	}
	public PetDef GetPetByPetType(PetInfo.Type type) {
		return this.pets.Find(obj => obj.type == type);
	}
	public void ResetSync()
	{
		if(this.localSaveSyncId == this.localSyncId)
		{
			this.localSyncId = 0;
		}
	}
}
}
