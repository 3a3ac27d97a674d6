/*
 * Saved state of a placed defence, adding its type under key pT to the inherited JSON and reading
 * its level data from the defence codex.
 */
using Client.Data.Codex;

namespace Client.Data
{


    public class PlaceableStateDef : BasicDef
    {

        public PlaceableInfo.Type placeableType;

        public PlaceableStateDef()
        {

        }

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);
            // None is the default when pT is missing.
            this.placeableType = json.GetEnum<PlaceableInfo.Type>("pT", PlaceableInfo.Type.None);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            (base.baseJson).Put("pT", this.placeableType.ToString());
        }

        public PlaceableInfo GetInfo()
        {
            return CodexDefences.instance.Get(this.placeableType);
        }
        
        public PlaceableLevel GetLevelInfo()
        {
            // Indexes levels directly by level, so level must be a valid index into the codex
            // list.
            return this.GetInfo().levels[this.level];
        }

        public bool HasNextLevel()
        {
            return (this.level + 1) < this.GetInfo().levels.Count;
        }

        public PlaceableLevel GetNextLevelInfo()
        {
            PlaceableInfo info = this.GetInfo();
            // Uses the codex's maxLevel as the cap; at or above it there is no next level and null
            // is returned.
            if (this.level >= info.maxLevel)
                return null;

            return info.levels[this.level + 1];
        }

        public bool IsUnlocked()
        {
            // Any level above 0 counts as unlocked; at level 0 that level's requirements must be
            // met by the user data.
            return (this.level > 0) || Requirement.HasRequirements(ClientManager.client.userData, this.GetLevelInfo().requirements);
        }
    }
}
