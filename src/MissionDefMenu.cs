/*
 * Shows one mission's details in a window and drives the player's actions on it. ProcessOpen
 * stores the MissionDefMenuParams, calls Refresh and starts CheckUpdates, which re-runs Refresh
 * every second until ProcessClose stops it. Refresh rebuilds the labels, the cost and reward
 * slots, and the choice of attack, complete or extra buttons from the mission's state and id.
 * Clicks go through HandleinputAction. Depending on the button and mission, it sends the player to
 * a map prompt and closes all windows, starts a location attack, opens a link, or calls
 * CompleteMission, which finalises through the missions data and reports back in
 * OnCompleteMission.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class MissionDefMenu : Window2
{
	public GeekSprite geekSprite;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh descriptionLabel;
	public UICurrencyText goldReward;
	public UICurrencyText crystalReward;
	public UICurrencyText xpReward;
	public InputElement closeButton;
	
	public GeekSprite attackButtonSprite;
	public GeekSprite9Slice attackButton9Slice;
	public InputElement attackButton;
	public tk2dTextMesh attackButtonLabel;

	public InputElement completeButton;
	public tk2dTextMesh completeButtonLabel;

	/// <summary>
	/// Refresh shows the two extra buttons only for mission 39, and the click handler acts on them
	/// only for that mission.
	/// </summary>
	public InputElement extraButton1;
	public tk2dTextMesh extraButton1Label;
	public GeekSprite9Slice extraButton19Slice;
	
	public InputElement extraButton2;
	public tk2dTextMesh extraButton2Label;
	public GeekSprite9Slice extraButton29Slice;

	public ItemSlotsHorizontal conditionItemSlots;
	public ItemSlotsHorizontal rewardItemSlots;
	
	public tk2dTextMesh statusLabel;
	public tk2dTextMesh needLabel;

	/// <summary>
	/// Set from the window parameters in ProcessOpen; the methods that read the mission through it
	/// rely on the window having been opened first.
	/// </summary>
	MissionDefMenuParams param;

	/// <summary>
	/// Every button and the background are routed to the one handler. Disable removes exactly the
	/// same set, so the two lists must stay in step or a disabled window would keep receiving
	/// clicks.
	/// </summary>
	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		attackButton.inputAction += HandleinputAction;
		extraButton1.inputAction += HandleinputAction;
		extraButton2.inputAction += HandleinputAction;
		completeButton.inputAction += HandleinputAction;
		
		background.inputAction += HandleinputAction;
	}

	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		attackButton.inputAction -= HandleinputAction;
		extraButton1.inputAction -= HandleinputAction;
		extraButton2.inputAction -= HandleinputAction;
		completeButton.inputAction -= HandleinputAction;

		background.inputAction -= HandleinputAction;
	}

	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// While a hint arrow targets some input, clicks on any other element here are dropped,
		// which keeps tutorial steps in order; with no arrow target all clicks pass.
		if(GlobalAssetManager.GetInstance().hintArrow.targetInput != null && 
			GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
		{
			return;
		}
		
		if(action == InputElement.InputAction.CLICKED)
		{
			if(element == closeButton)
			{
				CloseSelf();
			}
			else if(element == attackButton)
			{
				// Mission ids are checked in this order before the link and attack fallbacks, so a
				// listed id never opens a link or attacks even if its info has a link or a
				// location.
				if(param.mission.missionId == 4)
				{
					ShowMerilas();
				}
				else if(param.mission.missionId == 14)
				{
					// Mission 14 needs both a barracks and a training camp; if either is missing
					// an alert is shown and this window stays open.
					if(ClientManager.client.userData.village.GetBarracks() == null ||
						ClientManager.client.userData.village.GetTrainingCamp() == null)
					{
						WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
						                                                          {
							title = "OOPS",
							message = "You need to first build a CAMP and a BARRACKS in your village before you can recruit a troop.",
							but1Text = "OK",
							but1Colour = Color.white
						});
					}
					else
					{
						ShowRecruitTroop();
					}
				}
				else if(param.mission.missionId == 19)
				{
					ShowHeadquartersUpgrade();
				}
				else if (param.mission.missionId == 24)
				{
					ShowMineUpgrade();
				}
				else if(param.mission.missionId == 15)
				{
					// Missions 15, 99 and 100 all lead to the same architect prompt.
					ShowBuildArchitect();
				}
				else if(param.mission.missionId == 99)
				{
					ShowBuildArchitect();
				}
				else if(param.mission.missionId == 100)
				{
					ShowBuildArchitect();
				}
				else if(param.mission.missionId == 73)
				{
					ShowPurchaseSickle();
				}
				else if(param.mission.missionId == 44)
				{
					ShowPurchaseFireStrike();
				}
				else if(param.mission.GetInfo().IsOpenUrl())
				{
					OpenURL();
				}
				else
				{
					AttackLocation();
				}
			}
			else if(element == completeButton)
			{
				// The close callback is set before completing so that, whenever this window later
				// closes, the map runs its XP level check.
				SetCloseFunc(()=>
				             {
								Map.instance.TriggerCheckXPLevel();
							});
				CompleteMission();
			}
			else if(element == extraButton1)
			{
				if(param.mission.missionId == 39)
				{
					ShowArmouryCraftCommonChainmail();
				}
			}
			else if(element == extraButton2)
			{
				if(param.mission.missionId == 39)
				{
					ShowHeroEquipCommonChainmail();
				}
			}
		}
	}

	/// <summary>
	/// Checks every complete cost against the user's data, and all must be spendable. A timed
	/// mission in READY_TO_COMPLETE only moves locally to READY_TO_FINALISE and redraws. Other
	/// missions, and a timed mission on its next click, are finalised through the missions data
	/// with OnCompleteMission as the callback.
	/// </summary>
	void CompleteMission()
	{
		List<Cost> conditionCosts = param.mission.GetInfo().completeCosts;
		
		bool hasCosts = true;
		foreach(Cost cost in conditionCosts)
		{
			if(!Cost.CanSpendCost(ClientManager.client.userData, cost))
			{
				hasCosts = false;
			}
		}
		
		if(hasCosts)
		{
			if(param.mission.GetInfo().IsTimed() && param.mission.state == MissionDef.State.READY_TO_COMPLETE)
			{
				param.mission.state = MissionDef.State.READY_TO_FINALISE;
				Refresh();
				return;
			}

			// Both action buttons are hidden and the per-second refresh is stopped while the
			// finalise request runs, so CheckUpdates does not redraw the window mid-request.
			attackButton.gameObject.SetActive(false);
			completeButton.gameObject.SetActive(false);
			Refresh();
			
			StopCoroutine("CheckUpdates");

			ClientManager.client.userData.missions.FinaliseMission(param.mission, false, false, OnCompleteMission);
		}
		else
		{
			// When a cost can't be paid, the message depends only on the first cost's item: a
			// codex stack of 1 gives the equipped-item alert, anything else gives the generic
			// shortfall alert.
			if(conditionCosts.Count > 0 && CodexItems.instance.GetItem(conditionCosts[0].targetId).stack == 1)
			{
				WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
				{
					title = "OOPS",
					message = "You can't use an item you have equipped!",
					but1Text = "OK"
				});
			}
			else
			{
				WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
				{
					title = "OOPS",
					message = "You don't have enough yet!",
					but1Text = "OK"
				});
			}
		}
	}

	/// <summary>
	/// Shows a two-second toast built from general lexicon entry 0 plus " Complete!", and the
	/// follow-up runs when that toast closes. Missions 0 and 6 hand off to a map prompt and close
	/// every window, while the others close only this one.
	/// </summary>
	void OnCompleteMission()
	{
		WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams()
		                                                                {
			message = CodexLexicon.instance.GetGeneral(0).content + " Complete!",
			overrideTime = 2f,
			closeFunc = () =>
			{
				if(param.mission.missionId == 0)
				{
					Map.instance.PromptPostFirstMission();

					WindowManager2.GetInstance().CloseAllWindows();
				}
				else if(param.mission.missionId == 6)
				{
					Map.instance.PromptRegister();

					WindowManager2.GetInstance().CloseAllWindows();
				}
				else
				{
					CloseSelf();
				}
			}
		});
	}

	/// <summary>
	/// Rebuilds the whole window from the mission's current info and state. It runs on open, every
	/// second from CheckUpdates and after state changes, so each step must give the same result
	/// when repeated.
	/// </summary>
	void Refresh()
	{
		ClearAnimateOut();
		
		MissionInfo missionInfo = param.mission.GetInfo();

		titleLabel.text = missionInfo.name;
		titleLabel.Commit();

		// Costs and then requirements are gathered into one slot list. Gold and crystal costs
		// become items 100 and 101, and units map through UnitInfo.GetItem with targetId plus one
		// stored in damage.
		List<ItemDef> itemList = new List<ItemDef>();
		
		if(missionInfo.completeCosts.Count > 0)
		{
			missionInfo.completeCosts.ForEach((Cost cost)=>
			{
				switch(cost.type)
				{
				case Cost.Type.Item: itemList.Add(new ItemDef(){itemId = cost.targetId, amount = cost.amount }); break;
				case Cost.Type.Unit: itemList.Add(new ItemDef(){itemId = UnitInfo.GetItem(cost.targetType), amount = cost.amount, damage = cost.targetId+1 }); break;
				case Cost.Type.Gold: itemList.Add(new ItemDef(){itemId = 100, amount = cost.amount }); break;
				case Cost.Type.Crystal: itemList.Add(new ItemDef(){itemId = 101, amount = cost.amount }); break;
				}
			});

			// The slots are first filled from the costs alone; once the requirements are appended,
			// they are filled again further down from the full list.
			conditionItemSlots.Init(itemList, ItemDefMenu.Mode.INFO, null, true);
		}
		
		if(missionInfo.completeRequirements.Count > 0)
		{
			missionInfo.completeRequirements.ForEach((Requirement requirement)=>
			{
				switch(requirement.type)
				{
				case Requirement.Type.HasItem: itemList.Add(new ItemDef(){itemId = requirement.targetId, amount = requirement.amount }); break;
				case Requirement.Type.HasUnit: itemList.Add(new ItemDef(){itemId = UnitInfo.GetItem(requirement.targetType), amount = requirement.amount, damage = requirement.targetId+1 }); break;
				}
			});
		}

		// Extra buttons are hidden on every pass, so only the mission 39 branch below brings them
		// back.
		extraButton1.gameObject.SetActive(false);
		extraButton2.gameObject.SetActive(false);

		// Progress text is concatenated from active requirement progress and the PvP loot stat;
		// for example, 2 of 5 expeditions gives "2/5 Mini Quests completed". With none of these
		// types, the label is empty.
		string needsStr = string.Empty;
		
		foreach(RequirementProgressDef requirementDef in param.mission.activeRequirements)
		{
			if(requirementDef.requirement.type == Requirement.Type.ExpeditionCompleted)
			{
				needsStr += requirementDef.amount + "/" + requirementDef.requirement.amount + " Mini Quests completed";
			}
			else if(requirementDef.requirement.type == Requirement.Type.DefeatRareDragon)
			{
				needsStr += requirementDef.amount + "/" + requirementDef.requirement.amount + " Crimson dragons defeated";
			}
		}

		foreach(Requirement requirement in missionInfo.completeRequirements)
		{
			if(requirement.type == Requirement.Type.PvPRealLoots)
			{
				needsStr += ClientManager.client.userData.stats.attackRank.loots + "/" + requirement.amount + " player mines looted";
			}
		}

		needLabel.text = needsStr;
		needLabel.Commit();

		if(itemList.Count > 0)
		{
			conditionItemSlots.Init(itemList, ItemDefMenu.Mode.INFO, null, true);
		}
		else
		{
			// With no costs or requirements, the slot row is hidden rather than shown empty.
			conditionItemSlots.gameObject.SetActive(false);
		}

		// Ready missions show only the complete button. Timed missions use it twice: in
		// READY_TO_COMPLETE it reads START beside the description, and after CompleteMission moves
		// them to READY_TO_FINALISE it reads COLLECT beside the complete text.
		if(param.mission.IsReadyToAction())
		{
			if(param.mission.missionId == 0 || param.mission.missionId == 1)
			{
				// For missions 0 and 1 the hint arrow moves to the complete button, unless a hint
				// setup exists and the arrow is already visible.
				if(GlobalAssetManager.GetInstance().currentHintSetup == null ||
				   !GlobalAssetManager.GetInstance().hintArrow.gameObject.activeInHierarchy)
				{
					GlobalAssetManager.GetInstance().ShowHintArrow(completeButton, completeButton.transform, HintArrow.Rotation.LEFT);
				}
			}

			completeButton.gameObject.SetActive(true);
			attackButton.gameObject.SetActive(false);

			if(missionInfo.IsTimed())
			{
				if(param.mission.state == MissionDef.State.READY_TO_COMPLETE)
				{
					descriptionLabel.text = missionInfo.description.ProcessGameText();
					descriptionLabel.Commit();
					completeButtonLabel.text = "START";
				}
				else
				{
					descriptionLabel.text = missionInfo.completeText.ProcessGameText();
					descriptionLabel.Commit();
					completeButtonLabel.text = "COLLECT";
				}
			}
			else
			{
				descriptionLabel.text = missionInfo.completeText;
				descriptionLabel.Commit();
				completeButtonLabel.text = "COLLECT";
			}
			
			completeButtonLabel.Commit();
		}
		else
		{
			// Unready missions that aren't finalised show the intermediate text when timed,
			// otherwise the description. By default the attack button appears only when locationId
			// is not -1, and the per-id branches below then override that.
			if(param.mission.state != MissionDef.State.FINALISED)
			{
				if(missionInfo.IsTimed())
				{
					descriptionLabel.text = missionInfo.intermediateText.ProcessGameText();
					descriptionLabel.Commit();
				}
				else
				{
					descriptionLabel.text = missionInfo.description.ProcessGameText();
					descriptionLabel.Commit();
				}
				
				completeButton.gameObject.SetActive(false);
				attackButton.gameObject.SetActive(missionInfo.locationId != -1);

				if(param.mission.missionId == 4)
				{
					attackButton.gameObject.SetActive(true);
					attackButton9Slice.worldSizeX = 36;
					attackButton9Slice.ChangeToWhite();
					attackButton9Slice.Rescale();
					attackButtonLabel.text = "SHOW MERILAS";
					attackButtonLabel.Commit();
				}
				else if(param.mission.missionId == 15)
				{
					if(ClientManager.client.userData.village.GetArchitect() == null)
					{
						attackButton.gameObject.SetActive(true);
						attackButton9Slice.worldSizeX = 36;
						attackButton9Slice.ChangeToWhite();
						attackButton9Slice.Rescale();
						attackButtonLabel.text = "SHOW ME HOW";
						attackButtonLabel.Commit();
					}
				}
				else if(param.mission.missionId == 99)
				{
					if(ClientManager.client.userData.village.GetBarracks() == null)
					{
						attackButton.gameObject.SetActive(true);
						attackButton9Slice.worldSizeX = 36;
						attackButton9Slice.ChangeToWhite();
						attackButton9Slice.Rescale();
						attackButtonLabel.text = "SHOW ME HOW";
						attackButtonLabel.Commit();
					}
				}
				else if(param.mission.missionId == 100)
				{
					if(ClientManager.client.userData.village.GetTrainingCamp() == null)
					{
						attackButton.gameObject.SetActive(true);
						attackButton9Slice.worldSizeX = 36;
						attackButton9Slice.ChangeToWhite();
						attackButton9Slice.Rescale();
						attackButtonLabel.text = "SHOW ME HOW";
						attackButtonLabel.Commit();
					}
				}
				else if(param.mission.missionId == 14)
				{
					attackButton.gameObject.SetActive(true);
					attackButton9Slice.worldSizeX = 36;
					attackButton9Slice.ChangeToWhite();
					attackButton9Slice.Rescale();
					attackButtonLabel.text = "SHOW ME HOW";
					attackButtonLabel.Commit();
				}
				else if(param.mission.missionId == 19)
				{
					attackButton.gameObject.SetActive(true);
					attackButton9Slice.worldSizeX = 36;
					attackButton9Slice.ChangeToWhite();
					attackButton9Slice.Rescale();
					attackButtonLabel.text = "SHOW ME HOW";
					attackButtonLabel.Commit();
				}
				else if (param.mission.missionId == 24)
				{
					attackButton.gameObject.SetActive(true);
					attackButton9Slice.worldSizeX = 36;
					attackButton9Slice.ChangeToWhite();
					attackButton9Slice.Rescale();
					attackButtonLabel.text = "SHOW ME HOW";
					attackButtonLabel.Commit();
				}
				else if(param.mission.missionId == 73)
				{
					attackButton.gameObject.SetActive(true);
					attackButton9Slice.worldSizeX = 36;
					attackButton9Slice.ChangeToWhite();
					attackButton9Slice.Rescale();
					attackButtonLabel.text = "SHOW ME HOW";
					attackButtonLabel.Commit();
				}
				else if(param.mission.missionId == 44)
				{
					attackButton.gameObject.SetActive(true);
					attackButton9Slice.worldSizeX = 36;
					attackButton9Slice.ChangeToWhite();
					attackButton9Slice.Rescale();
					attackButtonLabel.text = "SHOW ME HOW";
					attackButtonLabel.Commit();
				}
				else if(param.mission.missionId == 39)
				{
					attackButton.gameObject.SetActive(false);

					extraButton1.gameObject.SetActive(true);
					extraButton19Slice.worldSizeX = 36;
					extraButton19Slice.ChangeToWhite();
					extraButton19Slice.Rescale();
					extraButton1Label.text = "HOW TO CRAFT";
					extraButton1Label.Commit();

					extraButton2.gameObject.SetActive(true);
					extraButton29Slice.worldSizeX = 36;
					extraButton29Slice.ChangeToWhite();
					extraButton29Slice.Rescale();
					extraButton2Label.text = "HOW TO EQUIP";
					extraButton2Label.Commit();
				}
				else if(param.mission.GetInfo().IsOpenUrl())
				{
					attackButton.gameObject.SetActive(true);
					attackButton9Slice.worldSizeX = 36;
					attackButton9Slice.ChangeToWhite();
					attackButton9Slice.Rescale();
					attackButtonLabel.text = "GO NOW";
					attackButtonLabel.Commit();
				}
			}
			else
			{
				// A finalised mission shows its complete text, and the button states are left as
				// they already are.
				descriptionLabel.text = missionInfo.completeText;
				descriptionLabel.Commit();
			}
		}
		
		// Rewards are the listed items plus gold, crystal and XP as items 100, 101 and 102, each
		// added only when above zero. For example, 50 gold with no XP adds item 100 with amount 50
		// and nothing for XP.
		List<ItemDef> rewardItemList = new List<ItemDef>();
		rewardItemList.AddRange(missionInfo.rewardItems);
		if(missionInfo.rewardResources.gold.GetAmount() > 0)
		{
			rewardItemList.Add(new ItemDef(){itemId = 100, amount = missionInfo.rewardResources.gold.GetAmount() });
		}
		if(missionInfo.rewardResources.crystal.GetAmount() > 0)
		{
			rewardItemList.Add(new ItemDef(){itemId = 101, amount = missionInfo.rewardResources.crystal.GetAmount() });
		}
		if(missionInfo.rewardXP > 0)
		{
			rewardItemList.Add(new ItemDef(){itemId = 102, amount = missionInfo.rewardXP });
		}

		if(rewardItemList.Count > 0)
		{
			rewardItemSlots.Init(rewardItemList, ItemDefMenu.Mode.INFO);
		}
		else
		{
			rewardItemSlots.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Started by name in ProcessOpen so that the string form of StopCoroutine in CompleteMission
	/// and ProcessClose can stop it; it has no exit of its own.
	/// </summary>
	IEnumerator CheckUpdates()
	{
		while(true)
		{
			Refresh();
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Each Show helper starts a map prompt and then closes every window, including this one.
	/// </summary>
	void ShowMerilas()
	{
		Map.instance.PromptShowMerilas();
		
		WindowManager2.GetInstance().CloseAllWindows();
	}

	void ShowHeadquartersUpgrade()
	{
		Map.instance.PromptUpgradeHeadquarters();
		WindowManager2.GetInstance().CloseAllWindows();
	}

	void ShowMineUpgrade()
	{
		Map.instance.PromptUpgradeMine();
		WindowManager2.GetInstance().CloseAllWindows();
	}
	
	void ShowBuildArchitect()
	{
		Map.instance.PromptBuildArchitect();
		WindowManager2.GetInstance().CloseAllWindows();
	}
	
	void ShowArmouryCraft()
	{
		Map.instance.PromptArmouryCraft();
		WindowManager2.GetInstance().CloseAllWindows();
	}
	
	void ShowArmouryCraftCommonChainmail()
	{
		Map.instance.PromptArmouryCraftCommonChainmail();
		WindowManager2.GetInstance().CloseAllWindows();
	}
	
	void ShowHeroEquip()
	{
		Map.instance.PromptHeroEquip();
		WindowManager2.GetInstance().CloseAllWindows();
	}
	
	void ShowHeroEquipCommonChainmail()
	{
		Map.instance.PromptHeroEquipCommonChainmail();
		WindowManager2.GetInstance().CloseAllWindows();
	}
	
	void ShowRecruitTroop()
	{
		Map.instance.PromptRecruitTroop();
		WindowManager2.GetInstance().CloseAllWindows();
	}
	
	void ShowPurchaseSickle()
	{
		Map.instance.PromptPurchaseSickle();
		WindowManager2.GetInstance().CloseAllWindows();
	}
	
	void ShowPurchaseFireStrike()
	{
		Map.instance.PromptPurchaseFireStrike();
		WindowManager2.GetInstance().CloseAllWindows();
	}

	/// <summary>
	/// Opens the mission's link and then immediately runs CompleteMission, so its cost checks and
	/// alerts still apply.
	/// </summary>
	void OpenURL()
	{
		Application.OpenURL(param.mission.GetInfo().GetOpenUrl());
		CompleteMission();
	}

	/// <summary>
	/// Requests the full data for the mission's location, resets the scene settings to a PvE game
	/// and hands the request to TryPlayGame; the window is redrawn before and after that call.
	/// </summary>
	void AttackLocation()
	{
		List<FreezerRequest> requests = new List<FreezerRequest>();
		requests.Add(new GetLocationFullRequest(param.mission.GetInfo().locationId, false, GameSettings.instance.buildSettings.bundleVersion));
		
		GameSceneSettings.Reset();
		GameSceneSettings.mode = GameMode.GAME;
		GameSceneSettings.gameInfoMode = GameInfoMode.PVE;
		Refresh();
		GameSceneSettings.TryPlayGame(requests);
		Refresh();
	}

	/// <summary>
	/// Parameters must be MissionDefMenuParams, since any other type makes the cast yield null and
	/// the next line throw. Opening marks the mission as seen and draws it. It then starts the
	/// per-second refresh, tracks the view with the mission id, and for missions 0 and 1 points the
	/// hint arrow at the attack button.
	/// </summary>
	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as MissionDefMenuParams;
		param.mission.hasSeen = true;
		
		Refresh();
		StartCoroutine("CheckUpdates");
		
		TrackingManager.Track("QuestWindow", param.mission.missionId);
		TrackingManager.TrackGAEvent("UI", "View Quest", param.mission.missionId.ToString());

		if(param.mission.missionId == 0 || param.mission.missionId == 1)
		{
			GlobalAssetManager.GetInstance().ShowHintArrow(attackButton, attackButton.transform, HintArrow.Rotation.LEFT);
		}
		
		OnOpenComplete();

		yield break;
	}

	/// <summary>
	/// The refresh loop is stopped before the base close so Refresh no longer runs on a closing
	/// window.
	/// </summary>
	protected override IEnumerator ProcessClose ()
	{
		StopCoroutine("CheckUpdates");

		return base.ProcessClose ();
	}
}
