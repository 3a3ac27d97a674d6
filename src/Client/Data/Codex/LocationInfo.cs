/*
 * Defines one map location read from JSON: its type, texts, region, defence layout, lore, map
 * position, visibility requirements, limitations and completion requirements. Default is the
 * fallback passed for the type.
 */
using System.Collections.Generic;
using System;

namespace Client.Data.Codex
{
    public class LocationInfo : IJSONEntity
    {
        public enum Type
        {
            Default,
            Corrupted
        }

        public virtual void PopulateFromJSON(JSONWrapper json) {
            // The id comes from "_id", not the "id" key most other definitions use.
            json.Get("_id", ref this.id);
            this.type = json.GetEnum<LocationInfo.Type>("t", LocationInfo.Type.Default);
            json.Get("n", ref this.name);
            json.Get("d", ref this.description);
            json.Get("c", ref this.completeText);
            json.Get("r", ref this.region);
            json.Get<DefenceDef>("def", ref this.defence);
            json.Get("l", ref this.lore);
            json.Get<MapPosition>("p", ref this.position);
            json.Get<Requirement>("vR", ref this.visReq);
            json.Get<LocationLimitation>("li", ref this.limitations);
            json.Get<LocationCompleteRequirement>("cR", ref this.completeRequirements);
        }

        public int id;
        public LocationInfo.Type type;
        public string name;
        public string description;
        public string completeText;
        public string region;
        /// <summary>
        /// Starts as a UserDefenceDef instance even though the field is typed as DefenceDef.
        /// </summary>
        public DefenceDef defence = new UserDefenceDef();
        public string lore;
        public MapPosition position = new MapPosition();
        public List<Requirement> visReq = new List<Requirement>();
        public List<LocationLimitation> limitations = new List<LocationLimitation>();
        public List<LocationCompleteRequirement> completeRequirements = new List<LocationCompleteRequirement>();
    }
}
