/*
 * Shows the defeat screen after a failed attack and decides where the player goes next.
 * ProcessOpen gathers what the attack still earned into one pending items list: the result's
 * items, plus gold, crystal and xp entries, each only when above zero. Both the map and retry
 * buttons first check that the inventory has room for the whole list. If it does, every entry is
 * added and a scene is loaded; otherwise an alert offers to open the inventory in clearing mode.
 * Retry restarts the attack for the current game mode, going through a loadout window when the
 * player's level has party or item slots.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Client.Data;
using Client.Data.Codex;
using Client;

/// <summary>
/// Filled by the caller; troops defaults to an empty list, which hides the troop slots.
/// </summary>
public class LocationFailAttackMenuParams : Window2Params
{
    public AttackUserResult attackerResult;
    public string region;
    public List<UnitIndDef> troops = new List<UnitIndDef>();
}

public class LocationFailAttackMenu : Window2
{

    public tk2dTextMesh titleLabel;
    public tk2dTextMesh tipLabel;
    public InputElement mapButton;
    public InputElement retryButton;

    public UnitIndSlotsHorizontal troopSlots;

    private LocationFailAttackMenuParams param;

    /// <summary>
    /// Pending rewards built in ProcessOpen and added to the inventory only when the player leaves
    /// through the map or retry button.
    /// </summary>
    private List<ItemDef> items;

    protected override void Enable()
    {
        mapButton.inputAction += HandleinputAction;
        retryButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;

    }

    protected override void Disable()
    {
        mapButton.inputAction -= HandleinputAction;
        retryButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
    }

    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.DOWN)
        {
            if (element == mapButton)
            {
                ReturnToMainMenu();
            }
            else if (element == retryButton)
            {
                TryAgain();
            }
        }
    }

    private void ReturnToMainMenu()
    {
        // The room check covers the whole list, so either every item is added or none is.
        bool hasRoom = ClientManager.client.userData.inventory.CheckRoomForItems(items);
        if (hasRoom)
        {
            items.ForEach(obj => ClientManager.client.userData.inventory.AddItem(obj));
            SceneLoader.GetInstance().LoadScene("Map");
        }
        else
        {
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
            {
                title = "HOLD UP",
                message = "You don't have enough space in your inventory. Either sell existing items or the ones you've just earned",
                but1Text = "INVENTORY",
                but1Colour = Color.white,
                but1Func = OpenInventory,
                but2Text = "BACK",
                but2Colour = Color.white
            });
        }
    }

    private void TryAgain()
    {
        bool hasRoom = ClientManager.client.userData.inventory.CheckRoomForItems(items);
        if (hasRoom)
        {
            items.ForEach(obj => ClientManager.client.userData.inventory.AddItem(obj));

            // A PVP retry needs a fresh StartPvPAttackRequest built from the failed attack's scene
            // settings and the player's current level and hero; PVE loads without requests.
            if (GameSceneSettings.gameInfoMode == GameInfoMode.PVP)
            {
                List<FreezerRequest> reqs = new List<FreezerRequest>();

                reqs.Add(new StartPvPAttackRequest(GameSceneSettings.defenceUserId, GameSceneSettings.defence.regionId, GameSettings.instance.buildSettings.bundleVersion, GameSceneSettings.pvpAttemptCount, GameSceneSettings.isRevenge, ClientManager.client.userData.resources.xpStatus.currentLevel.id, ClientManager.client.userData.profile.hero.CreateExternalDef()));

                //Load party menu
                if (ClientManager.client.userData.resources.xpStatus.currentLevel.partySlots > 0 || ClientManager.client.userData.resources.xpStatus.currentLevel.itemSlots > 0)
                {
                    // The lambda captures reqs, so the scene load and its requests wait until the
                    // loadout window calls attackFunc.
                    WindowManager2.GetInstance().OpenWindowOverlay<LoadoutMenu>(new LoadoutMenuParams() { attackFunc = () => SceneLoader.GetInstance().LoadScene("Game", reqs) });
                }
                else
                {
                    SceneLoader.GetInstance().LoadScene("Game", reqs);
                }
            }
            else if (GameSceneSettings.gameInfoMode == GameInfoMode.PVE)
            {
                if (ClientManager.client.userData.resources.xpStatus.currentLevel.partySlots > 0 || ClientManager.client.userData.resources.xpStatus.currentLevel.itemSlots > 0)
                {
                    WindowManager2.GetInstance().OpenWindowOverlay<LoadoutMenu>(new LoadoutMenuParams() { attackFunc = () => SceneLoader.GetInstance().LoadScene("Game") });
                }
                else
                {
                    SceneLoader.GetInstance().LoadScene("Game");
                }
            }
            else
            {
                // Modes other than PVP and PVE return to the map instead of retrying.
                SceneLoader.GetInstance().LoadScene("Map");
            }
        }
        else
        {
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
            {
                title = "HOLD UP",
                message = "You need to make room for your looted items first! Either sell existing items or the ones you've just earned",
                but1Text = "INVENTORY",
                but1Colour = Color.white,
                but1Func = OpenInventory,
                but2Text = "BACK",
                but2Colour = Color.white
            });
        }
    }

    private void OpenInventory()
    {
        // Opens the inventory over this window in clearing mode so items can be sold to free room,
        // with RefreshItems as its close callback.
        WindowManager2.GetInstance().OpenWindowOverlay<InventoryStandaloneMenu>(new InventoryStandaloneMenuParams() { itemMode = ItemDefMenu.Mode.CLEARING, closeFunc = RefreshItems });
    }

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        param = parameters as LocationFailAttackMenuParams;

        titleLabel.text = "YOU WERE DEFEATED!";
        titleLabel.Commit();

        // Location id 13 gets a fixed tip; every other location draws one from Tips.GetTip.
        if (GameSceneSettings.locationInfo.id == 13)
        {
            tipLabel.text = "TIP: The obvious route is not always the best route!";
        }
        else
        {
            tipLabel.text = "TIP: " + Tips.GetTip();
        }
        tipLabel.Commit();

        // Rebuilt on each open, so rewards from an earlier open do not carry over.
        items = new List<ItemDef>();
        items.AddRange(param.attackerResult.items);

        int amount = param.attackerResult.resources.gold.GetAmount();
        if (amount > 0)
        {
            // Gold, crystal and xp travel as item entries with ids 100, 101 and 102; for example
            // 50 gold and 0 crystal add only an entry of id 100 with amount 50.
            items.Add(new ItemDef() { itemId = 100, amount = amount });
        }

        amount = param.attackerResult.resources.crystal.GetAmount();
        if (amount > 0)
        {
            items.Add(new ItemDef() { itemId = 101, amount = amount });
        }

        if (param.attackerResult.xp > 0)
        {
            items.Add(new ItemDef() { itemId = 102, amount = param.attackerResult.xp });
        }

        if (param.troops.Count > 0)
            troopSlots.Init(param.troops, UnitIndIcon.Mode.VIEW);
        else
            troopSlots.gameObject.SetActive(false);

        // Without a login the map button is hidden, leaving retry as the only button that leads
        // on.
        if (!ClientManager.client.isLoggedIn)
            mapButton.gameObject.SetActive(false);

        OnOpenComplete();
        yield break;
    }

    private void RefreshItems()
    {

    }

    private void UpdateItem(ItemDefMenu.Action action, ItemDef itemDef)
    {
        // Selling all of an item removes that entry from the pending list, so the room check no
        // longer counts it and it is not added on exit.
        if (action == ItemDefMenu.Action.SELL_ALL)
        {
            items.Remove(itemDef);
        }

        RefreshItems();
    }

}
