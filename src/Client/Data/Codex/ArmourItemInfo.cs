/*
 * Extends ItemInfo with an armour slot, a set number, a group and stat bonuses, loaded after the
 * base item fields.
 */
using System;
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class ArmourItemInfo : ItemInfo
	{
		public enum Type
		{
			Helmet,
			Torso,
			Arms,
			Hands,
			Legs
		}
				
		public Type armourType;
		public int set;
		public string group;
		public List<Bonus> bonuses = new List<Bonus>();
		
		public override void PopulateFromJSON(JSONWrapper json)
		{
			base.PopulateFromJSON(json);
			// Helmet is passed as the fallback for _aT.
			armourType = json.GetEnum<Type>("_aT", Type.Helmet);
			json.Get("_s", ref set);
			json.Get("_g", ref group);
			bonuses.Clear();
			json.Get<Bonus>("_b", ref bonuses);
		}
		
	}
}
