/*
 * Window for one game event with an info tab and a leaderboard tab. ProcessOpen starts a coroutine
 * that refreshes whichever panel is open once a second. It initialises both panels on the info tab
 * and records the event id as the last opened one if it is newer. ProcessClose stops that
 * coroutine and hides the hint arrow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class EventMenuParams : Window2Params
{
	public EventInfo eventInfo;
}

public class EventMenu : Window2 
{
	public EventTabManager tabManager;
	public EventInfoPanel infoPanel;
	public EventLeaderboardPanel leaderboardPanel;
	public InputElement closeButton;
	
	private EventMenuParams param;
	
    protected override void Enable()
    {
		base.Enable();
		tabManager.onSelectTab += OnSelectTab;
		background.inputAction += HandleinputAction;
		closeButton.inputAction += HandleinputAction;
    }
     
    protected override void Disable()
    {
		base.Disable();
		tabManager.onSelectTab -= OnSelectTab;
		background.inputAction -= HandleinputAction;
		closeButton.inputAction -= HandleinputAction;
    }
    
    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
		// make sure arrow is not visible, or this is the element its targeting
		if(GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element){
			return;
		}
		
		if (action == InputElement.InputAction.DOWN)
		{	
			if (element == closeButton)
			{
				CloseSelf();
			}
		}
    }
		
	private void OnSelectTab(EventTabItem.Type type)
	{
		infoPanel.Close();
		leaderboardPanel.Close();	
		
		switch(type)
		{
			case EventTabItem.Type.INFO:
				infoPanel.Open();
				break;
			case EventTabItem.Type.LEADERBOARD:
				leaderboardPanel.Open();
				break;
		}
	}

	protected override IEnumerator ProcessClose()
	{
		// kill our update loop
		StopCoroutine("CheckUpdates");
		GlobalAssetManager.GetInstance().HideHintArrow();
		return base.ProcessClose();
	}	

	/// <summary>
	/// This override has no yield, so its body runs at once when called, and the base enumerator is
	/// returned for the caller to run.
	/// </summary>
	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as EventMenuParams;

		// start our loop
		StartCoroutine("CheckUpdates");
		
		// init
		InitPanels();		

		if(param.eventInfo.id > ClientManager.client.userData.profile.lastOpenedEvent) {
			ClientManager.client.userData.profile.lastOpenedEvent = param.eventInfo.id;
			ClientManager.client.userData.profile.OnChanged();
		}
		
		return base.ProcessOpen(parameters);
	}
	
	protected void InitPanels()
	{
		infoPanel.Init(this);
		infoPanel.CustomInit(param.eventInfo);
		
		leaderboardPanel.Init(this);
		
		tabManager.SelectTabByType(EventTabItem.Type.INFO);
		OnSelectTab(EventTabItem.Type.INFO);
	}

	private IEnumerator CheckUpdates()
	{
		while(true)
		{
			// Only one panel is refreshed per tick, and info takes precedence if both report open.
			if(infoPanel.isOpen) {
				Debug.Log("---yep update");
				infoPanel.RefreshDisplay();
			} else if(leaderboardPanel.isOpen) {
				leaderboardPanel.RefreshDisplay();
			}
			yield return new WaitForSeconds(1.0f);
		}
	}
}
