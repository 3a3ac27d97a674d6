/*
 * A results row pairing an attacking unit with a defending unit, each side drawn the same way.
 * Init stores both, and Refresh writes each side's name, level line and view-mode icon; a null
 * side has its labels and icon switched off.
 */
using UnityEngine;

public class UserRaidCompleteTroopListItem : MonoBehaviour 
{	
	public UnitIndIcon attUnitIcon;
	public UnitIndDef attUnitIndDef;
	public tk2dTextMesh attTitleLabel;
	public tk2dTextMesh attLevelLabel;
	
	public UnitIndIcon defUnitIcon;
	public UnitIndDef defUnitIndDef;
	public tk2dTextMesh defTitleLabel;
	public tk2dTextMesh defLevelLabel;
	
	public void Init(UnitIndDef attUnitIndDef, UnitIndDef defUnitIndDef)
	{
		this.attUnitIndDef = attUnitIndDef;
		this.defUnitIndDef = defUnitIndDef;
		Refresh();
	}
	
	public void Refresh()
	{
		
		if (attUnitIndDef != null)
		{
			
			// Killed units keep their name and level but are shown in grey.
			if (attUnitIndDef.isKilled)
			{
				attTitleLabel.color = Color.grey;
				attLevelLabel.color = Color.grey;
			}
			attTitleLabel.text = attUnitIndDef.name.ToUpper();
			attTitleLabel.Commit();
			
			attLevelLabel.text = "Level " + attUnitIndDef.displayLevel + " " + Client.Data.Codex.CodexUnits.instance.Get(attUnitIndDef.type).name;
			attLevelLabel.Commit();
			
			attUnitIcon.Init(attUnitIndDef, UnitIndIcon.Mode.VIEW);
		}
		else
		{
			// With a null attacker only the defender side stays visible, and the same holds the
			// other way round below.
			attTitleLabel.gameObject.SetActive(false);
			attLevelLabel.gameObject.SetActive(false);
			attUnitIcon.gameObject.SetActive(false);
		}
			
		if (defUnitIndDef != null)
		{
			if (defUnitIndDef.isKilled)
			{
				defTitleLabel.color = Color.grey;
				defLevelLabel.color = Color.grey;
			}
			defTitleLabel.text = defUnitIndDef.name.ToUpper();
			defTitleLabel.Commit();
			
			defLevelLabel.text = "Level " + defUnitIndDef.displayLevel + " " + Client.Data.Codex.CodexUnits.instance.Get(defUnitIndDef.type).name;
			defLevelLabel.Commit();
			
			defUnitIcon.Init(defUnitIndDef, UnitIndIcon.Mode.VIEW);
		}
		else
		{
			defTitleLabel.gameObject.SetActive(false);
			defLevelLabel.gameObject.SetActive(false);
			defUnitIcon.gameObject.SetActive(false);
		}
	}
	
}
