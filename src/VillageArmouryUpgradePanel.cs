/*
 * Extends the base upgrade panel with the armoury's next-level speed bonus, shown as a percentage.
 * When the current level also has a bonus, the gain is added in brackets. The label is hidden when
 * the next level's bonus is not positive.
 */
using UnityEngine;

public class VillageArmouryUpgradePanel : VillageBuildingUpgradePanel
{
    public tk2dTextMesh buildSpeedBonusLabel;

    public override void RefreshDisplay()
    {
        base.RefreshDisplay();
		
		Client.Data.Codex.ArmouryLevel currentLevelDef = buildingDef.GetLevelInfo() as Client.Data.Codex.ArmouryLevel;
		Client.Data.Codex.ArmouryLevel nextLevelDef = buildingDef.GetNextLevelInfo() as Client.Data.Codex.ArmouryLevel;
		
		float currently = currentLevelDef.buildSpeedBonus;
        float after = nextLevelDef.buildSpeedBonus;

        if(after > 0)
        {
            buildSpeedBonusLabel.gameObject.SetActive(true);
            buildSpeedBonusLabel.text = "BUILD SPEED BONUS: " + (after * 100) + "%";

            if(currently > 0)
            {
                // With 0.25 now and 0.5 next the label reads "BUILD SPEED BONUS: 50% (+25%)"; with
                // no current bonus the bracket part is left out.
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
