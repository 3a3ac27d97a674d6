/*
 * Stores buff definitions from JSON and saves the payload to PlayerPrefs so the static instance
 * can reload it on creation; callers get the full list or a lookup by id.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class CodexBuffs : IJSONEntity
	{
		public static readonly CodexBuffs instance = new CodexBuffs();
		
		public static event Action OnUpdate;
		
		#region data
		
		public int version { get; private set; }

		private List<BuffInfo> buffs = new List<BuffInfo>();

		#endregion

		public CodexBuffs()
		{
			if(!string.IsNullOrEmpty(cache))
				PopulateFromJSON(new JSONWrapper(cache));
		}

		public static string cache 
		{
			get { return PlayerPrefs.GetString("FreezerCodexBuffs", string.Empty); }
			set { PlayerPrefs.SetString("FreezerCodexBuffs", value); }
		}
		
		public void PopulateFromJSON(JSONWrapper json)
		{
			if(json == null) throw new UnityException("NOPE");
			
			this.version = json.GetInt("version", 0);

			buffs.Clear();
			json.Get<BuffInfo>("buffs", ref buffs);

			cache = json.ToString();
			
			RaiseUpdateEvent();
		}
	
		public List<BuffInfo> GetAllBuffs()
		{
			// Returns the live list, not a copy, so caller edits change the codex and the next
			// PopulateFromJSON empties the list callers hold.
			return buffs;
		}

		public BuffInfo GetBuff(int id)
		{
			BuffInfo buffInfo = buffs.Find(obj => obj.id == id);
			return buffInfo;
		}

		private void RaiseUpdateEvent()
		{
			if(OnUpdate != null) OnUpdate();
		}
	}
}
