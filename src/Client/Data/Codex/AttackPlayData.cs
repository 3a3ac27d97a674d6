/*
 * Holds a region, defence data and a list of play log items; only the log is written to and read
 * from JSON, under the key l.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class AttackPlayData : IJSONEncodable, IJSONEntity
	{

		public string region;
		public DefenceDataDef defenceData = new DefenceDataDef();
		public List<AttackPlayDataItem> log = new List<AttackPlayDataItem>();
		
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			
			log.Clear();
			json.Get<AttackPlayDataItem>("l", ref log);
						
		}

		public string ConvertToJSON()
		{
			var json = new JSONWrapper();
			json.Put<AttackPlayDataItem>("l", log);
			return json.ConvertToJSON();
		}
		
	}
}
