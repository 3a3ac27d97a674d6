/*
 * Mail message record that reads and writes itself through JSONWrapper using short keys, carrying
 * attached items, individual troops, unit collections and two decision lists of ints.
 * PopulateFromJSON clears each list before filling it and marks every loaded item as not owned.
 * ConvertToJSON writes the same keys back, storing the type enum by its name.
 */
using System;
using System.Collections.Generic;
using Client.Data;
using Client.Data.Codex;

namespace Client.Data
{
    public class Mail : IJSONEncodable, IJSONEntity
    {
        public enum Type
        {
            Attack,
            Defence,
            Standard,
			VelriRa
        }

		public Mail.Type type;
        public string _id;
        public string fromId = string.Empty;
        public string toId = string.Empty;
        public string subject = string.Empty;
        public string message = string.Empty;
		public MongoDate dateAdded = new MongoDate();
		public List<ItemDef> items = new List<ItemDef>();
		public List<UnitIndDef> troops = new List<UnitIndDef>();
		public List<UnitCollectionDef> units = new List<UnitCollectionDef>();
		public List<int> itemDecisions = new List<int>();
		public List<int> troopDecisions = new List<int>();
		public int sequenceId;
		public int nextMailId;

        public Mail() : base()
        {
            
        }

        public void PopulateFromJSON(JSONWrapper json)
        {
			// Standard is the fallback handed to GetEnum, and ConvertToJSON writes
			// type.ToString(), so renaming an enum member changes the stored value.
			type = json.GetEnum<Type>("t", Type.Standard);
            json.Get("_id", ref _id);
            json.Get("fr", ref fromId);
            json.Get("to", ref toId);
            json.Get("st", ref subject);
            json.Get("m", ref message);
            json.Get<MongoDate>("dd", ref dateAdded);
            // Lists are cleared before each read so entries from an earlier population of this
            // object cannot carry over.
            items.Clear();
			json.Get<ItemDef>("i", ref items);
			// Items loaded from mail are flagged as not owned, overriding whatever the item JSON
			// set.
			foreach(ItemDef item in items)
			{
				item.isOwned = false;
			}

			troops.Clear();
			json.Get<UnitIndDef>("tr", ref troops);

			units.Clear();
			json.Get<UnitCollectionDef>("u", ref units);

			itemDecisions.Clear();
			json.Get("iD", ref itemDecisions);

			troopDecisions.Clear();
			json.Get("tD", ref troopDecisions);

			json.Get("sequenceId", ref sequenceId);
        }

        public virtual string ConvertToJSON()
        {
            JSONWrapper json = new JSONWrapper();
			json.Put("t", type.ToString());
            json.Put("_id", _id);
            json.Put("fr", fromId);
            json.Put("to", toId);
            json.Put("st", subject);
            json.Put("m", message);
            json.Put("dd", (IJSONEncodable)dateAdded);
			json.Put<ItemDef>("i", items);
			json.Put("iD", itemDecisions);
			json.Put<UnitIndDef>("tr", troops);
			json.Put("tD", troopDecisions);
			json.Put<UnitCollectionDef>("u", units);
			json.Put("sequenceId", sequenceId);

            return json.ConvertToJSON();
        }
    }
}
