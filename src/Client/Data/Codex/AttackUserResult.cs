/*
 * One side's outcome of an attack: user id, resource collection, xp, rating and trophy changes,
 * and items, written to and read from JSON under matching short keys.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class AttackUserResult : IJSONEncodable, IJSONEntity
	{

		public string userId;
		public ResourceCollectionDef resources = new ResourceCollectionDef();
		public int xp;
		public int ratingChange;
		public int trophyChange;
		public List<ItemDef> items = new List<ItemDef>();
		public List<UnitDef> unitsUsed = new List<UnitDef>();
		
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("u", ref userId);
			// resources is a nested object read under r, unlike the scalar fields around it.
			json.Get("r", ref resources);
			json.Get("xp", ref xp);
			json.Get("rC", ref ratingChange);
			json.Get("tC", ref trophyChange);
			// Cleared first, so items holds only the entries from this JSON.
			items.Clear();
			json.Get<ItemDef>("i", ref items);
						
		}

		public string ConvertToJSON()
		{
			var json = new JSONWrapper();
			json.Put("u", userId);
			json.Put("r", resources);
			json.Put("xp", xp);
			json.Put("rC", ratingChange);
			json.Put("tC", trophyChange);
			json.Put<ItemDef>("i", items);
			return json.ConvertToJSON();
		}
		
		
	}
}
