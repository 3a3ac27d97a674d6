/*
 * Describes one restriction on a location, such as a party or item limit, with a target and an
 * amount; it reads and writes the same four JSON keys.
 */
using System;

namespace Client.Data.Codex
{
    public class LocationLimitation : IJSONEncodable, IJSONEntity
    {
        public enum Type
        {
            PartyLimit,
            ItemLimit,
            None
        }

        public void PopulateFromJSON(JSONWrapper json) {
            // None is the fallback passed for the type.
            this.type = json.GetEnum<LocationLimitation.Type>("t", LocationLimitation.Type.None);
            json.Get("tt", ref this.targetType);
            json.Get("ti", ref this.targetId);
            json.Get("a", ref this.amount);
        }

        public virtual string ConvertToJSON() {
            JSONWrapper json = new JSONWrapper();
            // The type is written by name, e.g. "PartyLimit".
            json.Put("t", this.type.ToString());
            json.Put("tt", this.targetType);
            json.Put("ti", this.targetId);
            json.Put("a", this.amount);
            return json.ConvertToJSON();
        }

        public LocationLimitation.Type type;
        public string targetType = string.Empty;
        public int targetId;
        public int amount;
    }
}
