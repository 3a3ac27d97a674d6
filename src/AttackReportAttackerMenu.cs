/*
 * Displays an attack report's destroyed percentage and the attacker's XP gain in a window opened
 * with AttackReportAttackerMenuParams. Enable and Disable pair the input subscriptions, so the
 * handler runs only while the window is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;
using Callback = System.Action<Client.FreezerRequest>;

public class AttackReportAttackerMenuParams : Window2Params 
{
	public AttackReport attackLog;
}

public class AttackReportAttackerMenu : Window2 
{
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh percentLabel;
	public tk2dTextMesh goldLabel;
	public tk2dTextMesh xpLabel;
	public InputElement closeButton;

	private AttackReportAttackerMenuParams param;


	protected override void Enable() 
	{
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}

	protected override void Disable() 
	{
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{	
		// Background presses also reach this handler but fall through; only a DOWN on the close
		// button closes the window.
		if (action == InputElement.InputAction.DOWN)
		{
			if (element == closeButton)
			{					
				CloseSelf();
			}
		}
	}

	private void ReturnToMainMenu()
	{
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as AttackReportAttackerMenuParams;

		// For example, 75 destroyed shows "75%" and 120 XP shows "+120 XP"; each Commit applies
		// the new text to its mesh.
		percentLabel.text = param.attackLog.percentageDestroyed + "%";
		percentLabel.Commit();
		xpLabel.text = "+" + param.attackLog.attackerResult.xp + " XP";
		xpLabel.Commit();
		
		OnOpenComplete();
		yield break;
	}
}
