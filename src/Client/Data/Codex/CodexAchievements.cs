/*
 * Holds achievement definitions parsed from JSON, saves the last payload to PlayerPrefs and
 * reloads it when the static instance is created. PopulateFromJSON replaces the list, rewrites the
 * saved copy and fires OnUpdate; GetAchievement then finds an entry by id, or returns null.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class CodexAchievements : IJSONEntity
	{
		public static readonly CodexAchievements instance = new CodexAchievements();
		
		/// <summary>
		/// Fired at the end of each PopulateFromJSON; the startup load fires before any handler
		/// exists, since subscribing first runs the static initialiser that builds the instance.
		/// </summary>
		public static event Action OnUpdate;
		
		#region data
		
		public int version { get; private set; }

		private List<AchievementInfo> achievements = new List<AchievementInfo>();

		#endregion

		public CodexAchievements()
		{
			if(!string.IsNullOrEmpty(cache))
				PopulateFromJSON(new JSONWrapper(cache));
		}

		public static string cache 
		{
			get { return PlayerPrefs.GetString("FreezerCodexAchievements", string.Empty); }
			set { PlayerPrefs.SetString("FreezerCodexAchievements", value); }
		}
		
		public void PopulateFromJSON(JSONWrapper json)
		{
			if(json == null) throw new UnityException("NOPE");
			
			this.version = json.GetInt("version", 0);
			
			achievements.Clear();
			json.Get<AchievementInfo>("achievements", ref achievements);

			cache = json.ToString();
			
			RaiseUpdateEvent();
		}
	
		public AchievementInfo GetAchievement(int id)
		{
			AchievementInfo achievementInfo = achievements.Find(obj => obj.id == id);
			return achievementInfo;
		}

		private void RaiseUpdateEvent()
		{
			if(OnUpdate != null) OnUpdate();
		}
	}
}
