/*
 * Announces a mine level-up for the defence in the params. ProcessOpen shows the new level id and
 * the region name. It then shows how much mine health, gold capacity and max credits rose from the
 * previous level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Client.Data;
using Client.Data.Codex;

public class MineLevelUpMenuParams : Window2Params {
	public UserDefenceDef defence;
}

public class MineLevelUpMenu : Window2 {
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh subLabel;
	public InputElement closeButton;
	public tk2dTextMesh hitPointUpdateLabel;
	public tk2dTextMesh goldUpdateLabel;
	public tk2dTextMesh creditsUpdateLabel;
	public ItemSlotsHorizontal itemSlots;

	private MineLevelUpMenuParams param;
	
	#region Unity lifecycle
	
	protected override void Enable () {
		closeButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		background.inputAction += new InputElement.OnInputAction(HandleinputAction);
	}
	
	protected override void Disable () {
		closeButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		background.inputAction -= new InputElement.OnInputAction(HandleinputAction);
	}
	
	#endregion
	
	#region Event Handlers

	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input) {
		if (action == InputElement.InputAction.DOWN) {
			if (element == closeButton) {
				CloseSelf();
			}
		}
	}
	
	#endregion
	
	#region Opening and Closing
	
	override protected IEnumerator ProcessOpen (Window2Params parameters) {
		param = parameters as MineLevelUpMenuParams;
		
		// previousLevel is used below without a null check, so the defence must have a level
		// before its current one.
		RegionDefenceLevel currentLevel = param.defence.GetLevelInfo();
		RegionDefenceLevel previousLevel = param.defence.GetPreviousLevelInfo();
		
		levelLabel.text = currentLevel.id.ToString();
		levelLabel.Commit();
		
		// The region lookup is not null-checked here, so the region id must be known to the codex.
		subLabel.text = "Your " + CodexWorld.instance.GetRegion(param.defence.regionId).name + " Gold mine is now Level " + currentLevel.id + "!";
		subLabel.Commit();

		// Each gain is the current value minus the previous one, shown after a plus sign; for
		// example, mineHealth 1200 now and 1000 before shows +200.
		hitPointUpdateLabel.text = "+" + (currentLevel.mineHealth - previousLevel.mineHealth);
		hitPointUpdateLabel.Commit();
		
		goldUpdateLabel.text = "+" + (currentLevel.goldCapacity - previousLevel.goldCapacity);
		goldUpdateLabel.Commit();
		
		creditsUpdateLabel.text = "+" + (currentLevel.maxCredits - previousLevel.maxCredits);
		creditsUpdateLabel.Commit();
		
		OnOpenComplete();
		
		yield break;
	}
	
	#endregion
}
