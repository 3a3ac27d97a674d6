/*
 * Holds a timed event read from JSON and reports whether it is live against the server-adjusted
 * clock.
 */
using UnityEngine;

namespace Client.Data.Codex
{
	public class EventInfo : IJSONEntity
	{
		public int id;
    public MongoDate startDate = new MongoDate();
    public MongoDate expiryDate = new MongoDate();
		public string name = string.Empty;
		public string description = string.Empty;

		public EventInfo()
		{
		}

		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("id", ref id);
      json.Get<MongoDate>("sD", ref startDate);
      json.Get<MongoDate>("eD", ref expiryDate);
			json.Get("n", ref name);
			json.Get("d", ref description);
		}

    public bool IsRunning()
    {
      // Start is inclusive and expiry exclusive: with sD at 100 and eD at 200 seconds, the event
      // runs from 100 through 199.
      return ClientManager.client.serverAdjustedUTC.sec >= this.startDate.sec && ClientManager.client.serverAdjustedUTC.sec < this.expiryDate.sec;
    }
	}
}
