/*
 * A player's defence for one region. It holds a sync id, a faction, a region id, a level and the
 * layout in DefenceDataDef. Every local change (upgrade, dragon add or remove, placeable upgrades)
 * bumps localSyncId. Upgrade limits are read from the region's level list in CodexWorld. The class
 * saves to and loads from short JSON keys.
 */
using Client.Data.Codex;
using System;

namespace Client.Data
{
  public class DefenceDef : IJSONEncodable, IJSONEntity
    {
        public DefenceDataDef data = new DefenceDataDef();

        /// <summary>
        /// syncId comes from "sId". localSyncId counts local edits, and ResetSync sets it back to
        /// 0.
        /// </summary>
        public int syncId;

        public FactionType factionType;

        public string regionId;

        public int level;

        protected JSONWrapper baseJson;

        public int localSyncId;

        public int localSaveSyncId;

        public void IncSyncId()
        {
            ++this.localSyncId;
        }

        public virtual void PopulateFromJSON(JSONWrapper json)
        {
            json.Get("sId", ref this.syncId);
            // A missing or unknown "fT" gives FactionType.NORMAL.
            this.factionType = json.GetEnum<FactionType>("fT", FactionType.NORMAL);
            json.Get("r", ref this.regionId);
            json.Get("l", ref this.level);
            json.Get<DefenceDataDef>("d", ref this.data);
        }

        public string ConvertToJSON()
        {
            this.baseJson = new JSONWrapper();
            this.CreateJSON();
            return this.baseJson.ConvertToJSON();
        }

        protected virtual void CreateJSON()
        {
            this.baseJson.Put("sId", this.syncId);
            // The faction is saved as its enum name, which GetEnum reads back on load.
            this.baseJson.Put("fT", this.factionType.ToString());
            this.baseJson.Put("r", this.regionId);
            this.baseJson.Put("l", this.level);
            // The cast picks the Put overload for encodable objects, so the layout is written
            // through its own ConvertToJSON.
            this.baseJson.Put("d", (IJSONEncodable)this.data);
        }

        /// <summary>
        /// The base class has no level info and returns null.
        /// </summary>
        public virtual RegionDefenceLevel GetLevelInfo()
        {
            return null;
        }

        public int displayLevel
        {
            get
            {
                return this.level + 1;
            }
        }

        /// <summary>
        /// The level stops at the region's last level index. Example: with 3 region levels the cap
        /// is 2, shown as displayLevel 3. The sync id goes up even when the level is already at the
        /// cap.
        /// </summary>
        public virtual void Upgrade()
        {
            if (this.level < CodexWorld.instance.GetRegion(this.regionId).levels.Count - 1)
                ++this.level;
            this.IncSyncId();
        }

        public bool CanUpgrade()
        {
            return this.level < CodexWorld.instance.GetRegion(this.regionId).levels.Count - 1;
        }

        /// <summary>
        /// Builds a defence for region "a", with its layout loaded from a wrapper built on a fixed
        /// string and every other field left at its default.
        /// </summary>
        public static DefenceDef GetIntroDefence()
        {
            DefenceDef defenceDef = new DefenceDef();
            defenceDef.regionId = "a";
            DefenceDataDef defenceDataDef = new DefenceDataDef();
            defenceDataDef.PopulateFromJSON(new JSONWrapper("json"));
            defenceDef.data = defenceDataDef;
            return defenceDef;
        }

        /// <summary>
        /// Appends the dragon without checking whether one is already present.
        /// </summary>
        public void AddDragon(PlaceableDef dragonDef)
        {
            this.data.placeables.Add(dragonDef);
            this.IncSyncId();
        }

        /// <summary>
        /// Removes every Dragon and RareDragon placeable, whatever def is passed in.
        /// </summary>
        public void RemoveDragon(PlaceableDef dragonDef)
        {
            this.data.placeables.RemoveAll(obj => obj.type == Client.Data.Codex.PlaceableInfo.Type.Dragon || obj.type == Client.Data.Codex.PlaceableInfo.Type.RareDragon);
            this.IncSyncId();
        }

        /// <summary>
        /// Returns the first Dragon or RareDragon placeable, or null if there is none.
        /// </summary>
        public PlaceableDef GetDragon()
        {
            return this.data.placeables.Find(obj =>
            {
                if (obj.type != Client.Data.Codex.PlaceableInfo.Type.Dragon)
                    return obj.type == Client.Data.Codex.PlaceableInfo.Type.RareDragon;
                return true;
            });
        }

        public bool HasDragon()
        {
            // The is test is false for null, so this is true only when a dragon was found.
            return this.GetDragon() is PlaceableDef;
        }

        /// <summary>
        /// Upgrades every placeable of the given type that can upgrade. It bumps the sync id once
        /// if any changed and returns whether any did.
        /// </summary>
        public bool UpgradeDefenceType(Client.Data.Codex.PlaceableInfo.Type placeableType)
        {
            bool flag = false;
            foreach (PlaceableDef placeableDef in this.data.placeables)
            {
                if (placeableDef.type == placeableType && placeableDef.CanUpgrade())
                {
                    flag = true;
                    placeableDef.Upgrade();
                }
            }
            if (flag)
                this.IncSyncId();
            return flag;
        }

        public void ResetSync()
        {
            this.localSyncId = 0;
        }
    }
}
