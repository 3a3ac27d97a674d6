
/*
 * Holds an alliance's score, rank and rank change, read from and written to JSON under the keys s,
 * r and rC, so the three values round-trip.
 */
namespace Client.Data.Codex
{
	public class AllianceRanking : IJSONEncodable, IJSONEntity
	{
		public int score;
		public int rank;
		public int rankChange;
		
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("s", ref score);
			json.Get("r", ref rank);
			json.Get("rC", ref rankChange);
		}

		public virtual string ConvertToJSON()
		{
			var json = new JSONWrapper();
			json.Put("s", score);
			json.Put("r", rank);
			json.Put("rC", rankChange);

			return json.ConvertToJSON();
		}
	}
}
