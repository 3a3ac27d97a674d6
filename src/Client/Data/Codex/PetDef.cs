/*
 * Describes a pet, a dragon or a warthog, with its name, description and per-level data, read from
 * JSON.
 */
using System.Collections.Generic;
using System;

namespace Client.Data.Codex
{
    public class PetInfo : IJSONEntity
    {
        public enum Type
        {
            Dragon,
            Warthog
        }

        public virtual void PopulateFromJSON(JSONWrapper json) {
            // Dragon is the fallback passed for the type.
            this.type = json.GetEnum<PetInfo.Type>("t", PetInfo.Type.Dragon);
            json.Get("n", ref this.name);
            json.Get("d", ref this.description);
            json.Get<PetLevel>("l", ref this.levels);
        }

        public PetInfo.Type type;
        public string name;
        public string description;
        public List<PetLevel> levels = new List<PetLevel>();
    }
}
