/*
 * A placeable that carries a list of inner placeables. On save it writes the base fields, then a
 * type tag and the inner list under "u". On load it rebuilds that list, returns it when asked for
 * the UnitGen stat, and adds each inner unit's codex credit cost to the base extra cost.
 */
using Client.Data.Codex;
using System.Collections.Generic;

public class AmbushPlaceableDef : PlaceableDef
{
  public List<PlaceableDef> insideUnits;

  public AmbushPlaceableDef()
      : base()
  {
    this.insideUnits = new List<PlaceableDef>();
  }

  protected override void CreateJSON()
  {
    base.CreateJSON();
    // This tag string is the same key that DefenceDataDef.factorys maps to AmbushPlaceableDef,
    // which lets a saved defence rebuild this subclass.
    this.baseJson.Put("__type", "Freezer\\data\\defence\\AmbushPlaceableDef");
    this.baseJson.Put<PlaceableDef>("u", this.insideUnits);
  }

  public override void PopulateFromJSON(JSONWrapper json)
  {
    base.PopulateFromJSON(json);
    // The list is replaced before reading, so units from an earlier load do not carry over.
    this.insideUnits = new List<PlaceableDef>();
    json.Get<PlaceableDef>("u", ref this.insideUnits);
  }

  /// <summary>
  /// Only UnitGen returns the inner list; every other stat type falls through to null.
  /// </summary>
  public override List<PlaceableDef> GetInternalPlaceableListByStatType(GenericStat.Type type)
  {
    GenericStat.Type statType = type;
    if (statType != GenericStat.Type.UnitGen)
    {
    }
    else
    {
      return this.insideUnits;
    }

    return null;
  }

  public override int GetAdditionalCreditCosts()
  {
    int tot = base.GetAdditionalCreditCosts();
    this.insideUnits.ForEach(obj =>
    {
      // Example: base 10 with two inner units costing 5 credits each gives 20.
      tot += CodexDefences.instance.Get(obj.type).credits;
    });
    return tot;
  }
}
