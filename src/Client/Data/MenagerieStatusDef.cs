/*
 * State of one menagerie pet slot: what it is doing plus start and end timestamps. It writes these
 * directly to JSON and computes time left and progress from the timestamps and the client's clock.
 */
using UnityEngine;

namespace Client.Data {
	public class MenagerieStatusDef : IJSONEncodable, IJSONEntity {
		
		public int petSlotId;
		public MenagerieStatusDef.Type type;
		public MongoDate end = new MongoDate();
		public MongoDate start = new MongoDate();
		public MenagerieStatusDef() {}
		public virtual void PopulateFromJSON (JSONWrapper json)
		{
			// A missing "type" falls back to Idle.
			this.type = json.GetEnum<MenagerieStatusDef.Type>("type", MenagerieStatusDef.Type.Idle);
			json.Get("petSlotId", ref this.petSlotId);
			json.Get<MongoDate>("end", ref this.end);
			json.Get<MongoDate>("start", ref this.start);
		}
		public virtual string ConvertToJSON ()
		{
			JSONWrapper wrapper = new JSONWrapper();
			wrapper.Put("type", this.type.ToString());
			wrapper.Put("petSlotId", this.petSlotId);
			wrapper.Put("end", this.end);
			wrapper.Put("start", this.start);
			return wrapper.ConvertToJSON();
		}

		public int timeLeft
		{
			get{
				// Whole seconds until end, rounded down by FloorToInt; for example, 12.7 seconds
				// gives 12.
				return Mathf.FloorToInt( ClientManager.client.SecondsUntil(this.end));
			}
		}

		public float progress
		{
			get{
				// Progress is the share of the interval already elapsed. For example, with start
				// and end 600 seconds apart and 150 left, it is 1 - 150/600 = 0.75.
				return 1 - (float)this.timeLeft/((float)(this.end.sec-this.start.sec));
			}
		}
		
		public enum Type {
			Idle,
			Discovering,
			Growing,
			Upgrading,
		}
	}
}
