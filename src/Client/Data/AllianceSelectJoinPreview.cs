/*
 * Carries the name, leader and description an alliance shows before someone joins, plus how it
 * takes new members, converted to and from JSON.
 */
using Client.Data.Codex;

namespace Client.Data
{
	public class AllianceSelectJoinPreview : IJSONEncodable, IJSONEntity
	{
		public string name = string.Empty;
		public string leader = string.Empty;
		public string description = string.Empty;
		public Alliance.RegistrationType regType;
		public int num;
		
		public void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("_id", ref name);
			json.Get("o", ref leader);
			json.Get("d", ref description);
			// A missing registration type reads as CLOSED; ConvertToJSON writes the enum's name as
			// a string.
			regType = json.GetEnum<Alliance.RegistrationType>("rT", Alliance.RegistrationType.CLOSED);
		}

		public virtual string ConvertToJSON()
		{
			JSONWrapper json = new JSONWrapper();
			json.Put("_id", name);
			json.Put("o", leader);
			json.Put("d", description);
			json.Put("rT", regType.ToString());

			return json.ConvertToJSON();
		}
	}
}
