/*
 * Panel that shows a placeable's next level and lets the player confirm the upgrade through an
 * architect. Init only stores the menu, the architect and the placeable, so RefreshDisplay must be
 * called to fill the level text, the requirement rows and the gold button. Pressing the button
 * runs ConfirmUpgrade, which checks architect idleness, requirements and gold in turn. On success
 * it starts the upgrade and tells the parent menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;
using Client;

public class PlaceableStateUpgradePanel : MonoBehaviour {

    public tk2dTextMesh levelLabel;
    public GoldCostButton confirmUpgradeButton;
    public List<RequirementStatusPanel> requirementStatuses;

    protected ArchitectDef architectDef;
    protected PlaceableStateDef placeableStateDef;

    PlaceableStateDefMenu parentMenu;
    private bool isUpgrading;

    public void Init(PlaceableStateDefMenu parentMenu, ArchitectDef architectDef, PlaceableStateDef placeableStateDef) {
        this.parentMenu = parentMenu;
        this.architectDef = architectDef;
        this.placeableStateDef = placeableStateDef;
    }

    private void OnEnable() {
        // Subscribed while enabled and removed in OnDisable, so a disabled panel ignores presses.
        confirmUpgradeButton.inputElement.inputAction += HandleinputAction;
    }

    private void OnDisable() {
        confirmUpgradeButton.inputElement.inputAction -= HandleinputAction;
    }

    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
        // Camera inputs are cancelled for every action on the button, not just for presses.
        GlobalCameraInputHandler.CancelAllInputs();
        if (action == InputElement.InputAction.DOWN) {
            if (element == confirmUpgradeButton.inputElement) {
                ConfirmUpgrade();
            }
        }
    }

    /// <summary>
    /// When an obstacle can be resolved, the follow-up dialog gets a callback that reruns this
    /// whole check, so idleness, requirements and gold are all checked again after the player acts.
    /// </summary>
    private void ConfirmUpgrade() {
        if (architectDef.status.type == VillageBuildingStatusDef.Type.Idle) {
            if (Requirement.HasRequirements(ClientManager.client.userData, placeableStateDef.GetNextLevelInfo().requirements)) {
                int cost = placeableStateDef.GetNextLevelInfo().costs.Find(obj => obj.type == Cost.Type.Gold).amount;
                if (ClientManager.client.userData.resources.gold.CanSpend(cost)) {
                    architectDef.UpgradePlaceable(placeableStateDef);
                    parentMenu.ConfirmUpgrade();
                } else {
                    // Shortfall shown to the player; for example, a cost of 500 with 320 gold held
                    // gives 180.
                    int diffGold = cost - ClientManager.client.userData.resources.gold.GetAmount();

                    WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughGoldMenu>(new NotEnoughGoldMenuParams() {
                        goldNeeded = diffGold,
                        goldMessage = "upgrade your " + placeableStateDef.GetInfo().name,
                        confirmFunc = () => {
                            ConfirmUpgrade();
                        }
                    });
                }
            } else {
                // The alert names only the first requirement of the next level, even when several
                // are listed.
                WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams() {
                    title = "NOT YET",
                    message = "You need a " + placeableStateDef.GetNextLevelInfo().requirements[0].GetText() + " to upgrade your " + placeableStateDef.GetInfo().name,
                    but1Text = "OK",
                    but1Colour = Color.white,
                });
            }
        } else {
            architectDef.AskFinishCurrentAction(() => {
                ConfirmUpgrade();
            });
        }
    }

    public virtual void RefreshDisplay() {
        levelLabel.text = "Level " + placeableStateDef.displayLevel + " -> Level " + (placeableStateDef.displayLevel + 1);
        levelLabel.Commit();

        isUpgrading = false;
        // The panel counts as upgrading only when the architect's first queued entry is an upgrade
        // of this placeable type.
        if (architectDef.queue.Count > 0 && architectDef.queue[0].type == ArchitectQueueItemDef.Type.UpgradePlaceable && (architectDef.queue[0] as ArchitectQueueItemUpgradePlaceableDef).placeableType == placeableStateDef.placeableType) {
            isUpgrading = true;
        }

        int cost = placeableStateDef.GetNextLevelInfo().costs.Find(obj => obj.type == Cost.Type.Gold).amount;

        requirementStatuses.ForEach(obj => obj.gameObject.SetActive(false));
        int count = 0;
        bool hasMetRequirements = true;
        // While upgrading, no requirement rows are shown and hasMetRequirements stays true.
        if (isUpgrading == false) {
            placeableStateDef.GetNextLevelInfo().requirements.ForEach(req => {
                // Requirements beyond the number of status rows get no row and are not checked, so
                // they don't affect hasMetRequirements.
                if (count < requirementStatuses.Count) {
                    requirementStatuses[count].gameObject.SetActive(true);
                    bool isReqMet = Requirement.CheckRequirement(ClientManager.client.userData, req);
                    requirementStatuses[count].UpdateStatus(req.GetText1(), req.GetText2(), isReqMet);
                    if (isReqMet == false) {
                        hasMetRequirements = false;
                    }
                }
                count++;
            });
        }

        // The button is hidden while upgrading; its text still carries the next level's cost and
        // build time.
        confirmUpgradeButton.gameObject.SetActive(!isUpgrading);
        confirmUpgradeButton.Refresh("Upgrade", cost, IntExtensions.FormatTimeLeftShort(placeableStateDef.GetNextLevelInfo().time).ToUpper(), hasMetRequirements);
    }
}
