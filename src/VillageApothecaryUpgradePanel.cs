/*
 * Adds a create speed bonus line to the generic building upgrade panel, filled in after the base
 * refresh. The line is shown only when the next level has a positive bonus.
 */
using UnityEngine;
using Client.Data.Codex;

public class VillageApothecaryUpgradePanel : VillageBuildingUpgradePanel 
{
	public tk2dTextMesh						buildSpeedBonusLabel;
	
	public override void RefreshDisplay()
	{
		base.RefreshDisplay();
		
		float bonusAmount = (buildingDef.GetLevelInfo() as ApothecaryLevel).createSpeedBonus;
		float nextBonusAmount = (buildingDef.GetNextLevelInfo() as ApothecaryLevel).createSpeedBonus;
			
		if (nextBonusAmount > 0)	//upgrade TO
		{
			buildSpeedBonusLabel.gameObject.SetActive(true);
			buildSpeedBonusLabel.text = "CREATE SPEED BONUS: " + nextBonusAmount*100 + "%";

			// With a current bonus of 0.25 and a next bonus of 0.5 the text becomes "CREATE SPEED
			// BONUS: 50% (+25%)"; with no current bonus the suffix is left off.
			if (bonusAmount > 0) 	//upgrade FROM
			{
				buildSpeedBonusLabel.text += " (+" + (nextBonusAmount-bonusAmount)*100 + "%)";
			}
			
			buildSpeedBonusLabel.Commit();
		}
		else	//no next level
		{
			buildSpeedBonusLabel.gameObject.SetActive(false);
		}
	}
}
