/*
 * One attack play log entry with a time, a subject id and a target id; JSON reads and writes only
 * the time, under key t.
 */
using System;

namespace Client.Data.Codex
{
	public class AttackPlayDataItem : IJSONEncodable, IJSONEntity
	{
		
		public enum Type
		{
			DAMAGE,
			DIE
		}
		
		public float time;
		public int subjectId;
		public int targetId;
		
		
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("t", ref time);
			
						
		}

		public string ConvertToJSON()
		{
			var json = new JSONWrapper();
			json.Put("t", time);
			return json.ConvertToJSON();
		}

	}
}
