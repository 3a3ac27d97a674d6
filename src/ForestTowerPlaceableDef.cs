/*
 * Describes a placeable tower that holds two lists of other placeables: units inside it and units
 * in its nest. It serializes both lists under their own keys, exposes them by stat type (UnitGen
 * and UnitNest), and adds their level credits to the tower's extra credit cost. Replacing the nest
 * list fires a callback, and every list replacement then raises the base update.
 */
using Client.Data.Codex;
using System;
using System.Collections.Generic;

public class ForestTowerPlaceableDef : PlaceableDef
{
    public Action OnNestUnitsChanged;

    public List<PlaceableDef> insideUnits;

    public List<PlaceableDef> nestUnits;

    public ForestTowerPlaceableDef()
        : base()
    {
        this.insideUnits = new List<PlaceableDef>();
        this.nestUnits = new List<PlaceableDef>();
    }

    protected override void CreateJSON()
    {
        base.CreateJSON();
        // The tower's own type tag is written after the base write, so it replaces the one
        // PlaceableDef wrote under "__type".
        this.baseJson.Put("__type", "Freezer\\data\\defence\\ForestTowerPlaceableDef");
        this.baseJson.Put<PlaceableDef>("_iU", this.insideUnits);
        this.baseJson.Put<PlaceableDef>("_nU", this.nestUnits);
    }

    public override void PopulateFromJSON(JSONWrapper json)
    {
        base.PopulateFromJSON(json);
        // Each list is reset before reading, so entries from an earlier read are not kept when a
        // key is missing.
        this.insideUnits = new List<PlaceableDef>();
        json.Get<PlaceableDef>("_iU", ref this.insideUnits);
        this.nestUnits = new List<PlaceableDef>();
        json.Get<PlaceableDef>("_nU", ref this.nestUnits);
    }

    public override List<PlaceableDef> GetInternalPlaceableListByStatType(GenericStat.Type type)
    {
        switch (type)
        {
            case GenericStat.Type.UnitGen:
                // The live list is returned, not a copy.
                return this.insideUnits;
            case GenericStat.Type.UnitNest:
                return this.nestUnits;
            default:
                return null;
        }
    }

    public override void SetInternalPlaceableListByStatType(GenericStat.Type type, List<PlaceableDef> unitList)
    {
        switch (type)
        {
            case GenericStat.Type.UnitGen:
                // The given list is stored as-is and is not copied.
                this.insideUnits = unitList;
                break;
            case GenericStat.Type.UnitNest:
                this.nestUnits = unitList;
                // The nest callback fires only for UnitNest, and only when at least one handler is
                // attached.
                if (this.OnNestUnitsChanged != null)
                {
                    this.OnNestUnitsChanged();
                }
                break;
        }
        // The base update is raised for every type, including ones this tower does not store.
        base.SetInternalPlaceableListByStatType(type, unitList);
    }

    public override int GetAdditionalCreditCosts()
    {
        int tot = base.GetAdditionalCreditCosts();
        // Adds each inside unit's and nest unit's level credits on top of the base boost credits.
        this.insideUnits.ForEach((PlaceableDef obj) => tot += obj.GetLevel().credits);
        this.nestUnits.ForEach((PlaceableDef obj) => tot += obj.GetLevel().credits);
        return tot;
    }
}
