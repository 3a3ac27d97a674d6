/*
 * Shows how many more crystals an action needs and offers three crystal packs, each bought through
 * a purchase request queued for the current user. ProcessOpen stores the params, fills the labels
 * and buttons, and logs analytics. Enable and Disable add and remove the same handlers on the
 * close button, each pack button, the background and the store's purchase-success event. A
 * successful purchase sets isCallConfirm and closes the window, and FinaliseDestroy then runs the
 * caller's finishFunc. A plain close skips that callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class NotEnoughCrystal2MenuParams : Window2Params
{
    public string crystalAction;
    public int crystalNeeded;
    public Action finishFunc;
}

public class NotEnoughCrystal2Menu : Window2
{
    public tk2dTextMesh titleLabel;
    public tk2dTextMesh descriptionLabel2;
    public UICurrencyText crystalAmount;
	public InputElement closeButton;
	public List<CrystalPurchaseButton> buttons;
	/// <summary>
	/// Set only in HandleOnPurchaseSuccess, so finishFunc fires after a completed purchase and not
	/// after a close.
	/// </summary>
	bool isCallConfirm;

	#region Window2 Methods

	NotEnoughCrystal2MenuParams param;

	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		
		foreach (var button in buttons) 
		{
			button.inputElement.inputAction += HandleinputAction;
		}
		
		background.inputAction += HandleinputAction;

		// The store event is reached through its type, so the matching removal in Disable is what
		// stops a closed window from still reacting to purchases.
		StoreManager.OnPurchaseSuccess += HandleOnPurchaseSuccess;
	}

	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		
		foreach (var button in buttons) 
		{
			button.inputElement.inputAction -= HandleinputAction;
		}
		
		background.inputAction -= HandleinputAction;

		StoreManager.OnPurchaseSuccess -= HandleOnPurchaseSuccess;
	}

	/// <summary>
	/// A select on the background matches neither the close button nor any pack button, so it does
	/// nothing.
	/// </summary>
	void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.Select) 
		{
			if (element == closeButton) 
			{
				CloseSelf ();
			}
			else
			{
				// Stops at the first button whose input element matches, so at most one purchase
				// request is queued per select.
				foreach (var button in buttons) 
				{
					if(element == button.inputElement)
					{
						TrackingManager.TrackGAEvent("Player","Start Crystal Purchase",button.crystalPurchaseInfo.purchaseId,button.crystalPurchaseInfo.amount);
						TrackingManager.TrackUnity("StartCrystalPurchase",new Dictionary<string, object>{{"id",button.crystalPurchaseInfo.purchaseId}});
						// The action text from the params is passed as the purchase reason, tying
						// the purchase to what the player was trying to do.
						FreezerStoreManager.Add(new Client.PurchaseRequest.PurchaseInfo(Client.ClientManager.client.User._id,button.crystalPurchaseInfo.purchaseId)
						                        {
							price = button.crystalPurchaseInfo.price,
							currencyCode = button.crystalPurchaseInfo.currencyCode,
							reason = param.crystalAction
						});
						break;
					}
				}
			
			}
		}
	}

	void HandleOnPurchaseSuccess(StorePurchase purchase)
	{
		isCallConfirm = true;
		CloseSelf ();
	}

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
		// A params object of another type leaves param null, and the first field access below then
		// throws.
		param = parameters as NotEnoughCrystal2MenuParams;
		Debug.Log("---crystalAction:"+param.crystalAction);
        crystalAmount.UpdateValue(param.crystalNeeded);
        // With crystalNeeded 1 and an empty action this reads "You need 1 more Crystal to do
        // that". With 5 and "upgrade" it reads "You need 5 more Crystals to upgrade". A null
        // action throws on Length.
        descriptionLabel2.text = "You need "+param.crystalNeeded+" more Crystal" + (param.crystalNeeded != 1 ? "s" : string.Empty) + " to " + (param.crystalAction.Length > 0 ? param.crystalAction : "do that");
        descriptionLabel2.Commit();

		TrackingManager.Track("NotEnoughCrystalLoad", param.crystalNeeded, param.crystalAction);
		TrackingManager.TrackGAEvent("UI", "View Not Enough Crystal", param.crystalAction, param.crystalNeeded);


		// The key is a device-wide PlayerPrefs flag shared with NotEnoughCrystalMenu, so the
		// play-time timing is sent once, by whichever window opens first.
		if (PlayerPrefs.GetInt("hasTrackedFirstFinishNow", 0) == 0)
		{
			TrackingManager.TrackTiming("OutOfCrystal2", Client.ClientManager.client.userData.profile.totalPlayTime * 1000, param.crystalAction, param.crystalAction);
			PlayerPrefs.SetInt("hasTrackedFirstFinishNow", 1);
		}
		
		TrackingManager.TrackUnity("NotEnoughCrystalLoad", new Dictionary<string, object>{{"amount", param.crystalNeeded}, {"action", param.crystalAction}});

		// Fills the first three buttons from the first three codex crystal purchases. Both lists
		// need at least three entries, and any further buttons are left uninitialised.
		buttons[0].Init(Client.Data.Codex.CodexGeneral.instance.GetCrystalPurchases()[0]);
		buttons[1].Init(Client.Data.Codex.CodexGeneral.instance.GetCrystalPurchases()[1]);
		buttons[2].Init(Client.Data.Codex.CodexGeneral.instance.GetCrystalPurchases()[2]);

		OnOpenComplete();
        yield break;
    }

	/// <summary>
	/// Runs the callback before the base teardown, while param is still held.
	/// </summary>
	public override void FinaliseDestroy ()
	{
		if(isCallConfirm && param.finishFunc != null)
		{
			param.finishFunc();
		}

		base.FinaliseDestroy ();
	}

	#endregion
}
