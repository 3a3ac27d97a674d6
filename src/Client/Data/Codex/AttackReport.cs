/*
 * Describes one attack between an attacker and a defender: region, destruction percentage, loot,
 * per-side results, rating change, hero, and the troops and items used. PopulateFromJSON and
 * ConvertToJSON use the same short keys for every field except nextReportId, so a report written
 * by one is readable by the other. GetTroopsSummary merges the used, killed and upgraded troop
 * lists into one list.
 */
using System;
using System.Collections.Generic;

namespace Client.Data.Codex
{
	public class AttackReport : IJSONEncodable, IJSONEntity
	{

		public string id;
		public MongoDate date = new MongoDate();
		public string region;
		public float percentageDestroyed;
		public bool wasLooted;
		public int goldLooted;
		public List<DestroyedPlaceableDef> defencesDestroyed = new List<DestroyedPlaceableDef>();
		public string attacker;
		public string defender;
		public AttackUserResult defenderResult = new AttackUserResult();
		public AttackUserResult attackerResult = new AttackUserResult();
		public int ratingChange;
		public int sequenceId;
		public int nextReportId;
		public bool hasCollectedXP;
		public bool hasCollectedLoot;
		public bool hasSuccessfullyRevenged;
		public int attackerLevel;
		public string attackerAlliance = string.Empty;
		public HeroInstanceDef heroInstanceDef = new HeroInstanceDef();
		public List<UnitDef> unitsUsed = new List<UnitDef>();
		public List<UnitIndDef> troopsUsed = new List<UnitIndDef>();		
		public List<UnitIndDef> troopsKilled = new List<UnitIndDef>();
		public List<UnitIndDef> troopsUpgraded = new List<UnitIndDef>();
		public bool isDevicesUpgraded;
		public List<ItemDef> itemsUsed = new List<ItemDef>();
		
		
		public virtual void PopulateFromJSON(JSONWrapper json)
		{
			json.Get("_id", ref id);
			json.Get("d", ref date);
			json.Get("r", ref region);
			json.Get("pD", ref percentageDestroyed);
			
			
			// Emptied before reading, so the list reflects this JSON rather than entries left from
			// an earlier populate of the same report.
			defencesDestroyed.Clear();
			json.Get<DestroyedPlaceableDef>("dD", ref defencesDestroyed);
			
			
			
			// wasLooted is stored as an int: it is true only when wL reads as exactly 1, so 0, 2
			// or any other value gives false.
			wasLooted = json.GetInt("wL") == 1;
			json.Get("gL", ref goldLooted);
			json.Get("at", ref attacker);
			json.Get("de", ref defender);
			json.Get("dR", ref defenderResult);
			json.Get("aR", ref attackerResult);
			json.Get("rC", ref ratingChange);
			json.Get("sId", ref sequenceId);
			
			json.Get("hCXP", ref hasCollectedXP);
			json.Get("hCL", ref hasCollectedLoot);
			json.Get("hSR", ref hasSuccessfullyRevenged);
			json.Get("aL", ref attackerLevel);
			json.Get("aA", ref attackerAlliance);
			json.Get("hD", ref heroInstanceDef);
			// unitsUsed (UnitDef) and troopsUsed (UnitIndDef) are separate lists, kept under uU
			// and tU.
			unitsUsed.Clear();
			json.Get<UnitDef>("uU", ref unitsUsed);
			
			troopsUsed.Clear();
			json.Get<UnitIndDef>("tU", ref troopsUsed);
			troopsKilled.Clear();
			json.Get<UnitIndDef>("tK", ref troopsKilled);
			troopsUpgraded.Clear();
			json.Get<UnitIndDef>("tUp", ref troopsUpgraded);
			json.Get("iDU", ref isDevicesUpgraded);			
						
			itemsUsed.Clear();
			json.Get<ItemDef>("iU", ref itemsUsed);
		}

		public virtual string ConvertToJSON()
		{
			var json = new JSONWrapper();
			json.Put("_id", id);
			json.Put("d", date);
			json.Put("r",region);
			json.Put("pD",percentageDestroyed);
			json.Put("dD", defencesDestroyed);
			// Written as 1 or 0 to match the int check in PopulateFromJSON.
			json.Put("wL",  wasLooted ? 1 : 0 );
			json.Put("gL",  goldLooted);
			json.Put("at", attacker);
			json.Put("de", defender);
			json.Put("dR", defenderResult);
			json.Put("aR", attackerResult);
			json.Put("rC", ratingChange);
			json.Put("sId", sequenceId);
			
			json.Put("hCXP", hasCollectedXP);
			json.Put("hCL", hasCollectedLoot);
			json.Put("hSR", hasSuccessfullyRevenged);
			json.Put("aL", attackerLevel);
			json.Put("aA", attackerAlliance);
			json.Put("hD", heroInstanceDef);
			json.Put<UnitDef>("uU", unitsUsed);
			
			json.Put<UnitIndDef>("tU", troopsUsed);
			json.Put<UnitIndDef>("tK", troopsKilled);
			json.Put<UnitIndDef>("tUp", troopsUpgraded);
			json.Put("iDU", isDevicesUpgraded);
			json.Put<ItemDef>("iU", itemsUsed);
			
			return json.ConvertToJSON();
		}
		
		
		public List<UnitIndDef> GetTroopsSummary()
		{
			// A new list with the entries of troopsUsed in the same order; each entry is then
			// matched by id against troopsKilled and troopsUpgraded, so an id found in both gets
			// isKilled and isUpgraded set.
			List<UnitIndDef> troops = new List<UnitIndDef>(troopsUsed);
			
			foreach (UnitIndDef t in troops)
				{
					var cT = t;
					if (troopsKilled.Exists(obj => obj.id == cT.id))
					{
						cT.isKilled = true;
					}
					if (troopsUpgraded.Exists(obj => obj.id == cT.id))
					{
						cT.isUpgraded = true;
					}

				}
				// Logs the summary size to the Unity console on each call.
				UnityEngine.Debug.Log("---troops.COunt:"+troops.Count);
			return troops;
		}


	}
}
