/*
 * Achievement codex entry with its id, name, description, requirements, and rewarded items and
 * resources, filled from JSON.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class AchievementInfo : IJSONEntity
	{
		public int id = 0;
		public string name;
		public string description;
		public List<Requirement> requirements = new List<Requirement>();
		public List<ItemDef> rewardItems = new List<ItemDef>();
		public List<ResourceCollectionDef> rewardResources = new List<ResourceCollectionDef>();
		
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("_id", ref id);
			json.Get("name", ref name);
			json.Get("description", ref description);
			// Each list is emptied before its Get, so a repopulated entry holds only the
			// requirements and rewards from this JSON.
			requirements.Clear();
			json.Get<Requirement>("requirements", ref requirements);
			rewardItems.Clear();
			json.Get<ItemDef>("rewardItems", ref rewardItems);
			rewardResources.Clear();
			json.Get<ResourceCollectionDef>("rewardResources", ref rewardResources);
		}
	}
}
