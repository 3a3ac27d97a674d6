/*
 * One troop row. Init stores the unit and Refresh writes its upper-cased name, a "Level N" line
 * followed by the codex name for its unit type, and its icon in INFO mode. Refresh can be called
 * again to show changes to the same unit.
 */
using UnityEngine;
using System;

using Client.Data;
using Client;
using Client.Data.Codex;

using Unit = UnitIndDef;
using UnitType = Client.Data.Codex.UnitInfo.Type;

public class VillageTrainingCampTroopsListItem : MonoBehaviour {
	
	public UnitIndIcon unitIndIcon;
	public UnitIndDef unitIndDef;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh numberLabel;
	
	public void Init(UnitIndDef unitIndDef) {
		this.unitIndDef = unitIndDef;
		Refresh();
	}
	
	public void Refresh() {
		titleLabel.text = unitIndDef.name.ToUpper();
		titleLabel.Commit();
		
		// The type name comes from the codex entry for unitIndDef.type, not from the unit's own
		// name; a display level of 4 gives "Level 4 " followed by that codex name.
		levelLabel.text = "Level " + unitIndDef.displayLevel + " " + CodexUnits.instance.Get(unitIndDef.type).name;
		levelLabel.Commit();
		
		unitIndIcon.Init(unitIndDef, UnitIndIcon.Mode.INFO);
	}
}
