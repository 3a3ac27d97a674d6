/*
 * Base record for one menagerie queue entry. It reads and writes the job kind under "type", and
 * subclasses extend the JSON through CreateJSON.
 */
using UnityEngine;
using System;
using Client.Data;

namespace Client.Data {
	public class MenagerieQueueItemDef : IJSONEncodable, IJSONEntity {
		
		public MenagerieQueueItemDef.Type type;
		protected JSONWrapper baseJson;
		public MenagerieQueueItemDef () {}
		public virtual void PopulateFromJSON (JSONWrapper json)
		{
			// A missing "type" falls back to Breed.
			this.type = json.GetEnum("type", MenagerieQueueItemDef.Type.Breed);
		}
		public virtual string ConvertToJSON ()
		{
			// The wrapper must exist before CreateJSON writes into it.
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
			Breed,
			Advance,
		}
	}
}
