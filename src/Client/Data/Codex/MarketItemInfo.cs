/*
 * Describes one market listing read from JSON: whether it is a user or guild listing, its item
 * kind and item id, total and per-user limits, an expiry date, a display order, offer text, costs
 * and visibility requirements.
 */
using System.Collections.Generic;
using System;

namespace Client.Data.Codex
{
    public class MarketItemInfo : IJSONEntity
    {
        public enum Type
        {
            Gear,
            Plants,
            Usables
        }

        public enum Category
        {
            User,
            Guild
        }

        public virtual void PopulateFromJSON(JSONWrapper json) {
            // User and Gear are the fallbacks passed for category and type.
            this.category = json.GetEnum<MarketItemInfo.Category>("ca", MarketItemInfo.Category.User);
            this.type = json.GetEnum<MarketItemInfo.Type>("t", MarketItemInfo.Type.Gear);
            json.Get("id", ref this.itemId);
            json.Get("l", ref this.limit);
            json.Get("lPU", ref this.limitPerUser);
            json.Get<MongoDate>("e", ref this.expiry);
            json.Get("o", ref this.order);
            json.Get("of", ref this.offer);
            // Costs and visibility requirements are emptied before their reads so entries from an
            // earlier populate are not kept.
            this.costs.Clear();
            json.Get<Cost>("c", ref this.costs);
            this.visRequirements.Clear();
            json.Get<Requirement>("vR", ref this.visRequirements);
        }

        public MarketItemInfo.Category category;
        public MarketItemInfo.Type type;
        public int itemId;
        public string offer = string.Empty;
        public List<Cost> costs = new List<Cost>();
        public MongoDate expiry = new MongoDate();
        public List<Requirement> visRequirements = new List<Requirement>();
        public int limit;
        public int limitPerUser;
        public int order;
    }
}
