/// <summary>
/// Holds one PvP outcome for the tracking queue. It is stored as JSON with the short keys id, aL,
/// dL, iV and iA, which ConvertToJSON writes and PopulateFromJSON reads back. Populate copies every
/// field except id, so a saved entry keeps its id when updated from a newer report.
/// </summary>
public class TrackingQueuePvPReport : IJSONEncodable, IJSONEntity
{
	public string id = string.Empty;
	public int attackerLevel = -1;
	public int defenderLevel = -1;
	public bool isVictory = false;
	public bool isAbandoned = false;
	public void PopulateFromJSON(JSONWrapper json){
		json.Get("id", ref id);
		json.Get("aL", ref attackerLevel);
		json.Get("dL", ref defenderLevel);
		json.Get("iV", ref isVictory);
		json.Get("iA", ref isAbandoned);
	}
	
	public string ConvertToJSON(){
		JSONWrapper json = new JSONWrapper();
		json.Put("id", id);
		json.Put("aL", attackerLevel);
		json.Put("dL", defenderLevel);
		json.Put("iV", isVictory);
		json.Put("iA", isAbandoned);
		return json.ConvertToJSON();
	}
	
	public void Populate(TrackingQueuePvPReport report){
		attackerLevel = report.attackerLevel;
		defenderLevel = report.defenderLevel;
		isVictory = report.isVictory;
		isAbandoned = report.isAbandoned;
	}
}
