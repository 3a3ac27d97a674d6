/*
 * One individual unit with its own id and name, saved through the inherited JSON plus a type tag,
 * uT, id and n, and looked up in the unit codex for level data.
 */
using Client.Data;
using Client.Data.Codex;

public class UnitIndDef : BasicDef
{
    public string name = string.Empty;

    public UnitInfo.Type type;

    public int id;

	/// <summary>
	/// isKilled and isUpgraded are not read or written by the JSON methods here.
	/// </summary>
	public bool isKilled;

	public bool isUpgraded;

	public UnitIndDef()
	{
	}
	
	public override void PopulateFromJSON(JSONWrapper json)
	{
        base.PopulateFromJSON(json);
        this.type = json.GetEnum<UnitInfo.Type>("uT", UnitInfo.Type.Soldier);
        json.Get<int>("id", ref this.id); ;
        json.Get<string>("n", ref this.name);
	}

    protected override void CreateJSON()
    {
        base.CreateJSON();
		base.baseJson.Put("__type", "Freezer\\data\\units\\UnitIndDef");
        base.baseJson.Put("uT", this.type.ToString());
        base.baseJson.Put("id", this.id);
        base.baseJson.Put("n", this.name);
    }

    public UnitInfo GetInfo()
    {
        return CodexUnits.instance.Get(this.type);
    }

    public UnitLevel GetLevelInfo()
    {
        // A negative level has no level info and returns null.
        if (this.level < 0)
            return null;

        return this.GetInfo().levels[this.level];
    }

    public bool HasNextLevel()
    {
        return (this.level + 1) < this.GetInfo().levels.Count;
    }

    public Level GetNextLevelInfo()
    {
        UnitInfo unitInfo = this.GetInfo();
        if (this.level >= unitInfo.levels.Count - 1)
            return null;

        return unitInfo.levels[this.level + 1];
    }

    public bool CanUpgrade()
    {
        return this.HasNextLevel();
    }

    public ItemDef ToItem()
    {
        // The unit's id is carried in the item's damage field.
        ItemDef itemDef = new ItemDef
        {
			itemId = 139,
			damage = this.id
        };

        return itemDef;
    }

    public UnitIndDef Clone()
    {
        // Copies level and this class's fields; other inherited fields are not set.
        return new UnitIndDef
        {
			level = this.level,
            id = this.id,
            name = this.name,
            type = this.type,
            isKilled = this.isKilled,
            isUpgraded = this.isUpgraded
        };
    }

    public static bool operator ==(UnitIndDef a, UnitIndDef b)
    {
        // Catches the same instance and the case where both are null.
        if (object.Equals(a, b))
            return true;

        // Casting to object avoids re-entering this operator for the null test.
        if ((object)a == null || (object)b == null)
            return false;

        // Equality is by level and type only, so two units with different ids or names compare
        // equal.
        return a.level == b.level && a.type == b.type;
    }

    public static bool operator !=(UnitIndDef a, UnitIndDef b)
    {
        return !(a == b);
    }
}
