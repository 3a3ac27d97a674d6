/*
 * Carries a player's event trophies and rank, reading and writing them under keys tr and r so a
 * loaded value writes back unchanged.
 */
namespace Client.Data
{
public class EventStatsDef : IJSONEncodable {
	public int trophies;
	public int rank;
	
	public EventStatsDef() {
	}
	
	public virtual void PopulateFromJSON(JSONWrapper json) {
		json.Get("tr", ref this.trophies);
		json.Get("r", ref this.rank);
	}
	
	public string ConvertToJSON() {
		JSONWrapper json = new JSONWrapper();
		json.Put("tr", this.trophies);
		json.Put("r", this.rank);
		
		return json.ConvertToJSON();
	}
}
}
