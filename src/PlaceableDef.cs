/*
 * Describes one item placed on a defence map. It builds on the hex position with a catalogue type,
 * a destroyed flag, boosts, drop items, placement info and lives. Level data comes from
 * CodexDefences, indexed by the inherited level. Subclasses can expose inner placeable lists by
 * stat type. Credit cost is the sum of the boost credits here, and subclasses add more.
 */
using Client;
using Client.Data;
using Client.Data.Codex;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlaceableDef : HexEntityDef
{
    public PlaceableInfo.Type type;

    public bool isDestroyed;

    public float proximityBonus;

    public int amount;

    public bool isUpgraded;

    public bool isShowLevel;

    public List<BoostDef> boosts = new List<BoostDef>();

    public List<ItemDef> dropItems = new List<ItemDef>();

    /// <summary>
    /// Starts at -1 and is overwritten only when "li" is present.
    /// </summary>
    public int lives = -1;

    public PlaceablePositionInfoDef positionInfoDef = new PlaceablePositionInfoDef();

    public PlaceableDef() : base()
    {
    }

    public override void PopulateFromJSON(JSONWrapper json)
    {
        base.PopulateFromJSON(json);
        // A missing or unparseable type falls back to AmbushBush.
        this.type = json.GetEnum<PlaceableInfo.Type>("t", PlaceableInfo.Type.AmbushBush);
        // The destroyed flag is stored as 1 or 0, and any value other than 1 reads as false.
        this.isDestroyed = json.GetInt("iD", 0) == 1;
        // The lists are cleared before reading, so old boosts or drops are not kept when a key is
        // missing.
        this.boosts.Clear();
        json.Get<BoostDef>("b", ref this.boosts);
        this.dropItems.Clear();
        json.Get<ItemDef>("dI", ref this.dropItems);
        json.Get<PlaceablePositionInfoDef>("pI", ref this.positionInfoDef);
        json.Get("li", ref this.lives);
    }

    protected override void CreateJSON()
    {
        base.CreateJSON();
        // Subclasses write their own tag after this one, which replaces the value under "__type".
        this.baseJson.Put("__type", "Freezer\\data\\defence\\PlaceableDef");
        this.baseJson.Put("t", this.type.ToString());
        this.baseJson.Put("iD", (!this.isDestroyed ? 0 : 1));
        this.baseJson.Put<BoostDef>("b", this.boosts);
        this.baseJson.Put<ItemDef>("dI", this.dropItems);
        this.baseJson.Put("pI", this.positionInfoDef);
        this.baseJson.Put("li", this.lives);
    }

    public PlaceableStateDef GetState()
    {
        return ClientManager.client.userData.village.GetArchitect().GetPlaceableState(this.type);
    }

    public PlaceableInfo GetInfo()
    {
        return CodexDefences.instance.Get(this.type);
    }

    public PlaceableLevel GetLevel()
    {
        return this.GetInfo().levels[this.level];
    }

    public bool CanUpgrade()
    {
        // True while a higher level exists. For example, with 4 levels, levels 0 to 2 can upgrade.
        return this.level < this.GetInfo().levels.Count - 1;
    }

    public PlaceableLevel GetNextLevel()
    {
        PlaceableInfo info = this.GetInfo();
        if (this.level >= info.levels.Count - 1)
        {
            return null;
        }
        return this.GetInfo().levels[this.level + 1];
    }

    public PlaceableLevel GetPreviousLevel()
    {
        // Level 0 has no previous level, so null is returned.
        if (this.level <= 0)
        {
            return null;
        }
        return this.GetInfo().levels[this.level - 1];
    }

    public virtual List<PlaceableDef> GetInternalPlaceableListByStatType(GenericStat.Type type)
    {
        return null;
    }

    public virtual void SetInternalPlaceableListByStatType(GenericStat.Type type, List<PlaceableDef> unitList)
    {
        // Subclasses store the list themselves and then call this to raise the update.
        this.OnUpdated();
    }

    public void TriggerUpdate()
    {
        this.OnUpdated();
    }

    public override void Upgrade()
    {
        base.Upgrade();
    }

    /// <summary>
    /// Requires level to be at least 1, because GetPreviousLevel gives null at level 0. Boosts are
    /// trimmed before base.Downgrade, while GetLevel still gives the current level.
    /// </summary>
    public override void Downgrade()
    {
        int boostSlots = this.GetLevel().GetBoostSlots();
        int num = this.GetPreviousLevel().GetBoostSlots();
        // Removes as many boosts from the end as the slot count drops, and stops early if none are
        // left. For example, going from 3 slots to 1 with 3 boosts removes 2 boosts.
        for (int i = boostSlots - num; i > 0; i--)
        {
            if (this.boosts.Count > 0)
            {
                this.boosts.RemoveAt(this.boosts.Count - 1);
            }
        }
        base.Downgrade();
    }

    public virtual int GetAdditionalCreditCosts()
    {
        int num = 0;
        foreach (BoostDef boost in this.boosts)
        {
            // Sums the credits of each boost's current level. This is 0 when there are no boosts.
            num += boost.GetLevelInfo().credits;
        }
        return num;
    }

    public bool IsUnit()
    {
        return this.type == PlaceableInfo.Type.Soldier || this.type == PlaceableInfo.Type.Archer || this.type == PlaceableInfo.Type.Mage || this.type == PlaceableInfo.Type.Healer || this.type == PlaceableInfo.Type.Champion || this.type == PlaceableInfo.Type.CorruptedAgent;
    }

    public static string GetIconSprite(PlaceableInfo.Type type)
    {
        // Only the five listed unit types have their own icon. Every other type, including
        // CorruptedAgent, uses the default "icon_xp".
        switch (type)
        {
            case PlaceableInfo.Type.Soldier:
                return "icon_c_warrior";
            case PlaceableInfo.Type.Archer:
                return "icon_c_archer";
            case PlaceableInfo.Type.Mage:
                return "icon_c_mage";
            case PlaceableInfo.Type.Healer:
                return "icon_c_preist";
            case PlaceableInfo.Type.Champion:
                return "icon_c_champion";
            default:
                return "icon_xp";
        }
    }
}
