
/*
 * Tracks progress toward one requirement: Progress adds to amount and IsMet checks it against the
 * requirement's amount, so a target of 5 is met after Progress(3) and Progress(2). Keys r and a
 * store both.
 */
namespace Client.Data.Codex
{

public class RequirementProgressDef : IJSONEncodable {
	public int amount;
	
	public Requirement requirement = new Requirement();
	
	public RequirementProgressDef() {}
	
	public void PopulateFromJSON(JSONWrapper json) {
		json.Get<Requirement>("r", ref this.requirement);
		json.Get("a", ref this.amount);
	}
	
	public virtual string ConvertToJSON() {
		JSONWrapper json = new JSONWrapper();
		json.Put("r", this.requirement);
		json.Put("a", this.amount);
		return json.ConvertToJSON();
	}
	
	public void Progress(int amount) {
		this.amount += amount;
	}
	
	public bool IsMet() {
		return this.amount >= this.requirement.amount;
	}
}
}
