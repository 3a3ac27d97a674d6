/*
 * Offers to cover a gold shortfall by spending crystals at the codex's gold-to-crystal rate.
 * ProcessOpen trims the message, shows the gold needed and its crystal price, and logs the view.
 * On buy, the handler checks gold storage first, then crystal balance. It opens an alert or the
 * crystal top-up window if either check fails. Otherwise it submits a crystal spend and a gold
 * collect, sets isCallConfirm and closes. FinaliseDestroy then runs confirmFunc only when that
 * exchange happened.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Client;
using Client.Data.Codex;

public class NotEnoughGoldMenuParams : Window2Params
{
    public string goldMessage;
    public int goldNeeded;
    public Action confirmFunc;
}

public class NotEnoughGoldMenu : Window2
{
    public tk2dTextMesh titleLabel;
    public tk2dTextMesh descriptionLabel;
	public InputElement closeButton;
	public InputElement buyButton;
	public tk2dTextMesh buyAmountLabel;
    public UICurrencyText goldAmount;

    NotEnoughGoldMenuParams param;
	/// <summary>
	/// True only after the exchange commands were submitted, gating confirmFunc in FinaliseDestroy.
	/// </summary>
	bool isCallConfirm;

    #region Window2 Methods

	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		buyButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}

	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		buyButton.inputAction -= HandleinputAction;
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
			else if(element == buyButton)
			{
                // The cost is computed again at click time by the same codex call used for the
                // label in ProcessOpen.
                int crystalCost = CodexGeneral.instance.GetCrystalCostByGold(param.goldNeeded);
                // Storage is checked before crystals, so a player short on both sees the storage
                // alert rather than the crystal prompt.
                if (!ClientManager.client.userData.resources.gold.CanAddAmount(param.goldNeeded))
                {
                    WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams() { title = "OOPS", message = "Not enough gold storage available! Upgrade your Gold Vault or Headquarters in your village!", but1Text = "OK" });
                }
                else if (!ClientManager.client.userData.resources.crystal.CanSpend(crystalCost))
				{
					// Passes the shortfall, not the full price. A cost of 30 with 12 crystals held
					// asks for 18 more. No finishFunc is set, so that window does not call back
					// here.
					WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughCrystal2Menu>(new NotEnoughCrystal2MenuParams(){crystalAction = param.goldMessage, crystalNeeded = crystalCost - ClientManager.client.userData.resources.crystal.GetAmount()});
				}
				else
				{
					TrackingManager.Track("NotEnoughGoldBuy", param.goldNeeded, param.goldMessage);
					TrackingManager.TrackGAEvent("Gold", "Buy Gold", param.goldMessage, param.goldNeeded);
                    TrackingManager.TrackGAEvent("Crystal", "Spend", param.goldMessage, crystalCost);
					TrackingManager.TrackCrystalSpend(crystalCost, param.goldMessage);
					TrackingManager.TrackUnity("NotEnoughGoldBuy", new Dictionary<string, object>{{"amount", param.goldNeeded}, {"action", param.goldMessage}});
					// The flag is set before CloseSelf so that it is already true when
					// FinaliseDestroy reads it.
					isCallConfirm = true;
					CloseSelf ();

                    // Crystals are spent before the gold is collected. Both log strings use the
                    // already-trimmed message.
                    ClientManager.client.userData.SubmitCommand(new Client.Data.SpendCrystalCommand() { amount = crystalCost, log = "Spent " + crystalCost + " Crystal to buy " + param.goldNeeded + " Gold to " + param.goldMessage });
                    ClientManager.client.userData.SubmitCommand(new Client.Data.CollectGoldCommand() { amount = param.goldNeeded, log = "Gained " + param.goldNeeded + " from spending " + crystalCost + " Crystals" });
				}
			}
		}
	}

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
		param = parameters as NotEnoughGoldMenuParams;
		titleLabel.text = "YOU NEED";
		titleLabel.Commit();      

		// Removes one trailing "?", so "upgrade this?" becomes "upgrade this". The change is
		// written back into param, so tracking and command logs also see the trimmed text.
		if(param.goldMessage.EndsWith("?"))
			param.goldMessage = param.goldMessage.Remove(param.goldMessage.Length-1);

		descriptionLabel.text = "You can use Skylithium Crystal to " + param.goldMessage;
		descriptionLabel.Commit();  

        goldAmount.UpdateValue(param.goldNeeded);
        buyAmountLabel.text = CodexGeneral.instance.GetCrystalCostByGold(param.goldNeeded).ToString();
		buyAmountLabel.Commit();  

        TrackingManager.Track("NotEnoughGoldLoad", param.goldNeeded, param.goldMessage);
		TrackingManager.TrackGAEvent("UI", "View Not Enough Gold", param.goldMessage, param.goldNeeded);
		TrackingManager.TrackUnity("NotEnoughGoldLoad", new Dictionary<string, object>{{"amount", param.goldNeeded}, {"action", param.goldMessage}});
		OnOpenComplete();
        yield break;
    }

	public override void FinaliseDestroy ()
	{
		if(isCallConfirm && param.confirmFunc != null)
		{
			param.confirmFunc();
		}
		
		base.FinaliseDestroy ();
	}

    #endregion
}
