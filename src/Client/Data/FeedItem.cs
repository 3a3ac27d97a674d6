/*
 * Models chat and other feed entries read from JSON. A static table maps a type tag to a
 * constructor so the right subclass can be created. FeedItem reads the common id, type and date,
 * and ChatFeedItem adds the sender, rank, privilege and message text after calling the base
 * reader.
 */
using System;
using System.Collections.Generic;

namespace Client.Data
{
    public class ChatFeedItem : FeedItem
    {
        public int rank;

        public int privilege;

        public string user = string.Empty;

        public string message = string.Empty;

        public ChatFeedItem()
            : base()
        {
        }

        public override void PopulateFromJSON(JSONWrapper json)
        {
            // The base fields are read first, and then the chat-specific fields are added.
            base.PopulateFromJSON(json);
            json.Get("user", ref this.user);
            json.Get("rank", ref this.rank);
            json.Get("message", ref this.message);
            json.Get("privilege", ref this.privilege);
        }
    }

    public class FeedItem : IJSONEntity
    {
        public enum Type
        {
            GLOBAL,
            ALLIANCE
        }

        public string id;

        public string type;

        public MongoDate dateAdded = new MongoDate();

        /// <summary>
        /// Maps a type tag string to a constructor delegate, which lets a JSON reader create the
        /// matching FeedItem subclass.
        /// </summary>
        public static Dictionary<string, JSONWrapper.GetDefaultEntity> factorys;

        static FeedItem()
        {
            FeedItem.factorys = new Dictionary<string, JSONWrapper.GetDefaultEntity>();
            // This tag creates a ChatFeedItem.
            FeedItem.factorys.Add("Freezer\\data\\feed\\ChatFeedItem", () => new ChatFeedItem());
            // The empty-string key creates a plain FeedItem.
            FeedItem.factorys.Add(string.Empty, () => new FeedItem());
        }

        public virtual void PopulateFromJSON(JSONWrapper json)
        {
            json.Get("id", ref this.id);
            json.Get("type", ref this.type);
            json.Get<MongoDate>("dateAdded", ref this.dateAdded);
        }
    }
}
