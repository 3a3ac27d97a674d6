/*
 * Asks the player to confirm paying crystals to finish something right away. The caller supplies
 * the title, message, cost and a finish callback. The finish button records tracking events, sets
 * a flag and closes the window. The callback runs later in FinaliseDestroy, so it runs after the
 * window's teardown begins and does not run when the window is closed without confirming.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data.Codex;

/// <summary>
/// Parameters for FinishNowMenu. message is shown as the description and is also used as the
/// tracking reason.
/// </summary>
public class FinishNowMenuParams : Window2Params {
	public string title;
	public string message;
	public int crystalCost;
	/// <summary>
	/// Invoked only after the player confirms. It may be null.
	/// </summary>
	public System.Action finishFunc;
}

public class FinishNowMenu : Window2 {
	public GeekSprite iconSprite;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh descriptionLabel;
	public tk2dTextMesh crystalLabel;
	public tk2dTextMesh buttonCrystalLabel;
	public InputElement closeButton;
	public InputElement finishButton;

	private FinishNowMenuParams param;
	/// <summary>
	/// Set only by the finish button and read in FinaliseDestroy.
	/// </summary>
	private bool isCallFinish;

	protected override void Enable () {
		closeButton.inputAction += HandleinputAction;
		finishButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}

	protected override void Disable () {
		closeButton.inputAction -= HandleinputAction;
		finishButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if (action == InputElement.InputAction.CLICK) {
			if (element == closeButton) {
				CloseSelf();
			} else if (element == finishButton) {
				TrackingManager.Track("FinishNow", param.crystalCost, param.message);
				TrackingManager.TrackCrystalSpend(param.crystalCost, param.message);
				TrackingManager.TrackGAEvent("Crystal", "Spend", param.message, param.crystalCost);
	            TrackingManager.TrackUnity("FinishNow", new Dictionary<string, object>(){
	                {"cost", param.crystalCost},
	                {"reason", param.message}
	            });
				
				// The flag is set before CloseSelf so that FinaliseDestroy knows the player
				// confirmed.
				isCallFinish = true;
				CloseSelf();
			}
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters) {
		param = parameters as FinishNowMenuParams;

		titleLabel.text = param.title.ToUpper();
		titleLabel.Commit();

		descriptionLabel.text = param.message;
		descriptionLabel.Commit();
		
		// The cost is shown on the button as a plain number.
		buttonCrystalLabel.text = param.crystalCost.ToString();
		buttonCrystalLabel.Commit();
		
		TrackingManager.Track("FinishNowLoad", param.crystalCost, param.message);
		
		OnOpenComplete();
		yield break;
	}

	public override void FinaliseDestroy() {
		// The caller's callback runs before the base teardown.
		if (isCallFinish && param.finishFunc != null) {
			param.finishFunc();
		}

		base.FinaliseDestroy();
	}
}
