/// <summary>
/// Wraps one AttackRankDef, read and written as JSON under the single key "aR".
/// </summary>
public class PvPStats2 : IJSONEncodable, IJSONEntity
{
	public AttackRankDef attackRank;
		
	public void PopulateFromJSON(JSONWrapper json)
	{
		json.Get<AttackRankDef>("aR", ref attackRank);
	}
	
	public string ConvertToJSON()
	{
		JSONWrapper json = new JSONWrapper();
		json.Put("aR", attackRank);
		return json.ConvertToJSON();
	}
}
