/*
 * Holds display text read from JSON. It covers names and descriptions for bonus types and generic
 * stat types, dialogue lines keyed by a string id with a speaker id and button label, and general
 * content keyed by an integer id. LexiconGeneralIDs names four of those integer ids.
 */
using System;
using Client;

namespace Client.Data.Codex
{
    public class LexiconBonus : IJSONEntity
    {
        public virtual void PopulateFromJSON(JSONWrapper json) {
            // Armour is only the fallback handed to GetEnum for this entry's bonus type; the same
            // choice is made for stat types below.
            this.type = json.GetEnum<Bonus.Type>("t", Bonus.Type.Armour);
            json.Get("n", ref this.name);
            json.Get("d", ref this.description);
        }

        public Bonus.Type type;
        public string name;
        public string description;
    }

    public class LexiconDialogue : IJSONEntity
    {
        public virtual void PopulateFromJSON(JSONWrapper json) {
            // Dialogue ids are strings, unlike the integer ids of the other entries.
            json.Get("i", ref this.id);
            json.Get("p", ref this.personId);
            json.Get("t", ref this.text);
            json.Get("b", ref this.button);
        }

        public string id;
        public int personId;
        public string text;
        public string button;
    }

    public class LexiconGeneral : IJSONEntity
    {
        public virtual void PopulateFromJSON(JSONWrapper json) {
            json.Get("id", ref this.id);
            json.Get("c", ref this.content);
        }

        public int id;
        public string content;
    }

    public class LexiconGeneralIDs
    {
        public const int MISSION = 0;
        public const int CRYSTAL = 1;
        public const int ALLIANCE = 2;
        public const int BLUEPRINT = 3;
    }

    public class LexiconGenericStat : IJSONEntity
    {
        public virtual void PopulateFromJSON(JSONWrapper json) {
            this.type = json.GetEnum<GenericStat.Type>("t", GenericStat.Type.Armour);
            json.Get("n", ref this.name);
            json.Get("d", ref this.description);
        }

        public GenericStat.Type type;
        public string name;
        public string description;
    }
}
