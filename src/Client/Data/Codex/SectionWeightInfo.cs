/*
 * A weighted section entry. count is not read from JSON, and Clone copies only id, weight and max,
 * so each copy starts with a count of 0.
 */
namespace Client.Data.Codex
{
	public class SectionWeightInfo : IJSONEntity
	{
		public string				id;
		public int					weight		= 0;
		public int					max			= 0;
		public int					count		= 0;

		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("_id", ref id);
			json.Get("w", ref weight);			
			json.Get("m", ref max);
		}

		public SectionWeightInfo Clone()
		{
			SectionWeightInfo section = new SectionWeightInfo();
			
			section.id = id;
			section.weight = weight;
			section.max = max;
		
			return section;
		}
	}
}
