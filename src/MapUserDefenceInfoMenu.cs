/*
 * Shows another player's mine before a PvP fight: its level, region title, owner, alliance,
 * lootable gold and a per-type summary of the visible defences. Attack and preview both store a
 * closure in param.closeFunc and then close the window; the closure calls CustomCloseFunc, which
 * fills GameSceneSettings and loads the Game scene, for an attack possibly through the LoadoutMenu
 * first. The username button opens the owner's profile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Client;
using Client.Data;
using Client.Data.Codex;

public class MapUserDefenceInfoMenu : Window2 {
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh usernameLabel;
	public tk2dTextMesh guildLabel;
	public InputElement usernameButton;
	public InputElement closeButton;
	public InputElement attackButton;
	public InputElement previewButton;
	public PlaceableIconSlotsGrid placeableSlots;
	public UICurrencyText goldToLoot;
	
	private MapUserDefenceInfoMenuParams param;
	
	#region Unity lifecycle
	
	protected override void Enable () {
		// Removing with a new delegate in Disable works because delegates compare equal by target
		// and method.
		closeButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		attackButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		previewButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		usernameButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		background.inputAction += new InputElement.OnInputAction(HandleinputAction);
	}
	
	protected override void Disable () {
		closeButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		attackButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		previewButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		usernameButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		background.inputAction -= new InputElement.OnInputAction(HandleinputAction);
	}
	
	#endregion
	
	#region Event Handlers
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input) {
		if (action == InputElement.InputAction.DOWN) {
			if (element == closeButton) {
				CloseSelf();
			} else if (element == attackButton) {
				param.closeFunc = delegate {
					CustomCloseFunc(true);
				};
				
				CloseSelf();
			} else if (element == previewButton) {
				param.closeFunc = delegate {
					CustomCloseFunc(false);
				};
				
				CloseSelf();
			} else if (element == usernameButton) {
				WindowManager2.GetInstance().OpenUserProfile(param.user);
			}
		}
	}
	
	#endregion
	
	#region Logic
	
	void CustomCloseFunc (bool isAttack) {
		// Settings are reset first so no value from an earlier game carries over; the gold reward
		// is the defence's lootGold.
		GameSceneSettings.Reset();
		GameSceneSettings.defence = param.defence;
		GameSceneSettings.defenceUserId = param.user;
		GameSceneSettings.rewardResources = new ResourceCollectionDef();
		GameSceneSettings.rewardResources.gold.SetAmount(param.defence.lootGold);
		GameSceneSettings.gameInfoMode = GameInfoMode.PVP;
		GameSceneSettings.isRevenge = param.isRevenge;
		GameSceneSettings.revengeAttackReport = param.revengeAttackReport;
		
		if (isAttack) {
			GameSceneSettings.mode = GameMode.GAME;
			
			List<FreezerRequest> reqs = new List<FreezerRequest>();
			// The start request is built here and handed to LoadScene with the Game scene, either
			// at once or from the loadout's attackFunc.
			reqs.Add(new StartPvPAttackRequest(param.user, param.defence.regionId, GameSettings.instance.buildSettings.bundleVersion, GameSceneSettings.pvpAttemptCount, GameSceneSettings.isRevenge, ClientManager.client.userData.resources.xpStatus.currentLevel.id, ClientManager.client.userData.profile.hero.CreateExternalDef()));
			
			// Players with any party or item slot go through the LoadoutMenu, whose attackFunc
			// loads the scene after PlayGame has stored the loadout.
			if (ClientManager.client.userData.resources.xpStatus.currentLevel.partySlots > 0 || ClientManager.client.userData.resources.xpStatus.currentLevel.itemSlots > 0) {
				WindowManager2.GetInstance().OpenWindowOverlay<LoadoutMenu>(new LoadoutMenuParams {
					attackFunc = delegate {
						SceneLoader.GetInstance().LoadScene("Game", reqs);
					}
				});
			} else {
				SceneLoader.GetInstance().LoadScene("Game", reqs);
			}
		} else {
			// Preview resets again, discarding the PvP fields set above, and opens the defence in
			// EDIT mode as ATTACKABLE without any request list.
			GameSceneSettings.Reset();
			GameSceneSettings.mode = GameMode.EDIT;
			GameSceneSettings.defence = param.defence;
			GameSceneSettings.defenceUserId = param.user;
			GameSceneSettings.editInfoMode = EditInfoMode.ATTACKABLE;
			
			SceneLoader.GetInstance().LoadScene("Game");
		}
	}
	
	#endregion
	
	#region Opening and Closing
	
	override protected IEnumerator ProcessOpen (Window2Params parameters) {
		param = parameters as MapUserDefenceInfoMenuParams;
		
		levelLabel.text = param.defence.displayLevel.ToString();
		levelLabel.Commit();
		
		RegionInfo region = CodexWorld.instance.GetRegion(param.defence.regionId);
		if (region != null) {
			// An unknown region leaves the title empty instead of failing.
			titleLabel.text = region.name.ToUpper() + " MINE";
		} else {
			titleLabel.text = string.Empty;
		}
		
		titleLabel.Commit();
		
		usernameLabel.text = param.user;
		usernameLabel.Commit();
		
		guildLabel.text = param.alliance;
		guildLabel.Commit();
		
		goldToLoot.UpdateValue(param.defence.lootGold);
		
		List<PlaceableDef> placeables =  new List<PlaceableDef>();
		// Builds one entry per placeable type, skipping those not shown in previews and any
		// carrying a boost whose level has a Cloak bonus.
		foreach (PlaceableDef pDef in param.defence.data.placeables) {
			if (!pDef.GetInfo().showInPreview) {
				continue;
			}
			
			bool isCloak = false;
			foreach (BoostDef bDef in pDef.boosts) {
				BoostLevel bLvl = bDef.GetLevelInfo();
				if (bLvl.bonuses.Exists(bonus => bonus.type == Bonus.Type.Cloak)) {
					isCloak = true;
				}
			}
			
			if (isCloak) {
				continue;
			}
			
			PlaceableDef placeableDef = placeables.Find(obj => obj.type == pDef.type);
			if (placeableDef == null) {
				placeables.Add(new PlaceableDef { type = pDef.type, amount = 1, level = pDef.level, isShowLevel = true });
			} else {
				// Each further placeable of a type raises the count and the shown level to the
				// highest seen; differing levels hide the level except for GateDevice. Example:
				// towers at levels 2, 2, 3 give amount 3, level 3, level hidden.
				placeableDef.amount++;
				if (pDef.level != placeableDef.level && pDef.type != PlaceableInfo.Type.GateDevice) {
					placeableDef.isShowLevel = false;
				}
				
				if (pDef.level > placeableDef.level) {
					placeableDef.level = pDef.level;
				}
			}
		}
		
		placeableSlots.Init(placeables);
		
		OnOpenComplete();
		
		yield break;
	}
	
	#endregion
}
