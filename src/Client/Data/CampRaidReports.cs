/*
 * Holds a camp raid report sequence id loaded from JSON key s.
 */
namespace Client.Data
{
	public class CampRaidReports  : IJSONEntity {
		public int sequenceId;

		public CampRaidReports()
		{
		}

		public void PopulateFromJSON(JSONWrapper json) {
			json.Get("s", ref this.sequenceId);
		}
	}
}
