/*
 * Fills the apothecary's info labels with its craft queue size and create speed bonus, either for
 * the current level or as a preview of the next level.
 */
using UnityEngine;

using Client;
using Client.Data;
using Client.Data.Codex;

public class VillageApothecaryInfoPanel : MonoBehaviour
{
	public tk2dTextMesh buildSpeedBonusLabel;
	public tk2dTextMesh queueSlotsLabel;
	
	public void RefreshInfoDisplay(VillageBuildingDef buildingDef, bool isUpgradeDisplay)
	{
		ApothecaryLevel infoLevel = buildingDef.GetLevelInfo() as ApothecaryLevel;
		
		queueSlotsLabel.text = "Craft queue: " + infoLevel.queueSlots + " items";
		queueSlotsLabel.Commit();
		
		// The bonus label is first shown only for a level of 0 or more; the branches below then
		// decide its final visibility.
		buildSpeedBonusLabel.gameObject.SetActive(buildingDef.level >= 0);
				
		if(!isUpgradeDisplay)
		{
			if(buildingDef.level >= 0)
			{
				if(infoLevel.createSpeedBonus > 0)
				{
					buildSpeedBonusLabel.gameObject.SetActive(true);
					// The bonus fraction is shown as a percentage, so 0.25 reads "25%". A bonus of
					// zero or less hides the label.
					buildSpeedBonusLabel.text = "CREATE SPEED BONUS: " + infoLevel.createSpeedBonus * 100 + "%";
					buildSpeedBonusLabel.Commit();
				}
				else
				{
					buildSpeedBonusLabel.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			// The upgrade preview reads both the current and the next level's bonus.
			ApothecaryLevel buildLevel = buildingDef.GetNextLevelInfo() as ApothecaryLevel;
			float c = (infoLevel as ApothecaryLevel).createSpeedBonus;
			float n = (buildLevel as ApothecaryLevel).createSpeedBonus;
			
			if(n > 0)
			{
				buildSpeedBonusLabel.gameObject.SetActive(true);
				buildSpeedBonusLabel.text = "CREATE SPEED BONUS: " + n * 100 + "%";
				
				if(c > 0)
				{
					// The gain is added only when a current bonus exists. For c = 0.1 and n = 0.2
					// the text becomes "...20% (+10%)".
					buildSpeedBonusLabel.text = buildSpeedBonusLabel.text + " (+" + (n - c) * 100 + "%)";
				}
				
				buildSpeedBonusLabel.Commit();
			}
			else
			{
				buildSpeedBonusLabel.gameObject.SetActive(false);
			}
		}
	}
}
