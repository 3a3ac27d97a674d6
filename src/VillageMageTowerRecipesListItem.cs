/*
 * One row of the mage tower's enchantment recipes, showing a name, a level, a two-line status and
 * a background tinted by lock state. Init sets the icon once and calls Refresh, and Refresh is
 * also the override the recipes panel calls to update rows in place. Unlocked recipes show their
 * upgrade status, and locked ones show what unlocks them.
 */
using UnityEngine;
using Client.Data;
using Client.Data.Codex;
using System;
using Client;

public class VillageMageTowerRecipesListItem : VillageMageTowerRecipesListItemBase {

    public GeekSprite bgLeft;
    public GeekSprite bgMid;
    public GeekSprite bgRight;
    public EnchantmentIcon icon;
    public EnchantmentDef enchantmentDef;
    public tk2dTextMesh titleLabel;
    public tk2dTextMesh levelLabel;
    public tk2dTextMesh reqLabel1;
    public tk2dTextMesh reqLabel2;
    private bool isUpgrading;

    public void Init(EnchantmentDef enchantmentDef) {
        this.enchantmentDef = enchantmentDef;
        icon.Init(enchantmentDef, EnchantmentIcon.Mode.OWNED_RECIPE);
        Refresh();
    }

    public override void Refresh() {
        EnchantmentInfo curEnchantmentInfo = enchantmentDef.GetInfo();
        titleLabel.text = curEnchantmentInfo.name.ToUpper();
        titleLabel.Commit();

        levelLabel.text = "LEVEL " + enchantmentDef.displayLevel;
        levelLabel.Commit();

        // Both status lines start blank, so an unlocked recipe with no next level shows no status.
        reqLabel1.text = string.Empty;
        reqLabel2.text = string.Empty;
        bool isUnlocked = enchantmentDef.IsUnlocked();
        MageTowerDef mageTower = Client.ClientManager.client.userData.village.GetMageTower();

        isUpgrading = false;
        if (isUnlocked) {
            // The recipe counts as upgrading only when the mage tower's first queued entry
            // upgrades this enchantment id.
            if (mageTower.queue.Count > 0 && mageTower.queue[0].type == MageTowerQueueItemDef.Type.UpgradeEnchantment && (mageTower.queue[0] as MageTowerQueueItemUpgradeEnchantmentDef).enchantmentId == enchantmentDef.enchantmentId) {
                isUpgrading = true;
            }

            levelLabel.gameObject.SetActive(true);
            if (isUpgrading) {
                reqLabel1.text = "Currently";
                reqLabel2.text = "UPGRADING!";
            } else {
                if (enchantmentDef.HasNextLevel()) {
                    // Availability is judged only from the next level's BuildingLevel requirement.
                    // When that requirement is not met, its second text line names the level
                    // needed.
                    Requirement r = enchantmentDef.GetNextLevelInfo().requirements.Find(obj => obj.type == Requirement.Type.BuildingLevel);
                    if (Requirement.CheckRequirement(Client.ClientManager.client.userData, r) == true) {
                        reqLabel1.text = "Upgrade";
                        reqLabel2.text = "Available!";
                    } else {
                        reqLabel1.text = "Upgrade at";
                        reqLabel2.text = r.GetText2().ToUpper();
                    }
                }
            }

            // Unlocked rows use the default tint, and locked rows use the locked tint.
            bgLeft.config.color = GameColours.UI_ARCHITECT_BOOST_DEFAULT;
            bgMid.config.color = GameColours.UI_ARCHITECT_BOOST_DEFAULT;
            bgRight.config.color = GameColours.UI_ARCHITECT_BOOST_DEFAULT;
        } else {
            levelLabel.gameObject.SetActive(false);

            // Locked recipes name the first requirement of their current level; if there is none,
            // the status stays blank.
            System.Collections.Generic.List<Requirement> reqList = enchantmentDef.GetLevelInfo().requirements;
            if (reqList.Count > 0) {
                reqLabel1.text = "Unlocks at";
                reqLabel2.text = reqList[0].GetText2().ToUpper();
            } else {
                reqLabel1.text = string.Empty;
                reqLabel2.text = string.Empty;
            }

            bgLeft.config.color = GameColours.UI_ARCHITECT_BOOST_LOCKED;
            bgMid.config.color = GameColours.UI_ARCHITECT_BOOST_LOCKED;
            bgRight.config.color = GameColours.UI_ARCHITECT_BOOST_LOCKED;
        }

        // Both texts are committed once here, after whichever branch set them.
        reqLabel1.Commit();
        reqLabel2.Commit();

        // The meshes are regenerated after the colours on config change.
        bgLeft.RegenerateMesh();
        bgMid.RegenerateMesh();
        bgRight.RegenerateMesh();
    }
}
