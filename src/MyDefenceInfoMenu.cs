/*
 * Shows one region's gold mine in a popup window: its level, gold capacity, mine health, credits,
 * upgrade state and the placeables it holds. The player can start an upgrade with gold or pay
 * crystals to finish a running one. ProcessOpen stores the params, calls Refresh, may show a hint
 * arrow, then starts CheckUpdates, which calls Refresh once a second until ProcessClose stops it.
 * Enable and Disable attach and detach one shared handler, which sends presses to UpgradeMine,
 * FinishNow, CloseSelf or item-info overlays. Refresh must run before UpgradeMine, because it sets
 * region and myDefenceLevelInfo, which UpgradeMine reads.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Client;
using Client.Data;
using Client.Data.Codex;

public class MyDefenceInfoMenu : Window2 {
    public tk2dTextMesh titleLabel;
    public tk2dTextMesh subLabel;
    public tk2dTextMesh levelLabel;

    public InputElement closeButton;

    public InputElement challengeButton;

    public tk2dTextMesh capacityLabel;
    public tk2dTextMesh mineHitPointLabel;
    public tk2dTextMesh mineCreditsLabel;

    public tk2dTextMesh ratingLabel;
    public tk2dTextMesh rankLabel;
    public tk2dTextMesh rankChangeLabel;

    public InputElement creditsIcon;
    public InputElement ratingIcon;
    public InputElement goldIcon;
    public GameObject lorianGoldIcon;

    public GeekSprite9Slice upgradeButton9Slice;
    public InputElement upgradeButton;
    public UICurrencyText upgradeCostLabel;
    public UITimeText upgradeTimeLabel;

    public tk2dTextMesh maxLevelLabel;

    public InputElement finishNowButton;
    public tk2dTextMesh crystalCostLabel;
    public tk2dTextMesh timeLeftLabel;

    public PlaceableIconSlotsGrid placeableSlots;

    /// <summary>
    /// Refresh overwrites these two on every tick, so UpgradeMine sees the values from the most
    /// recent refresh.
    /// </summary>
    private RegionInfo region;
    private RegionDefenceLevel myDefenceLevelInfo;
    /// <summary>
    /// Set once in ProcessOpen. Every other method reads param.defence, so none of them may run
    /// before the window has opened.
    /// </summary>
    private MyDefenceInfoMenuParams param;

    /// <summary>
    /// The same handler is added to seven elements. Disable removes exactly this set, so that each
    /// element holds one subscription while the window is enabled.
    /// </summary>
    protected override void Enable() {
        closeButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;

        creditsIcon.inputAction += HandleinputAction;
        ratingIcon.inputAction += HandleinputAction;
        goldIcon.inputAction += HandleinputAction;

        upgradeButton.inputAction += HandleinputAction;
        finishNowButton.inputAction += HandleinputAction;
    }

    protected override void Disable() {
        closeButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;

        creditsIcon.inputAction -= HandleinputAction;
        ratingIcon.inputAction -= HandleinputAction;
        goldIcon.inputAction -= HandleinputAction;

        upgradeButton.inputAction -= HandleinputAction;
        finishNowButton.inputAction -= HandleinputAction;
    }

    /// <summary>
    /// Only DOWN presses act. The branch is chosen by element identity. The background is
    /// subscribed but matches no branch, so pressing it does nothing here.
    /// </summary>
    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
        if (action == InputElement.InputAction.DOWN) {
            Debug.Log("wut");
            if (element == closeButton) {
                CloseSelf();
            } else if (element == creditsIcon) {
                // The three icons open the same ItemDefMenu overlay in ICON mode and differ only
                // in the item id they pass.
                WindowManager2.GetInstance().OpenWindowOverlay<ItemDefMenu>(new ItemDefMenuParams {
                    itemDef = new ItemDef {
                        itemId = 105
                    },
                    mode = ItemDefMenu.Mode.ICON
                });
            } else if (element == ratingIcon) {
                WindowManager2.GetInstance().OpenWindowOverlay<ItemDefMenu>(new ItemDefMenuParams {
                    itemDef = new ItemDef {
                        itemId = 104
                    },
                    mode = ItemDefMenu.Mode.ICON
                });
            } else if (element == goldIcon) {
                WindowManager2.GetInstance().OpenWindowOverlay<ItemDefMenu>(new ItemDefMenuParams {
                    itemDef = new ItemDef {
                        itemId = 100
                    },
                    mode = ItemDefMenu.Mode.ICON
                });
            } else if (element == upgradeButton) {
                // Hides the hint arrow that ProcessOpen may have shown before the upgrade is
                // attempted.
                GlobalAssetManager.GetInstance().HideHintArrow();
                UpgradeMine();
            } else if (element == finishNowButton) {
                Debug.Log("wuh");
                FinishNow();
            }
        }


    }

    /// <summary>
    /// The crystal cost comes from the time left on the running upgrade. If the player can pay, the
    /// spend is tracked and submitted, the upgrade is finished locally, and Refresh switches the
    /// panel back to the upgrade button. Otherwise the player is shown how many crystals they are
    /// short.
    /// </summary>
    protected virtual void FinishNow() {
        int crystalCost = CodexGeneral.instance.GetCrystalCostByTime(param.defence.timeLeft);
        if (ClientManager.client.userData.resources.crystal.CanSpend(crystalCost)) {
            TrackingManager.Track("FinishNow", crystalCost, param.defence.GetFinishNowText());
			TrackingManager.TrackCrystalSpend(crystalCost,param.defence.GetFinishNowText());
			TrackingManager.TrackGAEvent("Crystal", "Spend",param.defence.GetFinishNowText(),crystalCost);
			TrackingManager.TrackUnity("FinishNow", new Dictionary<string, object>()
			{
				{"cost",crystalCost},
				{"reason",param.defence.GetFinishNowText()}
			});
            // The spend command is submitted before FinishUpgradeNow, so the charge is sent even
            // though finishing happens only on the local defence object.
            ClientManager.client.userData.SubmitCommand(new SpendCrystalCommand() {
                amount = crystalCost,
                log = "Spent " + crystalCost + " Crystal to " + param.defence.GetFinishNowText()
            });
            param.defence.FinishUpgradeNow();
            Refresh();
        } else {
            // The text stays empty unless the defence status is Upgrading.
            string crystalAction = string.Empty;
            UserDefenceDef.UpgradeStatus upgradeStatus = param.defence.upgradeStatus;
            if (upgradeStatus == UserDefenceDef.UpgradeStatus.Upgrading) {
                // displayLevel + 1 names the level being reached. For example, displayLevel 3
                // reads "to Level 4".
                crystalAction = "finish upgrading your " + param.defence.GetName() + " to Level " + (param.defence.displayLevel + 1);
            }
            // The shortfall is cost minus holdings. For example, a cost of 50 with 20 crystals
            // held gives crystalNeeded 30.
            WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughCrystal2Menu>(new NotEnoughCrystal2MenuParams {
                crystalAction = crystalAction,
                crystalNeeded = crystalCost - ClientManager.client.userData.resources.crystal.GetAmount()
            });
        }

    }

    /// <summary>
    /// Checks run in this order: a next level exists and its requirements are met, then a builder
    /// slot is free, then the gold can be paid. Each failed check opens its own overlay, and two of
    /// those overlays get UpgradeMine back as a retry callback.
    /// </summary>
    private void UpgradeMine() {
        RegionDefenceLevel nextLevel = param.defence.GetNextLevelInfo();
        if (nextLevel != null && Requirement.HasRequirements(ClientManager.client.userData, nextLevel.requirements)) {

            // If no build or upgrade slot is free, FailCanBuildUpgrade is given UpgradeMine, so a
            // retry goes through every check again.
            if (ClientManager.client.userData.village.CanBuildOrUpgradeBuilding()) {
                // The cost is read from myDefenceLevelInfo, the cached GetLevelInfo result. This
                // is the same value that Refresh shows on upgradeCostLabel.
                int goldCost = myDefenceLevelInfo.GetGoldCost();
                if (ClientManager.client.userData.resources.gold.CanSpend(goldCost)) {
                    ClientManager.client.userData.SubmitCommand(new SpendGoldCommand {
                       amount = goldCost,
                       log = "Spent " + goldCost + " Gold to upgrade " + param.defence.GetName()
                    });
                    // Upgrade runs after the gold spend and before tracking, so the tracked
                    // displayLevel is the value after Upgrade.
                    param.defence.Upgrade();
					TrackingManager.Track("UpgradeMine", param.defence.displayLevel);
					TrackingManager.TrackGAEvent("Player", "Upgrade Mine", "Level "+param.defence.displayLevel,goldCost);
					TrackingManager.TrackUnity("UpgradeMine", new Dictionary<string, object>()
					{
						{"region",param.defence.regionId},
						{"level",param.defence.displayLevel}
					});
					
					Refresh();
				} else {
                    int goldNeeded = goldCost - ClientManager.client.userData.resources.gold.GetAmount();
                    // confirmFunc points back to UpgradeMine, so after confirming, requirements,
                    // builder and gold are all checked again.
                    WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughGoldMenu>(new NotEnoughGoldMenuParams {
                        goldNeeded = goldNeeded,
                        goldMessage = "upgrade your " + region.name + " Gold Mine?",
                        confirmFunc = UpgradeMine
                    });
                }
            } else {
                ClientManager.client.userData.village.FailCanBuildUpgrade(UpgradeMine);
            }
        } else {
            WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams {
                title = "NOT YET",
                message = "You need " + nextLevel.requirements[0].GetText() + " to upgrade your " + region.name + " Gold mine!",
                but1Text = "OK",
                but1Colour = Color.white
            });
        }
    }

    /// <summary>
    /// The parameters must be a MyDefenceInfoMenuParams. The "as" cast gives null for any other
    /// type, and Refresh would then fail on param.defence.
    /// </summary>
    protected override IEnumerator ProcessOpen(Window2Params parameters) {
        param = parameters as MyDefenceInfoMenuParams;

        // init values
        Refresh();

        // misc
        if (param.hintType == HintArrow.Type.UPGRADE_MINE) {
            GlobalAssetManager.GetInstance().ShowHintArrow(upgradeButton, HintArrow.DELAY, upgradeButton.transform, HintArrow.Rotation.RIGHT, new Vector3(-24, 0, 0), new Vector3(2, 0, 0), Vector3.one);
        }
        TrackingManager.Track("MineWindow");
        TrackingManager.TrackGAEvent("UI", "View Mine Info");
        OnOpenComplete();

        // The coroutine is started by its string name so that ProcessClose can stop it by the same
        // name.
        StartCoroutine("CheckUpdates");

        yield break;
    }

    protected override IEnumerator ProcessClose() {
        // Stops the refresh loop before the base close runs. Without this the loop would keep
        // calling Refresh on a closed window.
        StopCoroutine("CheckUpdates");
        return base.ProcessClose();
    }

    /// <summary>
    /// Loops without end, so only StopCoroutine or the component being disabled ends it. The first
    /// Refresh repeats the one in ProcessOpen, after which refreshes come one second apart.
    /// </summary>
    private IEnumerator CheckUpdates() {
        while (true) {
            Refresh();
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Rebuilds every label and visibility flag from param.defence, so it can be called repeatedly,
    /// by the timer or after a purchase, without leftover state.
    /// </summary>
    private void Refresh() {
        
        region = CodexWorld.instance.GetRegion(param.defence.regionId);
        titleLabel.text = region.name.ToUpper() + " MINE";
        titleLabel.Commit();

        myDefenceLevelInfo = param.defence.GetLevelInfo();

        // The stored level is zero-based. For example, level 0 shows as 1.
        levelLabel.text = (param.defence.level + 1).ToString();
        levelLabel.Commit();

        capacityLabel.text = param.defence.GetGoldCapacity().ToString();
        capacityLabel.Commit();

        mineHitPointLabel.text = myDefenceLevelInfo.mineHealth.ToString();
        mineHitPointLabel.Commit();

        mineCreditsLabel.text = myDefenceLevelInfo.maxCredits.ToString();
        mineCreditsLabel.Commit();

        MineStats2 stats = param.defence.GetStats();

        // The extra gold icon is shown only while the player's lorianAllyDef reports active.
        lorianGoldIcon.SetActive(ClientManager.client.userData.stats.lorianAllyDef.IsActive());

        // upgrade button
        upgradeButton.gameObject.SetActive(false);
        // All four state elements are hidden first, so that whatever was shown on the previous
        // tick is cleared before one branch turns its own elements on.
        finishNowButton.gameObject.SetActive(false);
        timeLeftLabel.gameObject.SetActive(false);
        maxLevelLabel.gameObject.SetActive(false);

        if (param.defence.IsUpgrading()) {
            finishNowButton.gameObject.SetActive(true);
            crystalCostLabel.text = CodexGeneral.instance.GetCrystalCostByTime(param.defence.timeLeft).ToString();
            crystalCostLabel.Commit();
            timeLeftLabel.gameObject.SetActive(true);
            timeLeftLabel.text = param.defence.timeLeft.FormatTimeFull() + " remaining";
            timeLeftLabel.Commit();
        } else {
            // This is immediately overridden by the nextLevel check below. At max level only
            // maxLevelLabel stays visible.
            upgradeButton.gameObject.SetActive(true);
            RegionDefenceLevel nextLevel = param.defence.GetNextLevelInfo();
            upgradeButton.gameObject.SetActive(nextLevel != null);
            maxLevelLabel.gameObject.SetActive(nextLevel == null);
            if (nextLevel != null) {
                upgradeTimeLabel.UpdateValue(nextLevel.upgradeTime.FormatTimeLeftOneUnit());
                // Unmet requirements only change the button's look to locked. Pressing it still
                // calls UpgradeMine, which shows the NOT YET alert.
                if (Requirement.HasRequirements(ClientManager.client.userData, nextLevel.requirements)) {
                    upgradeButton9Slice.ChangeToGold();
                } else {
                    upgradeButton9Slice.ChangeToLocked();
                }
            }
            // The cost label is updated even at max level, when the upgrade button is hidden.
            upgradeCostLabel.UpdateValue(myDefenceLevelInfo.GetGoldCost());
        }


        // Gate Device Init
        List<PlaceableDef> newPlaceableList = new List<PlaceableDef>();
        // Groups placeables by type into one entry each, holding a count and the highest level
        // seen. For example, two placeables of one type at levels 2 and 3 give amount 2 and level
        // 3. They also get isShowLevel false, unless the type is GateDevice, which keeps its flag.
        foreach (PlaceableDef placeable in param.defence.data.placeables) {

            // Find matches on type only, so level differences are merged into one entry.
            PlaceableDef placeableInfo = newPlaceableList.Find(delegate(PlaceableDef obj) {
                return obj.type == placeable.type;
            });

            if (placeableInfo == null) {
                // New entries are separate objects, so the increments below never change the
                // source placeables.
                newPlaceableList.Add(new PlaceableDef {
                    type = placeable.type,
                    amount = 1,
                    level = placeable.level,
                    isShowLevel = true
                });
            } else {
                placeableInfo.amount++;

                if (placeable.level != placeableInfo.level && placeable.type != PlaceableInfo.Type.GateDevice) {
                    placeableInfo.isShowLevel = false;
                }

                if (placeable.level > placeableInfo.level) {
                    placeableInfo.level = placeable.level;
                }
            }
        }
        placeableSlots.Init(newPlaceableList);
    }
}
