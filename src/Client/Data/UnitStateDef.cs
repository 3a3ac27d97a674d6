/*
 * Saved state of a unit type, adding its type under key uT and using the unit codex for level
 * data; a negative level means locked.
 */
namespace Client.Data
{
using Client.Data.Codex;

public class UnitStateDef : BasicDef
{

	public UnitInfo.Type unitType;
	
	public UnitStateDef() {
		
	}
	
	public override void PopulateFromJSON(JSONWrapper json) {
		base.PopulateFromJSON(json);
		this.unitType = json.GetEnum<UnitInfo.Type>("uT", UnitInfo.Type.Soldier);
	}

	protected override void CreateJSON()
    {
        base.CreateJSON();
        base.baseJson.Put("uT", this.unitType.ToString());
    }

    public UnitInfo GetInfo()
    {
        return CodexUnits.instance.Get(this.unitType);
    }

	public UnitLevel GetLevelInfo() {
		// A negative level reads level 0's info.
		if(this.level < 0)
			return this.GetInfo().levels[0];

		return this.GetInfo().levels[this.level];
	}
	
	public bool HasNextLevel() {
		return (this.level+1) < this.GetInfo().levels.Count;
	}

	public Level GetNextLevelInfo() {
		UnitInfo info = this.GetInfo();
		// From level -1 the next level is levels[0]; from the last index it is null.
		if(this.level >= info.levels.Count-1)
			return null;
			
		return info.levels[this.level+1];
	}

	public bool IsUnlocked() {
		return this.level >= 0;
	}
}
}
