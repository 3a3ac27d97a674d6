/*
 * Tells the player how many crystals an action needs and links to the crystal store. ProcessOpen
 * stores the params, fills the title, amount and two description labels, and logs the view. The
 * input handler reads the same params when tracking a store visit. Enable and Disable keep the
 * close, store and background subscriptions paired. A select on the background matches neither
 * button and is ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Client;

public class NotEnoughCrystalMenuParams : Window2Params
{
    public string crystalAction;
    public int crystalNeeded;
    public Action finishFunc;
}

public class NotEnoughCrystalMenu : Window2
{
    public tk2dTextMesh titleLabel;
    public tk2dTextMesh descriptionLabel1;
    public tk2dTextMesh descriptionLabel2;
    public UICurrencyText crystalAmount;
	public InputElement closeButton;
	public InputElement storeButton;


    #region Window2 Methods

    NotEnoughCrystalMenuParams param;

    protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		storeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}

	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		storeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}

	void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.Select) 
		{
			if (element == closeButton) 
			{
				CloseSelf ();
			}
			else if(element == storeButton)
			{
				// Logs the store visit with the same amount and action that were shown when the
				// window opened.
				TrackingManager.Track("NotEnoughCrystalBuy", param.crystalNeeded, param.crystalAction);
				TrackingManager.TrackGAEvent("Crystal", "Go To Store - Not Enough", param.crystalAction, param.crystalNeeded);
                // The window closes itself before the crystal merchant opens as an overlay, so the
                // store replaces this prompt instead of stacking over it.
                CloseSelf();
                WindowManager2.GetInstance().OpenWindowOverlay<MerchantsCrystalMenu>();
			}
		}
	}

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        param = parameters as NotEnoughCrystalMenuParams;
		titleLabel.text = "NOT ENOUGH CRYSTAL!";
		titleLabel.Commit();
        crystalAmount.UpdateValue(param.crystalNeeded);
        descriptionLabel1.text = "You need";
		descriptionLabel1.Commit();
        // An empty action shows "to do that". A null action throws on Length.
        descriptionLabel2.text = "to " + (param.crystalAction.Length > 0 ? param.crystalAction : "do that");
        descriptionLabel2.Commit();

		TrackingManager.Track("NotEnoughCrystalLoad", param.crystalNeeded, param.crystalAction);
		TrackingManager.TrackGAEvent("UI", "View Not Enough Crystal", param.crystalAction, param.crystalNeeded);

		// Shares its flag key with NotEnoughCrystal2Menu, so only the first of the two windows
		// ever opened sends this timing.
		if (PlayerPrefs.GetInt("hasTrackedFirstFinishNow", 0) == 0)
		{
			TrackingManager.TrackTiming("OutOfCrystal2", Client.ClientManager.client.userData.profile.totalPlayTime * 1000, param.crystalAction, param.crystalAction);
			PlayerPrefs.SetInt("hasTrackedFirstFinishNow", 1);
		}
		
		TrackingManager.TrackUnity("NotEnoughCrystalLoad", new Dictionary<string, object>{{"amount", param.crystalNeeded}, {"action", param.crystalAction}});

		OnOpenComplete();
        yield break;
    }

    #endregion
}
