/*
 * Hub window that opens the gold, crystal and market windows from its buttons, and closes on the
 * close button. Each time it opens, it records a view with two tracking calls.
 */
using UnityEngine;
using System.Collections;

public class MerchantsMenu : Window2 {
	public InputElement closeButton;
	public InputElement goldButton;
	public InputElement crystalButton;
	public InputElement marketButton;
	public InputElement redeemButton;
	
	#region Unity lifecycle
	
	protected override void Enable () {
		closeButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		goldButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		crystalButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		marketButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		redeemButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		background.inputAction += new InputElement.OnInputAction(HandleinputAction);
	}
	
	protected override void Disable () {
		closeButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		goldButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		crystalButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		marketButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		redeemButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		background.inputAction -= new InputElement.OnInputAction(HandleinputAction);
	}
	
	#endregion
	
	#region Event Handlers

	/// <summary>
	/// Only DOWN actions count; each button opens its window with no params and does not call
	/// CloseSelf on this one.
	/// </summary>
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input) {
		if (action == InputElement.InputAction.DOWN) {
			if (element == closeButton) {
				CloseSelf();
			} else if (element == goldButton) {
				WindowManager2.GetInstance().OpenWindow<MerchantsGoldMenu>();
			} else if (element == crystalButton) {
				WindowManager2.GetInstance().OpenWindow<MerchantsCrystalMenu>();
			} else if (element == marketButton) {
				WindowManager2.GetInstance().OpenWindow<MarketMenu>();
			}
		}
	}
	
	#endregion
	
	#region Opening and Closing
	
	override protected IEnumerator ProcessOpen (Window2Params parameters) {
		OnOpenComplete();
		
		// Two tracking calls on each opening: a named event, and a GA event in the UI category.
		TrackingManager.Track("MerchantWindow");
		TrackingManager.TrackGAEvent ("UI", "View Merchants");
		
		yield break;
	}
	
	#endregion
}
