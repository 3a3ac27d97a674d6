/*
 * Records one camp raid: who attacked and defended, its status and how it ended, the gold and
 * trophies involved, and the troops each side brought and lost. All of this is converted to and
 * from JSON under short keys. GetDefendingTroopsPercentKilled derives a summary figure from the
 * two defender troop lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Client.Data.Codex
{
	public class CampRaidReport : IJSONEncodable, IJSONEntity
	{
		public enum Status
		{
			Blank,
			InProgress,
			Completed,
			PendingDefender
		}
		
		public enum FinishType
		{
			Pending,
			Completed,
			Retreated,
			Abandoned,
			WaitCancelled,
			DefenderInvalid
		}
		
		public string id;
		public MongoDate date = new MongoDate();
		public Status status;
		public FinishType finishType;
		public bool wasRaided;
		public int goldLoot;
		public int trophies;
		public string attacker;
		public int attackerLevel;
		public string defender;
		public int sequenceId;
		public int nextReportId;
		
		public List<UnitIndDef> attTroops = new List<UnitIndDef>();
		public List<UnitIndDef> defTroops = new List<UnitIndDef>();
		public List<UnitIndDef> attTroopsKilled = new List<UnitIndDef>();
		public List<UnitIndDef> defTroopsKilled = new List<UnitIndDef>();
		
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("_id", ref id);
			json.Get("sD", ref date);
			status = json.GetEnum<Status>("s", Status.Blank);
			// A missing status reads as Blank, but a missing finish type reads as Abandoned, not
			// Pending.
			finishType = json.GetEnum<FinishType>("fT", FinishType.Abandoned);

			json.Get("wR", ref wasRaided);
			json.Get("gL", ref goldLoot);
			json.Get("tr", ref trophies);
			json.Get("at", ref attacker);
			json.Get("aL", ref attackerLevel);
			json.Get("de", ref defender);
			
			// Each troop list is emptied before reading so a reused report does not keep entries
			// from an earlier load.
			attTroops.Clear();
			json.Get<UnitIndDef>("aT", ref attTroops);
			defTroops.Clear();
			json.Get<UnitIndDef>("dT", ref defTroops);
			attTroopsKilled.Clear();
			json.Get<UnitIndDef>("aTK", ref attTroopsKilled);
			defTroopsKilled.Clear();
			json.Get<UnitIndDef>("dTK", ref defTroopsKilled);
			
			json.Get("sId", ref sequenceId);
		}

		public virtual string ConvertToJSON()
		{
			var json = new JSONWrapper();
			json.Put("_id", id);
			json.Put("sD", date);
			json.Put("s", status.ToString());
			json.Put("fT", finishType.ToString());
			json.Put("wR", wasRaided);
			json.Put("gL", goldLoot);
			json.Put("tr", trophies);
			json.Put("at", attacker);
			json.Put("aL", attackerLevel);
			json.Put("de", defender);
			json.Put<UnitIndDef>("aT",attTroops);
			json.Put<UnitIndDef>("dT", defTroops);
			json.Put<UnitIndDef>("aTK", attTroopsKilled);
			json.Put<UnitIndDef>("dTK", defTroopsKilled);
			json.Put("sId", sequenceId);
			return json.ConvertToJSON();
		}
		
		public int GetDefendingTroopsPercentKilled()
		{
			// Compares list entry counts and returns 0 when there are no defending entries,
			// avoiding division by zero; for example, 1 killed of 3 gives 33.3, rounded to 33.
			return defTroops.Count == 0 ? 0 : Mathf.RoundToInt((float)defTroopsKilled.Count / (float)defTroops.Count * 100.0f);
		}
	}
}
