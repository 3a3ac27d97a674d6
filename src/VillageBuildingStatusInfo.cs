/*
 * Shows the current action of a building, such as building, upgrading or processing. It displays
 * the time left and the crystal cost to finish now, with finish and cancel buttons. Init must set
 * buildingDef before RefreshDisplay or any click. Finishing spends crystals and calls the
 * village's finish action. Cancelling asks for confirmation, refunds gold in proportion to
 * progress, then cancels.
 */
using UnityEngine;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class VillageBuildingStatusInfo : MonoBehaviour
{
	public tk2dTextMesh descriptionLabel;
	public tk2dTextMesh timeLabel;
	public tk2dTextMesh costLabel;
	public InputElement finishButton;
	public InputElement cancelButton;

	protected VillageBuildingDef buildingDef;

	public Transform slotsHolder;

	private bool hasShownDaggerFinish = false;
	
	public void Init(VillageBuildingDef buildingDef)
	{
		this.buildingDef = buildingDef;
	}
	
	private void OnEnable()
	{
		finishButton.inputAction += HandleinputAction;
		cancelButton.inputAction += HandleinputAction;
	}

	private void OnDisable()
	{
		finishButton.inputAction -= HandleinputAction;
		cancelButton.inputAction -= HandleinputAction;
	}

	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// While a hint arrow targets some input, clicks on any other element are ignored, so only
		// the hinted button responds.
		if(GlobalAssetManager.GetInstance().hintArrow.targetInput != null
		   && GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
		{
			return;
		}

		if (action == InputElement.InputAction.CLICK)
		{
			if (element == finishButton)
			{
				FinishActionNow();
			}
			else if (element == cancelButton)
			{
				AskCancelAction();
			}
		}
	}
	
	public virtual void RefreshDisplay()
	{
		descriptionLabel.gameObject.SetActive(true);
		
		// A time left of zero or less means the action is done, so the finished text is shown and
		// the buttons and timer are hidden.
		if (buildingDef.status.timeLeft <= 0)
		{
			descriptionLabel.text = buildingDef.GetFinishedText();
			finishButton.gameObject.SetActive(false);
			cancelButton.gameObject.SetActive(false);
			timeLabel.gameObject.SetActive(false);
		}
		else
		{
			descriptionLabel.text = buildingDef.GetStatusText().ToUpper();
			
			timeLabel.text = buildingDef.status.timeLeft.FormatTimeLeft();
			finishButton.gameObject.SetActive(true);
			cancelButton.gameObject.SetActive(true);
			timeLabel.gameObject.SetActive(true);
		}
		
		// The crystal cost is derived from the remaining time and is computed even when nothing is
		// running.
		int amount = CodexGeneral.instance.GetCrystalCostByTime(buildingDef.status.timeLeft);
		
		costLabel.text = amount.ToString();
		costLabel.Commit();

		// An idle building hides the description, timer and both buttons, whatever was set above.
		if(buildingDef.status.type == VillageBuildingStatusDef.Type.Idle)
		{
			descriptionLabel.gameObject.SetActive(false);
			timeLabel.gameObject.SetActive(false);
			finishButton.gameObject.SetActive(false);
			cancelButton.gameObject.SetActive(false);
		}
		
		descriptionLabel.Commit();

		// The first time the armoury's front queue entry is an item with this craft id while the
		// client is not logged in, a dialogue is shown once per instance. It is skipped while a
		// DialogueMenu is already the current window.
		if(!hasShownDaggerFinish && buildingDef.id == VillageBuildingIDs.ARMOURY && (buildingDef as ArmouryDef).queue.Count > 0)
		{
			ArmouryQueueItemDef queueDef = (buildingDef as ArmouryDef).queue[0];
			if(queueDef.type == ArmouryQueueItemDef.Type.Item)
			{
				if(queueDef.craftItemId == 400 && !ClientManager.client.isLoggedIn)
				{
					if(WindowManager2.GetInstance().currentWindow == null
					   || !(WindowManager2.GetInstance().currentWindow is DialogueMenu))
					{
						GlobalAssetManager.GetInstance().HideHintArrow();
						Map.instance.PromptEquipDagger();
						// Pressing OK on the dialogue calls HintFinishNow, which points the hint
						// arrow at the finish button.
						DialogueManager.ShowDialogue("V_FN", "OK", ScaleAlignment.CENTER, HintFinishNow);
						hasShownDaggerFinish = true;
					}
				}
			}
		}
	}

	void HintFinishNow()
	{
		GlobalAssetManager.GetInstance().ShowHintArrow(finishButton, finishButton.transform, HintArrow.Rotation.LEFT);
	}
	
	protected virtual void FinishActionNow()
	{
		int amount = CodexGeneral.instance.GetCrystalCostByTime(buildingDef.status.timeLeft);
		
		string message;
		
		// The spend is tracked and submitted as a command before ProcessFinishNow finishes the
		// action.
		if (ClientManager.client.userData.resources.crystal.CanSpend(amount))
		{
			TrackingManager.Track("FinishNow", amount, buildingDef.GetFinishNowText());
			TrackingManager.TrackCrystalSpend(amount, buildingDef.GetFinishNowText());
			TrackingManager.TrackGAEvent("Crystal", "Spend", buildingDef.GetFinishNowText(), amount);
			TrackingManager.TrackUnity("FinishNow", new Dictionary<string, object>(){{"cost", amount}, {"reason", buildingDef.GetFinishNowText()}});

			ClientManager.client.userData.SubmitCommand(new SpendCrystalCommand() { amount = amount,
				log = "Spent " + amount + " Crystal to " + buildingDef.GetFinishNowText()});
			
			ProcessFinishNow();
		}
		else
		{
			message = string.Empty;
			// The overlay text depends on the status type; any other type leaves the message
			// empty.
			switch(buildingDef.status.type)
			{
			case VillageBuildingStatusDef.Type.Building:
				message = "finish building your " + buildingDef.GetInfo().name;
				break;
			case VillageBuildingStatusDef.Type.Upgrading:
				message = "finish upgrading your " + buildingDef.GetInfo().name + " to Level " + (buildingDef.displayLevel + 1);
				break;
			case VillageBuildingStatusDef.Type.Processing:
				message = buildingDef.GetFinishNowText();
				break;
			}

			WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughCrystal2Menu>(new NotEnoughCrystal2MenuParams(){crystalAction = message, crystalNeeded = amount - ClientManager.client.userData.resources.crystal.GetAmount()});
		}
	}

	protected virtual void ProcessFinishNow()
	{
		// Building, upgrading and processing all call the same finish action; other status types
		// call nothing. The display is then refreshed.
		switch(buildingDef.status.type)
		{
		case VillageBuildingStatusDef.Type.Building:
			ClientManager.client.userData.village.FinishBuildingAction(buildingDef);
			break;
		case VillageBuildingStatusDef.Type.Upgrading:
			ClientManager.client.userData.village.FinishBuildingAction(buildingDef);
			break;
		case VillageBuildingStatusDef.Type.Processing:
			ClientManager.client.userData.village.FinishBuildingAction(buildingDef);
			break;
		}
		
		RefreshDisplay();
	}
	
	private void AskCancelAction()
	{
		// Only YES is given a callback, so NO just closes the alert.
		WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams(){ 
			title = "CANCEL?",
			message = "Are you sure you want to cancel " + buildingDef.GetVerboseStatusText() + "? Any ingredients used can't be refunded!",
			but1Text = "YES",
			but1Func = DoCancelAction,
			but2Text = "NO",
		});
	}
	
	private void DoCancelAction()
	{
		float progress = buildingDef.status.progress;
		
		Cost cost = buildingDef.status.initCosts.Find(delegate(Cost obj) {
			return obj.type == Cost.Type.Gold;
		});
		
		// With no gold in the initial costs nothing is refunded, but the action is still
		// cancelled.
		if(cost != null)
		{			
			// The refund is the gold cost times progress, truncated, and the full amount once
			// progress is above 0.95. A cost of 1000 at 0.5 gives 500, and at 0.97 gives 1000.
			int amount = (int)(cost.amount * (progress > 0.95f ? 1 : progress));

			ClientManager.client.userData.SubmitCommand(new CollectGoldCommand() { amount = amount,
			log = "Collected " + amount + " Gold from cancelling " + buildingDef.GetFinishNowText()});
		}
		
		ClientManager.client.userData.village.CancelBuildingAction(buildingDef);
	}
	
}
