/*
 * A weighted group of section entries read from JSON. The count field is neither read nor copied,
 * so a clone starts at 0. Clone makes a new list but keeps the same SectionWeightInfo objects.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class SectionWeightGroup : IJSONEntity
	{
		public int							weight				= 0;
		public int							max					= 0;
		public List<SectionWeightInfo>		sections			= new List<SectionWeightInfo>();

		public int							count	= 0;

		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("w", ref weight);
			json.Get("m", ref max);
			
			sections.Clear();
			json.Get("s", ref sections);
		}

		public SectionWeightGroup Clone()
		{
			SectionWeightGroup group = new SectionWeightGroup();
			
			group.weight = weight;
			group.max = max;
			group.sections = new List<SectionWeightInfo>(sections);
		
			return group;
		}
	}
}
