/*
 * Codex entry for a boost type: a name, a description, an auto-add flag, an ordered list of
 * levels, and lists of placeable categories and types. BoostDef indexes levels by its level value.
 */
using System;
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class BoostInfo : IJSONEntity
	{
		
		public int id = 0;
		public string name = string.Empty;
		public string description = string.Empty;
		public bool isAutoAdd = true;
		public List<BoostLevel> levels = new List<BoostLevel>();
		public List<PlaceableInfo.Category> placeableCategories = new List<PlaceableInfo.Category>();
		public List<PlaceableInfo.Type> placeableTypes = new List<PlaceableInfo.Type>();
		
		
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			
			json.Get("id", ref id);
			json.Get("n", ref name);
			json.Get("d", ref description);
			json.Get("iAA", ref isAutoAdd);
			json.Get< BoostLevel>("l", ref levels);
			json.GetEnumList<PlaceableInfo.Category>("pC", ref placeableCategories);
			json.GetEnumList<PlaceableInfo.Type>("pT", ref placeableTypes);
		}


		public string GetLabel()
		{
			return name;
		}

		public static string GetIconBackground(int id)
		{
			return  "icon_boost_slot";
		}

		public static string GetIconSprite(int id)
		{
			// The id is appended to the path, so id 1500 gives "boosts/icon_boost_1500";
			// GetIconBackground returns the same slot sprite for every id.
			return  "boosts/icon_boost_" + id;
		}


	}
}
