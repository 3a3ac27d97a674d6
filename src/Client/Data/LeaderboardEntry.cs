/*
 * One leaderboard row, read from and written to JSON with short keys.
 */
using Client.Data;

namespace Client.Data
{
	public class LeaderboardEntry:IJSONEncodable, IJSONEntity
	{
		public int rank;

		public string user;

		public int rating;

		public int xp;

		/// <summary>
		/// Only u, r and xp are read; rank, which is written as t, keeps its current value.
		/// </summary>
		public void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("u", ref user);
			json.Get("r", ref rating);
			json.Get("xp", ref xp);
		}

		public virtual string ConvertToJSON()
		{
			JSONWrapper jSONWrapper = new JSONWrapper();
			jSONWrapper.Put("t", rank);
			jSONWrapper.Put("u", user);
			jSONWrapper.Put("r", rating);
			jSONWrapper.Put("xp", xp);
			return jSONWrapper.ConvertToJSON();
		}
	}
}
