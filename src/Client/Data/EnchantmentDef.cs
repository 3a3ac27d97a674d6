/*
 * Stores an enchantment as an id and a level (inherited from BasicDef) and looks up its per-level
 * data in the CodexEnchantments catalogue. The level is used directly as an index into the
 * enchantment's levels list, so the lookups give null rather than reading past the end of that
 * list. Serialization adds the id on top of the base fields.
 */
using Client.Data.Codex;

namespace Client.Data
{
    public class EnchantmentDef : BasicDef
    {
        public int enchantmentId;

        public EnchantmentDef() : base()
        {
        }

        public override void PopulateFromJSON(JSONWrapper json)
        {
            base.PopulateFromJSON(json);
            json.Get("enchantmentId", ref this.enchantmentId);
        }

        protected override void CreateJSON()
        {
            base.CreateJSON();
            this.baseJson.Put("enchantmentId", this.enchantmentId);
        }

        public EnchantmentInfo GetInfo()
        {
            // Each call goes back to the catalogue, so the level helpers below look up the
            // enchantment again each time.
            return CodexEnchantments.instance.GetEnchantment(this.enchantmentId);
        }

        public EnchantmentLevel GetLevelInfo()
        {
            EnchantmentInfo info = this.GetInfo();
            // A level at or past the list length has no entry, so null is returned. For example,
            // with 3 levels, level 3 gives null.
            if (this.level >= info.levels.Count)
            {
                return null;
            }
            return this.GetInfo().levels[this.level];
        }

        public bool HasNextLevel()
        {
            // With 3 levels, level 1 has a next level (2 < 3) but level 2 does not.
            return this.level + 1 < this.GetInfo().levels.Count;
        }

        public EnchantmentLevel GetNextLevelInfo()
        {
            EnchantmentInfo info = this.GetInfo();
            // The top index has no successor, so null is returned when level is at or above
            // levels.Count - 1.
            if (this.level >= info.levels.Count - 1)
            {
                return null;
            }
            return info.levels[this.level + 1];
        }

        public bool IsUnlocked()
        {
            // A level above 0 is always unlocked. At level 0, the current level's requirements are
            // checked against the signed-in user's data.
            return this.level > 0 || Requirement.HasRequirements(ClientManager.client.userData, this.GetLevelInfo().requirements);
        }

        /// <summary>
        /// Only level and enchantmentId are copied into the new def.
        /// </summary>
        public EnchantmentDef Clone()
        {
            return new EnchantmentDef
            {
                level = this.level, 
                enchantmentId = this.enchantmentId
            };
        }

        public string Output()
        {
            return string.Concat(new object[]
            {
                "Level ",
                this.displayLevel,
                " ",
                this.GetInfo().name
            });
        }
    }
}
