/*
 * Holds enchantment definitions parsed from JSON, keeps the payload in PlayerPrefs and restores it
 * when the static instance is built. CodexItems resolves enchantment blueprints through
 * GetEnchantment, so this list must be loaded before item data for those links to be made.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class CodexEnchantments : IJSONEntity
	{
		public static readonly CodexEnchantments instance = new CodexEnchantments();
		
		public static event Action OnUpdate;
		
		#region data
		
		public int version { get; private set; }

		private List<EnchantmentInfo> enchantments = new List<EnchantmentInfo>();

		#endregion

		public CodexEnchantments()
		{
			if(!string.IsNullOrEmpty(cache))
				PopulateFromJSON(new JSONWrapper(cache));
		}

		public static string cache 
		{
			get { return PlayerPrefs.GetString("FreezerCodexEnchantments", string.Empty); }
			set { PlayerPrefs.SetString("FreezerCodexEnchantments", value); }
		}
		
		public void PopulateFromJSON(JSONWrapper json)
		{
			if(json == null) throw new UnityException("NOPE");
			
			this.version = json.GetInt("version", 0);

			enchantments.Clear();
			json.Get<EnchantmentInfo>("enchantments", ref enchantments);

			cache = json.ToString();
			
			RaiseUpdateEvent();
		}
	
		public List<EnchantmentInfo> GetAllEnchantments()
		{
			return enchantments;
		}

		public EnchantmentInfo GetEnchantment(int id)
		{
			// Returns the first entry with the id, or null when none matches; a null result makes
			// CodexItems leave that blueprint unlinked.
			EnchantmentInfo enchantmentInfo = enchantments.Find(obj => obj.id == id);
			return enchantmentInfo;
		}

		private void RaiseUpdateEvent()
		{
			if(OnUpdate != null) OnUpdate();
		}
	}
}
