/*
 * Holds one news entry read from short JSON keys, with its dates, text, visibility requirements
 * and an optional link.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
    public class NewsItemInfo : IJSONEntity
    {
        public virtual void PopulateFromJSON(JSONWrapper json) {
            json.Get("id", ref this.itemId);
            json.Get<MongoDate>("dC", ref this.date);
            json.Get<MongoDate>("e", ref this.expiry);
            json.Get("t", ref this.title);
            json.Get("d", ref this.description);
            // Cleared first so that repopulating an existing item replaces its requirements
            // instead of appending to them.
            this.visRequirements.Clear();
            json.Get<Requirement>("vR", ref this.visRequirements);
            json.Get("lU", ref this.linkURL);
            json.Get("lT", ref this.linkTitle);
        }

        /// <summary>
        /// Compares server-adjusted UTC seconds with the expiry seconds; an item is still live at
        /// the exact expiry second.
        /// </summary>
        public bool HasExpired() {
            return ClientManager.client.serverAdjustedUTC.sec > this.expiry.sec;
        }

        public int itemId;
        public MongoDate date = new MongoDate();
        public MongoDate expiry = new MongoDate();
        public string title = string.Empty;
        public string description = string.Empty;
        public List<Requirement> visRequirements = new List<Requirement>();
        public string linkURL = string.Empty;
        public string linkTitle = string.Empty;
    }
}
