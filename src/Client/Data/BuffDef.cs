/*
 * A buff held as a buffId plus a MongoDate expiry, saved and loaded after the BasicDef fields;
 * GetInfo resolves the id through the CodexBuffs singleton.
 */
using Client.Data.Codex;
using UnityEngine;

namespace Client.Data
{
	public class BuffDef : BasicDef
	{
		public int buffId;
		public MongoDate expiry = new MongoDate();

		protected override void CreateJSON()
		{
			base.CreateJSON ();
			
			baseJson.Put("buffId", buffId);
			baseJson.Put("expiry", expiry);
		}

		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON (json);
			
			json.Get("buffId", ref buffId);
			json.Get("expiry", ref expiry);	
		}

		public BuffInfo GetInfo()
		{
			return CodexBuffs.instance.GetBuff(buffId);
		}
	}
}
