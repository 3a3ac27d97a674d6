/*
 * Base for synced entities: OnChanged bumps syncId and a local change counter, HasChanged reports
 * a nonzero counter and ResetSync zeroes it, and ConvertToJSON builds a fresh wrapper before the
 * overridable CreateJSON fills it.
 */
using System;
public class ClientSyncEntityDef : IJSONEncodable {


	public Action onLevelUpdated;

	public int syncId;

	protected int localSyncId;

	protected int localSaveSyncId;

	protected JSONWrapper baseJson;

	public ClientSyncEntityDef() {
	}
	
	// IJSONEntity
	public virtual void PopulateFromJSON(JSONWrapper json) {
		json.Get("sId", ref this.syncId);
	}
	
	public virtual string ConvertToJSON() {
		// A new wrapper each time, which CreateJSON overrides write into after the base puts sId.
		this.baseJson = new JSONWrapper();
		this.CreateJSON();
		return baseJson.ConvertToJSON();
	}
	
	protected virtual void CreateJSON()
	{
		this.baseJson.Put("sId", this.syncId);
	}
	
	public bool HasChanged() {
		return this.localSyncId > 0;
	}
	
	public virtual void OnChanged() {
		this.syncId++;
		this.localSyncId++;
	}
	
	public void ResetSync() {
		this.localSyncId = 0;
	}
}
