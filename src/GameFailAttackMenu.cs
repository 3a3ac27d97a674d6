/*
 * Shows the defeat screen after a failed attack and lets the player leave or retry. ProcessOpen
 * reads the GameFailAttackMenuParams, fills the labels and troop summary, and builds the items
 * list from the attacker's looted items plus gold, crystal and xp entries. Button releases all go
 * through HandleinputAction: the close buttons load the Map scene. TryAgain checks inventory room
 * against that list, adds the looted items to the inventory and loads the next scene according to
 * the GameSceneSettings mode. ProcessOpen must have run before TryAgain, which reads both param
 * and items.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class GameFailAttackMenu : Window2
{
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh percentLabel;
	public InputElement closeButton;
	public InputElement middleCloseButton;
	public InputElement tryAgainButton;

	public tk2dTextMesh tryAgainCountLabel;
	
	public tk2dTextMesh tipLabel;

	public UnitIndSlotsHorizontal troopSlots;

	/// <summary>
	/// Set in ProcessOpen by an as-cast, so it is null until the window opens and null if the
	/// parameters are of another type.
	/// </summary>
	private GameFailAttackMenuParams param;
	/// <summary>
	/// Loot checked against inventory space; ProcessOpen rebuilds it on each open.
	/// </summary>
	private List<ItemDef> items = new List<ItemDef>();
	
	protected override void Enable ()
	{
		// Every button and the background share one handler, which tells them apart by the element
		// passed in.
		closeButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		middleCloseButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		tryAgainButton.inputAction += new InputElement.OnInputAction(HandleinputAction);

		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable ()
	{
		// Removing a newly built delegate still detaches the earlier one, because delegates
		// compare equal when they wrap the same method on the same target.
		closeButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		middleCloseButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		tryAgainButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);

		background.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		// Only releases act, and a release on the background matches none of the branches.
		if (action == InputElement.InputAction.UP)
		{
			if (element == closeButton)
			{
				ReturnToMainMenu();
			}
			else if (element == middleCloseButton)
			{
				ReturnToMainMenu();
			}
			else if (element == tryAgainButton)
			{
				TryAgain();
			}
		}
	}

	private void ReturnToMainMenu()
	{
		bool b = true;

		if (b)
		{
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
		// The room check uses the full items list, including the resource entries built in
		// ProcessOpen, while the loop below adds the report's looted items.
		bool b = ClientManager.client.userData.inventory.CheckRoomForItems(items);
		if (b)
		{
			param.attackReport.attackerResult.items.ForEach(delegate(ItemDef obj)
		    {
				ClientManager.client.userData.inventory.AddItem( obj );
			});

			if (GameSceneSettings.gameInfoMode == GameInfoMode.PVP)
			{
				// The PvP attack request is only built here and handed to the scene loader with
				// the Game scene.
				List<FreezerRequest> reqs = new List<FreezerRequest>();
				reqs.Add( new StartPvPAttackRequest(GameSceneSettings.defenceUserId, GameSceneSettings.defence.regionId, GameSettings.instance.buildSettings.bundleVersion, GameSceneSettings.pvpAttemptCount, GameSceneSettings.isRevenge, ClientManager.client.userData.resources.xpStatus.currentLevel.id, ClientManager.client.userData.profile.hero.CreateExternalDef() ) );

				// Allow the user to configure the loadout options
				if (ClientManager.client.userData.resources.xpStatus.currentLevel.partySlots > 0 ||
					ClientManager.client.userData.resources.xpStatus.currentLevel.itemSlots > 0)
				{
					// With party or item slots to configure, the scene load waits for the loadout
					// window's attack callback; with neither, it loads straight away.
					WindowManager2.GetInstance().OpenWindowOverlay<LoadoutMenu>(new LoadoutMenuParams()
					{
						attackFunc = delegate
						{
							SceneLoader.GetInstance().LoadScene("Game", reqs);
						}
					});
				}
				else
				{
					SceneLoader.GetInstance().LoadScene("Game", reqs);
				}
			}
			else if (GameSceneSettings.gameInfoMode == GameInfoMode.PVE)
			{
				// PvE reloads the game scene with no requests, and any other mode goes back to the
				// map.
				SceneLoader.GetInstance().LoadScene("Game");
			}
			else
			{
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
	}

	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		param = parameters as GameFailAttackMenuParams;

		titleLabel.text = "YOU WERE DEFEATED!";
		percentLabel.text = "Defences destroyed: " + param.percentComplete + "%";
		percentLabel.Commit();

		// Tips show only for level ids up to 5, and higher levels get an empty tip.
		if (ClientManager.client.userData.resources.xpStatus.currentLevel.id <= 5)
		{
			tipLabel.text = "TIP: " + Tips.GetTip();
		}
		else
		{
			tipLabel.text = string.Empty;		
		}
		tipLabel.Commit();


		// A new list on each open, so loot from an earlier opening cannot carry over.
		items = new List<ItemDef>();
		items.AddRange(param.attackReport.attackerResult.items);

		// Resources become extra ItemDef entries with fixed ids, and only when positive. For
		// example, 250 gold, 0 crystal and 40 xp add two entries: id 100 with amount 250 and id
		// 102 with amount 40.
		if (param.attackReport.attackerResult.resources.gold.GetAmount() > 0)
		{
			items.Add(new ItemDef(){itemId = 100, amount = param.attackReport.attackerResult.resources.gold.GetAmount()});
		}
		if (param.attackReport.attackerResult.resources.crystal.GetAmount() > 0)
		{
			items.Add(new ItemDef(){itemId = 101, amount = param.attackReport.attackerResult.resources.crystal.GetAmount()});
		}
		if (param.attackReport.attackerResult.xp > 0)
		{
			items.Add(new ItemDef(){itemId = 102, amount = param.attackReport.attackerResult.xp});
		}

		// With no troops in the summary, the slot row is hidden rather than initialised empty.
		if (param.attackReport.GetTroopsSummary().Count > 0)
		{
			troopSlots.Init(param.attackReport.GetTroopsSummary(), UnitIndIcon.Mode.VIEW);
		}
		else
		{
			troopSlots.gameObject.SetActive(false);
		}
		
		OnOpenComplete();
		yield break;
	}

	private void RefreshItems()
	{
	}

	private void UpdateItem(ItemDefMenu.Action action, ItemDef itemDef)
	{
		if (action == ItemDefMenu.Action.SELL_ALL)
		{
			// Selling everything of an item drops it from the loot list before the refresh.
			items.Remove(itemDef);
		}
		
		RefreshItems();
	}

}
