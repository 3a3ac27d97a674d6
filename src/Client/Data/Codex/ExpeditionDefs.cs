/*
 * Describes one expedition, filled by PopulateFromJSON from short keys: id, name, description,
 * activation requirements, a time, a location factor and a map position.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
    public class ExpeditionInfo : IJSONEntity
    {
        public virtual void PopulateFromJSON(JSONWrapper json) {
            json.Get("id", ref this.id);
            json.Get("n", ref this.name);
            json.Get("d", ref this.description);
            // Emptied before the read so requirements from an earlier populate of the same object
            // are not kept.
            this.activeRequirements.Clear();
            json.Get<Requirement>("aR", ref this.activeRequirements);
            json.Get("t", ref this.time);
            json.Get("l", ref locationFactor);
            json.Get<MapPosition>("p", ref this.position);
        }

        public int id;
        public string name;
        public string description = string.Empty;
        public List<Requirement> activeRequirements = new List<Requirement>();
        public int time;
        public int locationFactor;
        public string regionId = string.Empty;
        public MapPosition position = new MapPosition();
    }
}
