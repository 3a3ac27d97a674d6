/*
 * Holds one alliance's name, score, rank and rank change from a leaderboard, read from and written
 * to JSON under the same short keys both ways.
 */
namespace Client.Data
{
	public class AllianceLeaderboardEntry : IJSONEncodable, IJSONEntity
	{
		public string name;
		public int score;
		public int rank;
		public int rankChange;
		
		public void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("n", ref name);
			
			json.Get("s", ref score);
			json.Get("r", ref rank);
			json.Get("rC", ref rankChange);
		}

		public virtual string ConvertToJSON()
		{
			var json = new JSONWrapper();
			json.Put("n", name);
			
			json.Put("s", score);
			json.Put("r", rank);
			json.Put("rC", rankChange);

			return json.ConvertToJSON();
		}
	}
}
