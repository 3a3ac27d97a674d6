/*
 * Shows the armoury's craft speed bonus as a percentage. In normal mode it shows the current
 * level's bonus; in upgrade mode it shows the next level's bonus with the gain over the current
 * one. The label is hidden when the relevant bonus is not positive.
 */
using UnityEngine;

public class VillageArmouryInfoPanel : MonoBehaviour
{
    public tk2dTextMesh buildSpeedBonusLabel;

    public void RefreshInfoDisplay(Client.Data.VillageBuildingDef buildingDef, bool isUpgradeDisplay)
    {
        // Visibility is first set from whether the building has a level of 0 or more; the branches
        // below may override it.
        buildSpeedBonusLabel.gameObject.SetActive(buildingDef.level >= 0);
		
		Client.Data.Codex.ArmouryLevel currentLevelDef = buildingDef.GetLevelInfo() as Client.Data.Codex.ArmouryLevel;

        if(!isUpgradeDisplay)
        {
            if(buildingDef.level >= 0)
            {
                if(currentLevelDef.buildSpeedBonus > 0)
                {
                    buildSpeedBonusLabel.gameObject.SetActive(true);
                    // The bonus is stored as a fraction, so 0.25 is shown as "25%".
                    buildSpeedBonusLabel.text = "CRAFT SPEED BONUS: " + (currentLevelDef.buildSpeedBonus * 100) + "%";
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
			// Upgrade mode reads the next level's info and compares it with the current level.
			Client.Data.Codex.ArmouryLevel nextLevelDef = buildingDef.GetNextLevelInfo() as Client.Data.Codex.ArmouryLevel;
			
            float currently = currentLevelDef.buildSpeedBonus;
            float after = nextLevelDef.buildSpeedBonus;

            if(after > 0)
            {
                buildSpeedBonusLabel.gameObject.SetActive(true);
                buildSpeedBonusLabel.text = "CRAFT SPEED BONUS: " + (after * 100) + "%";

                if(currently > 0)
                {
                    // The gain is added only when a current bonus exists: going from 0.25 to 0.5
                    // reads "50% (+25%)".
                    buildSpeedBonusLabel.text  += " (+" + ((after - currently) * 100) + "%)";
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
