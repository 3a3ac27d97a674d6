/*
 * A read-only list row for one individual unit: Init stores the unit, and Refresh writes its
 * upper-cased name, a "Level N type" line and a view-mode icon.
 */
using UnityEngine;

public class UserRaidCampTroopListItem : MonoBehaviour 
{	
	public UnitIndIcon unitIcon;
	public UnitIndDef unitIndDef;
	public tk2dTextMesh buttonLabel;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh numberLabel;
	
	public void Init(UnitIndDef unitIndDef)
	{
		this.unitIndDef = unitIndDef;
		Refresh();
	}
	
	public void Refresh()
	{
		titleLabel.text = unitIndDef.name.ToUpper();
		titleLabel.Commit();
		
		levelLabel.text = "Level " + unitIndDef.displayLevel + " " + Client.Data.Codex.CodexUnits.instance.Get(unitIndDef.type).name;
		levelLabel.Commit();
		
		unitIcon.Init(unitIndDef, UnitIndIcon.Mode.VIEW);
	}
}
