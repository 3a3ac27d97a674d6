/*
 * Extends the building upgrade panel with the mage tower's enchant speed bonus at the next level.
 */
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class VillageMageTowerUpgradePanel : VillageBuildingUpgradePanel {

    public tk2dTextMesh enchantSpeedBonusLabel;

    public override void RefreshDisplay() {
        // The base display is refreshed first, and then the bonus label is set.
        base.RefreshDisplay();
        MageTowerLevel curMageTowerLevel = buildingDef.GetLevelInfo() as MageTowerLevel;
        MageTowerLevel nextMageTowerLevel = buildingDef.GetNextLevelInfo() as MageTowerLevel;
        float defaultSpeedBonusAmount = (curMageTowerLevel.enchantSpeedBonus);
        float enchantSpeedBonusAmount = (nextMageTowerLevel.enchantSpeedBonus);
        // If the next level has no bonus, the label is hidden. Otherwise the label shows that
        // bonus, plus the gain when the current level has one; for example, 0.25 then 0.5 gives
        // "50% (+25%)".
        if (enchantSpeedBonusAmount > 0.0f) {
            enchantSpeedBonusLabel.gameObject.SetActive(true);
            enchantSpeedBonusLabel.text = "ENCHANT SPEED BONUS: " + (enchantSpeedBonusAmount * 100) + "%";
            if (defaultSpeedBonusAmount > 0.0f) {
                enchantSpeedBonusLabel.text = enchantSpeedBonusLabel.text + " (+" + ((enchantSpeedBonusAmount - defaultSpeedBonusAmount) * 100) + "%)";
            }
            enchantSpeedBonusLabel.Commit();
        } else {
            enchantSpeedBonusLabel.gameObject.SetActive(false);
        }
    }
}
