/*
 * Holds seven attack-rank counters and round-trips them through JSON under short keys.
 * PopulateFromJSON reads exactly the keys ConvertToJSON writes, so a key renamed on one side
 * breaks the other.
 */
using System;

public class AttackRankDef : IJSONEncodable, IJSONEntity
{
	public int total;
	public int amount;
	public int loots;
	public int streak;
	public int rank;
	public int percentile;
	public int trophies;
	
	public event Action OnUpdated;
	
	public void PopulateFromJSON(JSONWrapper json)
	{
		json.Get("t", ref total);
		json.Get("a", ref amount);
		json.Get("l", ref loots);
		json.Get("s", ref streak);
		json.Get("r", ref rank);
		json.Get("p", ref percentile);
		json.Get("tr", ref trophies);
	}
	
	public string ConvertToJSON()
	{
		JSONWrapper json = new JSONWrapper();
		json.Put("t", total);
		json.Put("a", amount);
		json.Put("l", loots);
		json.Put("s", streak);
		json.Put("r", rank);
		json.Put("p", percentile);
		json.Put("tr", trophies);
		
		return json.ConvertToJSON();
	}
}
