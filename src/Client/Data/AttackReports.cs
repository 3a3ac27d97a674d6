/*
 * Holds an attack report sequence id loaded from JSON key s.
 */
namespace Client.Data
{
	public class AttackReports  : IJSONEntity {
		public int sequenceId;

		public AttackReports()
		{
		}

		public void PopulateFromJSON(JSONWrapper json) {
			json.Get("s", ref this.sequenceId);
		}
	}
}
