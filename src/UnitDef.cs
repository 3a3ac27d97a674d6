/*
 * Holds a unit's type and level, serialized by type name. It defines == and != so that two unit
 * defs count as equal when their level and type match.
 */
using Client.Data.Codex;
using System;

public class UnitDef : BasicDef
{
    public UnitInfo.Type type;

    public UnitDef()
        : base()
    {
    }

    public override void PopulateFromJSON(JSONWrapper json)
    {
        base.PopulateFromJSON(json);
        // A missing or unparseable type falls back to Soldier.
        this.type = json.GetEnum<UnitInfo.Type>("type", UnitInfo.Type.Soldier);
    }

    protected override void CreateJSON()
    {
        base.CreateJSON();
        this.baseJson.Put("__type", "Freezer\\data\\defence\\UnitDef");
        this.baseJson.Put("type", this.type.ToString());
    }

    public static bool operator ==(UnitDef a, UnitDef b)
    {
        // Returns true for the same reference, or when both are null.
        if (object.Equals(a, b))
        {
            return true;
        }
        // Exactly one side is null, so they are not equal.
        if ((object)a == null || (object)b == null)
        {
            return false;
        }
        // Value equality. For example, two level-2 Soldier defs are equal even as separate
        // objects.
        return a.level == b.level && a.type == b.type;
    }

    public static bool operator !=(UnitDef a, UnitDef b)
    {
        return !(a == b);
    }
}
