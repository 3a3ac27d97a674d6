/*
 * Describes one condition for completing a location, read from and written to JSON under the same
 * four keys. CheckAgainst compares a required condition with an action that happened.
 */
using System;

namespace Client.Data.Codex
{
    public class LocationCompleteRequirement : IJSONEncodable, IJSONEntity
    {
        public enum Type
        {
            LootMine,
            DefeatPlaceable,
            DefeatAllPlaceables,
            DefeatAllUnits,
            DefeatEverything,
            ReachSection,
            LootItem
        }

        public void PopulateFromJSON(JSONWrapper json) {
            this.type = json.GetEnum<LocationCompleteRequirement.Type>("t", LocationCompleteRequirement.Type.LootMine);
            json.Get("tt", ref this.targetType);
            json.Get("ti", ref this.targetId);
            json.Get("a", ref this.amount);
        }

        public virtual string ConvertToJSON() {
            JSONWrapper json = new JSONWrapper();
            // Written by enum name, e.g. "ReachSection", not by number.
            json.Put("t", this.type.ToString());
            json.Put("tt", this.targetType);
            json.Put("ti", this.targetId);
            json.Put("a", this.amount);
            return json.ConvertToJSON();
        }

        /// <summary>
        /// Matches on type, targetType and targetId only; amount is not compared, so a requirement
        /// of 5 and an action of 1 with the same target match.
        /// </summary>
        public static bool CheckAgainst(LocationCompleteRequirement requirement, LocationCompleteRequirement action)
        {
            return requirement.type == action.type && requirement.targetType == action.targetType && requirement.targetId == action.targetId;
        }

        public LocationCompleteRequirement.Type type;
        public string targetType = string.Empty;
        public int targetId;
        public int amount;
    }
}
