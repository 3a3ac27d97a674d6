/*
 * Shows a running expedition with its troops, sent items, a countdown and the crystal cost to
 * finish it at once. After ProcessOpen stores the params, each Update calls Refresh, which redraws
 * the time and cost and closes the window once no time is left. The start button goes through
 * FinishNow. It first asks for confirmation, and then, on a second call from the alert, it spends
 * crystals, records tracking events and moves the expiry to the current server time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

/// <summary>
/// Carries the running expedition the window describes.
/// </summary>
public class ExpeditionInstanceMenuParams : Window2Params
{
	public ExpeditionDef expeditionDef;
}

public class ExpeditionInstanceMenu : Window2
{
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh bodyLabel;
	
	public tk2dTextMesh timeLabel;
	public InputElement closeButton;
	public InputElement startButton;
	public tk2dTextMesh crystalCostLabel;


    public tk2dTextMesh unitsLabel;
	public UnitIndSlotsHorizontal unitSlots;

	public tk2dTextMesh itemsLabel;
	public ItemSlotsHorizontal itemSlots;

	private ExpeditionInstanceMenuParams param;
	/// <summary>
	/// Set when closing starts, so Refresh does not call CloseSelf again on every Update while the
	/// window is closing.
	/// </summary>
	private bool isClosing;
	private List<int> loadoutTroopIdList = new List<int>();

	public ExpeditionInstanceMenu()
	{

	}
	
	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		startButton.inputAction += HandleinputAction;
		// Background taps reach the handler but match neither button, so they do nothing.
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		startButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.DOWN)
		{
			if (element == startButton)
            {
                FinishNow(true);
            }
			else if (element == closeButton)
			{
				CloseSelf();
			}
		}
	}

	
	/// <summary>
	/// isAsk true opens a YES/NO alert whose YES calls back with false. Time left, cost and crystal
	/// balance are checked again on that second call, so the cost spent is the one at confirm time.
	/// Example: a cost of 30 crystals with 12 held opens the not-enough window asking for 18.
	/// </summary>
	private void FinishNow(bool isAsk)
	{
		ExpeditionDef expeditionInstance = param.expeditionDef;

		// An expedition with no time left has nothing to speed up, so the window just closes.
		if (expeditionInstance.GetTimeLeft() > 0)
		{
			int cost = CodexGeneral.instance.GetCrystalCostByTime(expeditionInstance.GetTimeLeft());

			if (ClientManager.client.userData.resources.crystal.CanSpend(cost))
			{
				if (isAsk)
				{
					WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
					{
						title = "FINISH NOW",
						message = "Are you sure?",
						but1Text = "NO",
						but1Colour = Color.white,
						but2Text = "YES",
						but2Func = () => FinishNow(false)
					});
				}
				else
				{
					TrackingManager.Track("FinishNow", cost, "Expedition[" + expeditionInstance.id + "] sped up");
					TrackingManager.Track("MiniQuestSpeed", cost);

					TrackingManager.TrackCrystalSpend(cost, "Expedition[" + expeditionInstance.id + "] sped up");
					TrackingManager.TrackGAEvent("Crystal", "Spend", "Expedition[" + expeditionInstance.id + "] sped up", cost);

					string eventName = "FinishNow";
					var evtData = new System.Collections.Generic.Dictionary<string, object>();
					evtData.Add("cost", cost);
					evtData.Add("reason", "Expedition["+ expeditionInstance.id + "] sped up");
					TrackingManager.TrackUnity(eventName, evtData);

					string eventTokenAdjust = "MiniQuestSpeedUp";
					Dictionary<string, string> eventParams = new Dictionary<string, string> ();
					eventParams.Add("id", expeditionInstance.id.ToString());
					eventParams.Add("cost",  cost.ToString());
					TrackingManager.TrackAdjust (eventTokenAdjust, eventParams);

					ClientManager.client.userData.SubmitCommand(new SpendCrystalCommand() { amount = cost, log = "Spent " + cost + " Crystal to finish Expedition " + expeditionInstance.id });
					// Moving the expiry to the server-adjusted current time makes the expedition
					// due now instead of waiting out the timer.
					expeditionInstance.expiryTime = ClientManager.client.serverAdjustedUTC;
					this.CloseSelf();
				}
			}
			else
			{
				WindowManager2.GetInstance().OpenWindowOverlay<NotEnoughCrystal2Menu>(new NotEnoughCrystal2MenuParams()
				{
					crystalAction = "to speed up your Mini Quest",
					crystalNeeded = cost - ClientManager.client.userData.resources.crystal.GetAmount()
				});
			}
		}
		else
		{
			CloseSelf();
		}
	}

	private void Refresh()
	{
		// Runs on every Update, so both labels follow the shrinking time left.
		timeLabel.text = param.expeditionDef.GetTimeLeft().FormatTimeLeft();
		timeLabel.Commit();

		crystalCostLabel.text = CodexGeneral.instance.GetCrystalCostByTime(param.expeditionDef.GetTimeLeft()).ToString();
		crystalCostLabel.Commit();

		if(isClosing == false && param.expeditionDef.GetTimeLeft() <= 0 )
		{
			this.CloseSelf();
		}
	}

	void Update()
	{
		// Update can run before ProcessOpen has set param; this guard skips Refresh until then.
		if(param != null)
		{
			Refresh();
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as ExpeditionInstanceMenuParams;
		titleLabel.text = param.expeditionDef.GetInfo().name.ToUpper();
		titleLabel.Commit();

		bodyLabel.text = "Wait for your troops to return or complete the Mini Quest instantly using Skylithium Crystal";
		bodyLabel.Commit();
		
		// Called once here so the time and cost show as soon as the window opens.
		Refresh();

		unitsLabel.text = "TROOP";
		unitsLabel.Commit();
		unitSlots.Init(param.expeditionDef.indTroops, UnitIndIcon.Mode.VIEW);

		itemsLabel.text = "ITEM";
		itemsLabel.Commit();

		itemSlots.Init(param.expeditionDef.sentItems, ItemDefMenu.Mode.INFO);

		OnOpenComplete();
		yield break;
	}

    protected override IEnumerator ProcessClose()
    {
		// isClosing is raised before the base close runs, stopping Refresh's auto-close from
		// firing again.
		isClosing = true;
        return base.ProcessClose();
    }
}
