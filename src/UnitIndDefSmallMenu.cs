/*
 * Shows a small card for one unit with a single action button whose label and effect depend on the
 * mode. Pressing the button records the chosen action and closes the window. The caller's callback
 * runs only in FinaliseDestroy, after the window has been torn down, and only if an action was
 * recorded. In NEW_USE mode the unit is first copied into the training camp under a fresh id.
 */
using System;
using System.Collections;
using UnityEngine;
using Client.Data.Codex;

public class UnitIndDefSmallMenuParams : Window2Params
{
	public UnitIndDef unitIndDef;
	public UnitIndDefSmallMenu.Mode mode;
	/// <summary>
	/// This callback receives the recorded action and the unit. It is not called when the action
	/// stays NONE.
	/// </summary>
	public Action<UnitIndDefSmallMenu.Action, UnitIndDef> doFunc;
}

public class UnitIndDefSmallMenu : Window2
{
	public enum Action
	{
		NONE,
		USE,
		ATTACH,
		DETACH
	}
	
	public enum Mode
	{
		DEFAULT,
		NEW_USE,
		ATTACH,
		DETACH
	}
	
	// Widgets
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh descriptionLabel;
	public InputElement closeButton;
	public tk2dTextMesh doLabel;
	public InputElement doButton;
	public UnitIndIcon unitIndIcon;

	private UnitIndDefSmallMenuParams param;
	private ItemInfo itemInfo;
	private Action doAction;
	private string keepError = string.Empty;
	
	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		doButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		doButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.TOUCHES_BEGAN)
		{
			if (element == closeButton)
			{
				CloseSelf();
			}
			else if (element == doButton)
			{
				DoSomething();
			}
		}
	}
	
	private void DoSomething()
	{
		if (param.mode == Mode.NEW_USE)
		{
			Client.Data.TrainingCampDef camp = Client.ClientManager.client.userData.village.GetTrainingCamp();
			Client.Data.BarracksDef barracks = Client.ClientManager.client.userData.village.GetBarracks();
			
			// If there is no camp or it has no room for one more troop, an alert opens and the
			// action stays NONE. The window still closes, but the callback never fires.
			if (camp != null && camp.CanAddTroops(1))
			{
				UnitIndDef unitIndDef = param.unitIndDef.Clone();
				unitIndDef.id = barracks.GenerateNextUnitId();
				camp.AddTroop(unitIndDef);
				doAction = Action.USE;
			}
			else
			{
				WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(
					new AlertMenuParams()
					{
						title = "NO ROOM",
						message = "You don't have any enough space in your camp!",
						but1Text = "OK",
						but1Colour = Color.white
					}
				);
			}
		}
		else if (param.mode == Mode.ATTACH)
		{
			doAction = Action.ATTACH;
		}
		else if (param.mode == Mode.DETACH)
		{
			doAction = Action.DETACH;
		}
		
		CloseSelf();
	}
	
	private void Refresh()
	{
		titleLabel.text = param.unitIndDef.name;
		titleLabel.Commit();
		descriptionLabel.text = "Level " + param.unitIndDef.displayLevel + " " + Client.Data.Codex.CodexUnits.instance.Get(param.unitIndDef.type).name;
		descriptionLabel.Commit();
		
		unitIndIcon.Init(param.unitIndDef, UnitIndIcon.Mode.ICON);
		
		// A client that is not logged in returns here, before the do button is hidden, so the
		// button is left as it was.
		if (!Client.ClientManager.client.isLoggedIn)
		{
			return;
		}
		
		doButton.gameObject.SetActive(false);

		// DEFAULT sets no label, so the do button stays hidden.
		switch(param.mode)
		{
			case Mode.NEW_USE:
				doLabel.text = "USE";
				doButton.gameObject.SetActive(true);
				break;
			case Mode.ATTACH:
				doLabel.text = "ATTACH";
				doButton.gameObject.SetActive(true);
				break;
			case Mode.DETACH:
				doLabel.text = "REMOVE";
				doButton.gameObject.SetActive(true);
				break;
		}
	}
	
	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as UnitIndDefSmallMenuParams;
		
		Refresh();

		OnOpenComplete();
		yield break;
	}
	
	public override void FinaliseDestroy ()
	{
		if (doAction != Action.NONE && param.doFunc != null)
		{
			param.doFunc(doAction, param.unitIndDef);
		}
		
		base.FinaliseDestroy();
	}
}
