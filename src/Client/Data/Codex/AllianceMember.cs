
/*
 * Alliance member stats, serialized to and from JSON under short keys (r, ra, uL, s), with the
 * numeric rank turned into a title by GetRankTitle.
 */
namespace Client.Data.Codex
{
	public class AllianceMember : IJSONEncodable, IJSONEntity
	{
		public string user = string.Empty;
		public int rank;
		public int rating;
		public int userLevel;
		public int shards;
		
		public int leaderboardRank;
		
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("r", ref rating);
			json.Get("ra", ref rank);
			json.Get("uL", ref userLevel);
			json.Get("s", ref shards);
		}

		public virtual string ConvertToJSON()
		{
			var json = new JSONWrapper();
			json.Put("r", rating);
			json.Put("ra", rank);
			json.Put("uL", userLevel);
			json.Put("s", shards);

			return json.ConvertToJSON();
		}
		
		public string GetRankTitle()
		{
			// Ranks 0 to 3 map to titles; any other value, such as 7 or -1, falls back to
			// "Member".
			switch (rank)
			{
				case 0: return "Member";
				case 1: return "Officer";
				case 2: return "General";
				case 3: return "Leader";
				
			}
			return "Member";
		}

	}
}
