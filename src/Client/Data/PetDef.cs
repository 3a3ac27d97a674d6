/*
 * Models a pet and its timed status. PetStatusDef stores a start and end date and a status kind,
 * and derives whole seconds left and a progress fraction from the client clock. PetDef holds slot,
 * type, name, level and enchantment ids, embeds a status, and asks the pet codex whether another
 * level exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data
{
public class PetStatusDef : IJSONEncodable {
	public enum Type {
		Idle,
		Growing,
		Advancing
	}
	
	public int timeLeft {
		get {
			return Mathf.FloorToInt(ClientManager.client.SecondsUntil(this.end));
		}
	}
	
	public float progress {
		get {
			// Progress is the elapsed share of the start-to-end span: with a 60 s span and 15 s
			// left, 1 - 15/60 gives 0.75.
			return 1f - (float)this.timeLeft / (float)(this.end.sec-this.start.sec);
		}
	}

	public Type type;
	public MongoDate end = new MongoDate();
	public MongoDate start = new MongoDate();
	
	public PetStatusDef() {}

	public virtual void PopulateFromJSON(JSONWrapper json) {
		this.type = json.GetEnum<PetStatusDef.Type>("type", Type.Idle);
		json.Get<MongoDate>("end", ref this.end);
		json.Get<MongoDate>("start", ref this.start);
	}

	public virtual string ConvertToJSON() {
		JSONWrapper json = new JSONWrapper();
		json.Put("type", this.type.ToString());
		json.Put("end", this.end);
		json.Put("start", this.start);
		return json.ConvertToJSON();
	}
	
	

}

public class PetDef : IJSONEncodable {
	
	public int slotId;
	public Client.Data.Codex.PetInfo.Type type;
	public string name;
	public int level;
	public PetStatusDef status;
	
	public List<int> enchantments = new List<int>();
	
	public PetDef() {}
	
	public void PopulateFromJSON(JSONWrapper json) {
		json.Get("slotId", ref this.slotId);
		
		// Dragon is the default when type is missing.
		this.type = json.GetEnum<Client.Data.Codex.PetInfo.Type>("type", Client.Data.Codex.PetInfo.Type.Dragon);

		this.enchantments.Clear();
		
		json.Get("name", ref this.name);
        json.Get("level", ref this.level);
		
		json.Get("enchantments", ref this.enchantments);
		
		json.Get<PetStatusDef>("status", ref this.status);
	}

	public virtual string ConvertToJSON() {
		JSONWrapper json = new JSONWrapper();
		json.Put("slotId", this.slotId);
		json.Put("type", this.type.ToString());
		json.Put("name", this.name);
        json.Put("level", this.level);
		json.Put("enchantments", this.enchantments);
		json.Put("status", this.status);
		return json.ConvertToJSON();
	}
	
	public bool CanUpgrade() {
		// The last level index is the cap: with 4 levels, level 2 can upgrade and level 3 cannot.
		return this.level < Client.Data.Codex.CodexPets.instance.GetPet(this.type).levels.Count-1;
	}
}
}
