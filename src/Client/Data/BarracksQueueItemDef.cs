/*
 * Base record for one barracks queue entry. It reads and writes only the entry's kind under the
 * "type" key, and subclasses add their own fields through the CreateJSON hook that ConvertToJSON
 * calls.
 */
using UnityEngine;
using System;
using Client.Data;

namespace Client.Data {
	public class BarracksQueueItemDef : IJSONEncodable, IJSONEntity {
		
		public BarracksQueueItemDef.Type type;
		protected JSONWrapper baseJson;
		public BarracksQueueItemDef () {}
		public virtual void PopulateFromJSON (JSONWrapper json)
		{
			// A missing "type" key falls back to RecruitUnits.
			this.type = json.GetEnum("type", BarracksQueueItemDef.Type.RecruitUnits);
		}
		public virtual string ConvertToJSON ()
		{
			// A new wrapper on each call keeps fields from an earlier conversion out, and it must
			// exist before CreateJSON runs because subclasses write straight into baseJson.
			this.baseJson = new JSONWrapper();
			this.CreateJSON();
			return this.baseJson.ConvertToJSON();
		}
		protected virtual void CreateJSON ()
		{
			this.baseJson.Put("type", this.type.ToString());
		}
		public virtual string GetCurrentText ()
		{
			return string.Empty;
		}
		
		public enum Type {
			RecruitUnits,
			UpgradeUnit,
			/// <summary>
			/// An alias with value 0, so it is the same member as RecruitUnits.
			/// </summary>
			RECRUIT_UNITS = RecruitUnits,
		}
	}
}
