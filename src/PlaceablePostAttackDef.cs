/*
 * Holds a placeable's state after an attack: type, destroyed flag, boosts, and an extra world
 * position and amount. It reuses the base hex position and rotation. Only the type, destroyed flag
 * and boosts are added to the JSON, and finalPos and amount are not read or written here.
 */
using Client.Data;
using Client.Data.Codex;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlaceablePostAttackDef : HexEntityDef
{
    public PlaceableInfo.Type type;

    public bool isDestroyed;

    public int amount;

    public Vector3 finalPos = Vector3.zero;

    public List<BoostDef> boosts = new List<BoostDef>();

    public PlaceablePostAttackDef() : base()
    {
    }

    public override void PopulateFromJSON(JSONWrapper json)
    {
        base.PopulateFromJSON(json);
        this.type = json.GetEnum<PlaceableInfo.Type>("t", PlaceableInfo.Type.AmbushBush);
        // The destroyed flag is stored as 1 or 0, and only 1 reads as destroyed.
        this.isDestroyed = json.GetInt("iD", 0) == 1;
        // Boosts are cleared before reading, so none are carried over from earlier data.
        this.boosts.Clear();
        json.Get<BoostDef>("b", ref this.boosts);
    }

    protected override void CreateJSON()
    {
        base.CreateJSON();
        // This writes the same type tag as PlaceableDef.
        this.baseJson.Put("__type", "Freezer\\data\\defence\\PlaceableDef");
        this.baseJson.Put("t", this.type.ToString());
        this.baseJson.Put("iD", (!this.isDestroyed ? 0 : 1));
        this.baseJson.Put<BoostDef>("b", this.boosts);
    }

    public PlaceableInfo GetInfo()
    {
        return CodexDefences.instance.Get(this.type);
    }

    public bool IsUnit()
    {
        return this.type == PlaceableInfo.Type.Soldier || this.type == PlaceableInfo.Type.Archer || this.type == PlaceableInfo.Type.Mage || this.type == PlaceableInfo.Type.Healer || this.type == PlaceableInfo.Type.Champion || this.type == PlaceableInfo.Type.CorruptedAgent;
    }
}
