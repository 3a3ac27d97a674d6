/*
 * Draws one village building as a list row showing its name, level, status, remaining time and
 * crystal cost, and acts on taps on the row or its finish button. Init stores the building
 * definition, caches its info, and calls Refresh, which rebuilds every label from the definition's
 * current status. A click on the row logs tracking events and opens a menu chosen by the building
 * id. A click on the finish button runs FinishActionNow. It spends crystals and finishes the
 * current action through ProcessFinishNow, or opens a not-enough-crystal overlay showing the
 * shortfall. Input handlers are attached only while the row is enabled, and SetEnabled can also
 * mute input.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Client;
using Client.Data.Codex;

public class VillageBuildingListDetailedItem : MonoBehaviour
{
	/// <summary>
	/// Tap target for the whole row. A click on it opens the building's own menu.
	/// </summary>
	public InputElement inputElement;

	public GeekSprite icon;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh descriptionLabel;
	public tk2dTextMesh timeLabel;
	public tk2dTextMesh costLabel;
	/// <summary>
	/// Hidden by default in Refresh. It is shown only while building, upgrading, or processing with
	/// time left.
	/// </summary>
	public InputElement finishButton;
	public tk2dTextMesh upgradeLabel;
	
	/// <summary>
	/// Set by Init. A null definition hides the row, and Refresh then returns at once.
	/// </summary>
	Client.Data.VillageBuildingDef buildingDef;
	/// <summary>
	/// Cached from buildingDef.GetInfo() in Init. Refresh uses it for the title and the icon.
	/// </summary>
	Client.Data.Codex.VillageBuildingInfo buildingInfo;
	/// <summary>
	/// Forwarded only to the menus whose params accept it: headquarters, storehouse, armoury, mage
	/// tower, architect and training camp.
	/// </summary>
	public HintArrow.Type hintType;
	
	/// <summary>
	/// When false, HandleinputAction ignores every input from both elements.
	/// </summary>
	bool isEnabled = true;

	#region Core

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps the pair balanced. An inactive row
	/// gets no input, and re-enabling does not add the handler twice.
	/// </summary>
	void OnEnable()
	{
		inputElement.inputAction += HandleinputAction;
		finishButton.inputAction += HandleinputAction;
	}

	void OnDisable()
	{
		inputElement.inputAction -= HandleinputAction;
		finishButton.inputAction -= HandleinputAction;
	}
	
	/// <summary>
	/// Both elements share this handler, and the element argument tells them apart.
	/// </summary>
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (!isEnabled) return;

		// While a hint setup is active and the hint arrow points at a specific input, input from
		// any other element is dropped. Only the highlighted control responds then.
		if (GlobalAssetManager.GetInstance().currentHintSetup != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element) return;

		// Only a release counted as a click acts. Presses and drags fall through.
		if (action == InputElement.InputAction.RELEASE && input.IsConsideredClick())
		{
			if (element == finishButton)
			{
				FinishActionNow();
			}
			else if (element == this.inputElement)
			{
				TrackingManager.Track("VillageOpenBuilding", buildingDef.id);
				TrackingManager.TrackGAEvent("Village", "Open Building", buildingDef.id.ToString());

				// The id picks the menu. Ids outside 0–9 open nothing, but the tracking calls
				// above have already run by then.
				switch(buildingDef.id)
				{
				case 0:
					Debug.Log("come on");
					WindowManager2.GetInstance().OpenWindow<VillageHeadquartersMenu>(new VillageHeadquartersMenuParams()
					                                                                 {
						hintType = hintType
					});
					break;
				case 1:
					WindowManager2.GetInstance().OpenWindow<VillageGoldVaultMenu>(new VillageBuildingMenuParams());
					break;
				case 5:
					WindowManager2.GetInstance().OpenWindow<VillageStorehouseMenu>(new VillageStorehouseMenuParams(){hintType = hintType});
					break;
				case 6:
					WindowManager2.GetInstance().OpenWindow<VillageArmouryMenu>(new VillageArmouryMenuParams(){hintType = hintType});
					break;
				case 7:
					WindowManager2.GetInstance().OpenWindow<VillageMageTowerMenu>(new VillageMageTowerMenuParams(){hintType = hintType});
					break;
				case 4:
					WindowManager2.GetInstance().OpenWindow<VillageArchitectMenu>(new VillageArchitectMenuParams(){hintType = hintType});
					break;
				case 3:
					WindowManager2.GetInstance().OpenWindow<VillageTrainingCampMenu>(new VillageTrainingCampMenuParams(){hintType = hintType});
					break;
				case 2:
					WindowManager2.GetInstance().OpenWindow<VillageBarracksMenu>(new VillageBarracksMenuParams());
					break;
				case 9:
					WindowManager2.GetInstance().OpenWindow<VillageApothecaryMenu>(new VillageApothecaryMenuParams());
					break;
				case 8:
					WindowManager2.GetInstance().OpenWindow<MenagerieMenu>();
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Derives the crystal price from the time left. If it can be paid, the spend is tracked and
	/// submitted before ProcessFinishNow changes the building. Otherwise nothing is spent and an
	/// overlay reports the gap.
	/// </summary>
	protected virtual void FinishActionNow()
	{
		int crystalNeeded = CodexGeneral.instance.GetCrystalCostByTime(buildingDef.status.timeLeft);

		if (ClientManager.client.userData.resources.crystal.CanSpend(crystalNeeded))
		{
			TrackingManager.Track("FinishNow", crystalNeeded, buildingDef.GetFinishNowText());
			TrackingManager.TrackCrystalSpend(crystalNeeded, buildingDef.GetFinishNowText());
			TrackingManager.TrackGAEvent("Crystal", "Spend", buildingDef.GetFinishNowText(), crystalNeeded);
			TrackingManager.TrackUnity("FinishNow", new Dictionary<string, object>(){{"cost", crystalNeeded},{"reason", buildingDef.GetFinishNowText()}});
			ClientManager.client.userData.SubmitCommand(new Client.Data.SpendCrystalCommand(){amount = crystalNeeded, log = "Spent " + crystalNeeded + " Crystal to " + buildingDef.GetFinishNowText()});

			ProcessFinishNow();
			return;
		}

		// The text is set only for Building and Upgrading. For Processing the overlay receives an
		// empty action string.
		string action = string.Empty;

		switch (buildingDef.status.type)
		{
		case Client.Data.VillageBuildingStatusDef.Type.Building:
			action = "finish building your " + buildingDef.GetInfo().name;
			break;
		case Client.Data.VillageBuildingStatusDef.Type.Upgrading:
			action = "finish upgrading your " + buildingDef.GetInfo().name;
			break;
		}

		WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughCrystal2Menu>(new NotEnoughCrystal2MenuParams()
		{
			crystalAction = action,
			crystalNeeded = crystalNeeded - ClientManager.client.userData.resources.crystal.GetAmount()
		});
	}
	
	/// <summary>
	/// Each of the three in-progress states calls FinishBuildingAction. Any other status skips it,
	/// but the row is still redrawn from the updated definition.
	/// </summary>
	protected virtual void ProcessFinishNow()
	{
		
		switch (buildingDef.status.type)
		{
		case Client.Data.VillageBuildingStatusDef.Type.Building:
			ClientManager.client.userData.village.FinishBuildingAction(buildingDef);
			break;
		case Client.Data.VillageBuildingStatusDef.Type.Upgrading:
			ClientManager.client.userData.village.FinishBuildingAction(buildingDef);
			break;
		case Client.Data.VillageBuildingStatusDef.Type.Processing:
			ClientManager.client.userData.village.FinishBuildingAction(buildingDef);
			break;
		}

		Refresh();
	}


	public void SetEnabled(bool isEnabled)
	{
		this.isEnabled = isEnabled;
	}

	#endregion

	#region Public Interface

	/// <summary>
	/// Call this before Refresh or any input, since both read buildingDef and buildingInfo.
	/// </summary>
	public void Init(Client.Data.VillageBuildingDef buildingDef)
	{
		this.buildingDef = buildingDef;
		
		if (buildingDef != null)
		{
			buildingInfo = buildingDef.GetInfo();
		}
		else
		{
			gameObject.SetActive(false);
		}

		Refresh();
	}

	/// <summary>
	/// Resets the time label, the finish button and the upgrade label first, so each status case
	/// below sets only what it shows. The cost label is filled even when the finish button stays
	/// hidden.
	/// </summary>
	public void Refresh()
	{
		if (buildingDef == null) return;

		titleLabel.text = buildingInfo.name.ToUpper();
		titleLabel.Commit();

		timeLabel.text = string.Empty;
		finishButton.gameObject.SetActive(false);

		int crystalNeeded = CodexGeneral.instance.GetCrystalCostByTime(buildingDef.status.timeLeft);

		costLabel.text = crystalNeeded.ToString();
		costLabel.Commit();
		
		// A negative level leaves the description empty. Building checks the length to avoid a
		// leading separator, but Unbuilt always adds " - ", so a level of -1 gives " - Unbuilt".
		descriptionLabel.text = buildingDef.level >= 0 ? "Level " + buildingDef.displayLevel : string.Empty;
		upgradeLabel.gameObject.SetActive(false);

		switch (buildingDef.status.type)
		{
		case Client.Data.VillageBuildingStatusDef.Type.Idle:
			descriptionLabel.text += string.Empty;

			// The upgrade label appears only if a next level exists and the user meets all its
			// requirements.
			if (buildingDef.GetNextLevelInfo() != null && 
			    Client.Data.Codex.Requirement.HasRequirements(ClientManager.client.userData, buildingDef.GetNextLevelInfo().requirements))
			{
				upgradeLabel.gameObject.SetActive(true);
			}
			break;

		case Client.Data.VillageBuildingStatusDef.Type.Building:
			descriptionLabel.text += (descriptionLabel.text.Length > 0 ? " - " : string.Empty) + "Building";
			timeLabel.text = buildingDef.status.timeLeft.FormatTimeLeft() + " remaining";
			finishButton.gameObject.SetActive(true);
			break;
			
		case Client.Data.VillageBuildingStatusDef.Type.Unbuilt:
			descriptionLabel.text += " - Unbuilt";
			break;
			
		case Client.Data.VillageBuildingStatusDef.Type.Upgrading:
			descriptionLabel.text += " - Upgrading";
			timeLabel.text = buildingDef.status.timeLeft.FormatTimeLeft() + " remaining";
			finishButton.gameObject.SetActive(true);
			break;

		case Client.Data.VillageBuildingStatusDef.Type.Processing:
			// Zero or negative time left shows the finished text with no finish button. Otherwise
			// the status text and a countdown are shown.
			if (buildingDef.status.timeLeft <= 0)
			{
				timeLabel.text = buildingDef.GetFinishedText();
				finishButton.gameObject.SetActive(false);
			}
			else
			{
				descriptionLabel.text += " - " + buildingDef.GetStatusText();
				timeLabel.text = buildingDef.status.timeLeft.FormatTimeLeft() + " remaining";
				finishButton.gameObject.SetActive(true);
			}
			break;
		}

		// The description and time labels are committed once, after every case has edited them.
		// The title and cost labels were committed earlier.
		descriptionLabel.Commit();
		timeLabel.Commit();
		

		// The sprite name is the fixed prefix plus the info's icon key.
		icon.SwapSprite(new GeekSpriteReference("_UISpritesManager", "icon_village_" + buildingInfo.GetIcon()));
	}

	#endregion
}
