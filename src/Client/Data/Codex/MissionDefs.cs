/*
 * Defines a mission read from JSON, with its texts, rewards, activation and completion
 * requirements, completion costs, an optional timer and a location. PopulateFromJSON empties each
 * list before its read and marks every reward item as not owned. GetIconInfo maps a mission type
 * to a fresh icon description. IsOpenUrl and GetOpenUrl treat an OpenURL completion requirement as
 * carrying a URL in its targetType.
 */
using System.Collections.Generic;

namespace Client.Data.Codex
{
    public class MissionInfo : IJSONEntity
    {
        public enum Type
        {
            Corrupted,
            PvP,
            Item,
            Village,
            Weapons,
            Armour,
            Troop,
            Guild,
            Market,
            GoldMine,
            Armoury,
            Laboratory,
            Inventory,
            Dragon,
            Heart,
            Army,
            Misc
        }

        public virtual void PopulateFromJSON(JSONWrapper json) {
            json.Get("id", ref this.id);
            json.Get("n", ref this.name);
            json.Get("iA", ref this.isActive);
            // The type is under "ty", while "t" is the time, read below; Misc is the fallback.
            this.type = json.GetEnum<MissionInfo.Type>("ty", MissionInfo.Type.Misc);
            json.Get("d", ref this.description);
            json.Get("iT", ref this.intermediateText);
            json.Get("cT", ref this.completeText);
            json.Get("nT", ref this.needText);
            json.Get("r", ref this.region);
            // rewardResources is a single object, not a list, so it is read in without being
            // cleared first.
            json.Get<ResourceCollectionDef>("rR", ref this.rewardResources);
            this.rewardItems.Clear();
            json.Get<ItemDef>("rI", ref this.rewardItems);
            // Every reward item is flagged as not owned after the read, overriding any value the
            // read set.
            this.rewardItems.ForEach((ItemDef obj) => {
                obj.isOwned = false;
            });
            json.Get("xp", ref this.rewardXP);
            this.activeRequirements.Clear();
            // Activation requirements, completion costs and completion requirements are each
            // emptied before their reads so an earlier populate leaves nothing behind.
            json.Get<Requirement>("aR", ref this.activeRequirements);
            this.completeCosts.Clear();
            json.Get<Cost>("cC", ref this.completeCosts);
            this.completeRequirements.Clear();
            json.Get<Requirement>("cR", ref this.completeRequirements);
            // The time in "t" drives IsTimed; 0 means untimed.
            json.Get("t", ref this.time);
            json.Get("l", ref this.locationId);
        }

        /// <summary>
        /// Only a positive time counts: 300 is timed, 0 or any negative value is not.
        /// </summary>
        public bool IsTimed() {
            return this.time > 0;
        }

        /// <summary>
        /// Each call builds a new MissionIconInfo, so changing the result does not affect later
        /// calls. Weapons, Armour and Misc have no case and get the default: quest icon, container
        /// background, size 48. Cases that do not set type keep MissionIconInfo's own default type.
        /// </summary>
        public static MissionIconInfo GetIconInfo(Type type)
        {
            switch (type) {
                case Type.Corrupted:
                    // Sizes are 36, 40 or 48 depending on the case.
                    return new MissionIconInfo() {
                        iconPath = "icon_map_corrupted",
                        backgroundPath = "button_circle_corrupted",
                        size = 36
                    };
                // PvP shares the corrupted background rather than the container one used by most
                // types.
                case Type.PvP:
                    return new MissionIconInfo() {
                        iconPath = "icon_goldtrophy",
                        backgroundPath = "button_circle_corrupted",
                        size = 36
                    };
                case Type.Village:
                    return new MissionIconInfo() {
                        iconPath = "icon_map_village",
                        backgroundPath = "button_circle_container",
                        size = 36
                    };
                // Item and the default case give the same icon, background and size 48.
                case Type.Item:
                    return new MissionIconInfo() {
                        iconPath = "icon_quest",
                        backgroundPath = "button_circle_container",
                        size = 48
                    };
                case Type.Troop:
                    return new MissionIconInfo() {
                        iconPath = "icon_armour_weapon",
                        backgroundPath = "button_circle_container",
                        size = 36
                    };
                case Type.Guild:
                    return new MissionIconInfo() {
                        iconPath = "icon_guild",
                        backgroundPath = "button_circle_container",
                        size = 48
                    };
                case Type.Market:
                    return new MissionIconInfo() {
                        iconPath = "icon_merchant",
                        backgroundPath = "button_circle_container",
                        size = 48
                    };
                // GoldMine, Armoury, Laboratory and Army set type to SPRITE_UI explicitly.
                case Type.GoldMine:
                    return new MissionIconInfo() {
                        type = MissionIconInfo.Type.SPRITE_UI,
                        iconPath = "icon_map_goldmine",
                        backgroundPath = "button_circle_container",
                        size = 40
                    };
                case Type.Armoury:
                    return new MissionIconInfo() {
                        type = MissionIconInfo.Type.SPRITE_UI,
                        iconPath = "icon_village_armory",
                        backgroundPath = "button_circle_container",
                        size = 48
                    };
                case Type.Laboratory:
                    return new MissionIconInfo() {
                        type = MissionIconInfo.Type.SPRITE_UI,
                        iconPath = "icon_village_laboratory",
                        backgroundPath = "button_circle_container",
                        size = 48
                    };
                case Type.Inventory:
                    return new MissionIconInfo() {
                        iconPath = "icon_inventorycrate",
                        backgroundPath = "button_circle_container",
                        size = 40
                    };
                case Type.Dragon:
                    // Dragon alone uses RESOURCES, with a folder-style path instead of a bare
                    // sprite name.
                    return new MissionIconInfo() {
                        type = MissionIconInfo.Type.RESOURCES,
                        iconPath = "defences/Dragon",
                        backgroundPath = "button_circle_container",
                        size = 48
                    };
                case Type.Heart:
                    return new MissionIconInfo() {
                        iconPath = "icon_equip_hp",
                        backgroundPath = "button_circle_container",
                        size = 48
                    };
                case Type.Army:
                    return new MissionIconInfo() {
                        type = MissionIconInfo.Type.SPRITE_UI,
                        iconPath = "icon_army_rating",
                        backgroundPath = "button_circle_container",
                        size = 48
                    };
                default:
                    return new MissionIconInfo() {
                        iconPath = "icon_quest",
                        backgroundPath = "button_circle_container",
                        size = 48
                    };
            }
        }

        /// <summary>
        /// True when any completion requirement is of type OpenURL; GetOpenUrl reads the URL from
        /// the first one.
        /// </summary>
        public bool IsOpenUrl() {
            return this.completeRequirements.Exists((Requirement obj) => {
                return obj.type == Requirement.Type.OpenURL;
            });
        }

        public string GetOpenUrl() {
            // Takes the first OpenURL requirement; an empty string means none exists, though a
            // requirement with an empty targetType gives the same result.
            Requirement requirement = this.completeRequirements.Find((Requirement obj) => {
                return obj.type == Requirement.Type.OpenURL;
            });
            if (requirement != null) {
                return requirement.targetType;
            }
            return string.Empty;
        }

        public int id;
        public string name;
        public bool isActive;
        public MissionInfo.Type type;
        public string description;
        public string intermediateText;
        /// <summary>
        /// needText starts empty while the other texts start null until read.
        /// </summary>
        public string needText = string.Empty;
        public string completeText;
        public string region;
        public ResourceCollectionDef rewardResources = new ResourceCollectionDef();
        public List<ItemDef> rewardItems = new List<ItemDef>();
        public int rewardXP;
        public List<Requirement> activeRequirements = new List<Requirement>();
        public List<Cost> completeCosts = new List<Cost>();
        public List<Requirement> completeRequirements = new List<Requirement>();
        public int time;
        /// <summary>
        /// Starts at -1; the read may replace it with the location id from "l".
        /// </summary>
        public int locationId = -1;
    }
}
