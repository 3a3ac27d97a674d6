/*
 * An alliance membership application holding the applicant's user, level, trophy count and
 * message; PopulateFromJSON and ConvertToJSON use the same four keys, so those fields round-trip.
 */
namespace Client.Data.Codex
{
	public class AllianceMemberApplication : IJSONEncodable, IJSONEntity
	{
		public string user = string.Empty;
		public string message = string.Empty;
		public int userLevel;
		public int trophies;
		public int rank;
		public MongoDate date;
		
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("u", ref user);
			json.Get("uL", ref userLevel);
			json.Get("t", ref trophies);
			json.Get("m", ref message);
		}

		public virtual string ConvertToJSON()
		{
			var json = new JSONWrapper();
			json.Put("u", user);
			json.Put("uL", userLevel);
			json.Put("t", trophies);
			json.Put("m", message);
			return json.ConvertToJSON();
		}
	}
}
