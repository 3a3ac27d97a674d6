/*
 * Holds one enchantment definition read from JSON by short keys, with its per-level data in
 * EnchantmentLevel entries and the item types it applies to, plus static helpers that build icon
 * resource names from an id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data.Codex
{
	public class EnchantmentInfo : IJSONEntity
	{
		public int id;
		public bool isAutoAdd;
		public string name = string.Empty;
		public string description = string.Empty;
		public List<EnchantmentLevel> levels = new List<EnchantmentLevel>();
		public List<ItemInfo.Type> itemTypes = new List<ItemInfo.Type>();

		public EnchantmentInfo()
		{
		}

		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("id", ref id);
			json.Get("n", ref name);
			json.Get("d", ref description);
			json.Get<EnchantmentLevel>("l", ref levels);
			json.GetEnumList<ItemInfo.Type>("iT", ref itemTypes);
			json.Get("iAA", ref isAutoAdd);
		}

		public string GetLabel()
		{
			return name;
		}

		public static string GetIconBackground(int id)
		{
			string ret;
			ret = "icon_enchantment_background";
			return ret;
		}

		public static string GetIconSprite(int id)
		{
			string ret;
			// For id 1300 this yields enchantments/icon_enchantment_1300.
			ret = "enchantments/icon_enchantment_" + id;
			return ret;
		}
	}
}
