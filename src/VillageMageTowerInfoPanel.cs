/*
 * Shows the mage tower's enchant speed bonus as a percentage. It shows the current level's bonus,
 * or in upgrade mode the next level's bonus with the gain over the current one.
 */
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class VillageMageTowerInfoPanel : MonoBehaviour {

    public tk2dTextMesh enchantSpeedBonusLabel;

    public void RefreshInfoDisplay(VillageBuildingDef buildingDef, bool isUpgradeDisplay) {
        // The label starts hidden when the level is below zero, but the upgrade branch below can
        // still show it.
        enchantSpeedBonusLabel.gameObject.SetActive(buildingDef.level >= 0);
        MageTowerLevel curMageTowerLevel = buildingDef.GetLevelInfo() as MageTowerLevel;
        if (isUpgradeDisplay == false) {
            if (buildingDef.level >= 0) {
                if (curMageTowerLevel.enchantSpeedBonus > 0.0f) {
                    enchantSpeedBonusLabel.gameObject.SetActive(true);
                    // A stored bonus of 0.25 prints as 25%.
                    enchantSpeedBonusLabel.text = "ENCHANT SPEED BONUS: " + (curMageTowerLevel.enchantSpeedBonus * 100) + "%";
                    enchantSpeedBonusLabel.Commit();
                } else {
                    enchantSpeedBonusLabel.gameObject.SetActive(false);
                }
            }
        } else {
            MageTowerLevel nextMageTowerLevel = buildingDef.GetNextLevelInfo() as MageTowerLevel;
            float defaultSpeedBonusAmount = (curMageTowerLevel.enchantSpeedBonus);
            float enchantSpeedBonusAmount = (nextMageTowerLevel.enchantSpeedBonus);
            if (enchantSpeedBonusAmount > 0.0f) {
                enchantSpeedBonusLabel.gameObject.SetActive(true);
                enchantSpeedBonusLabel.text = "ENCHANT SPEED BONUS: " + (enchantSpeedBonusAmount * 100) + "%";
                if (defaultSpeedBonusAmount > 0.0f) {
                    // The gain is appended only when the current level already has a bonus; for
                    // example, 0.25 then 0.5 gives "50% (+25%)".
                    enchantSpeedBonusLabel.text = enchantSpeedBonusLabel.text + " (+" + ((enchantSpeedBonusAmount - defaultSpeedBonusAmount) * 100) + "%)";
                }
                enchantSpeedBonusLabel.Commit();
            } else {
                enchantSpeedBonusLabel.gameObject.SetActive(false);
            }
        }
    }
}
