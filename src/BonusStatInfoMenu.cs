/*
 * Shows a bonus's lexicon name and description in a window opened with BonusStatInfoMenuParams,
 * and closes on a press of the close button. Input handlers are attached in Enable and detached in
 * Disable.
 */
using UnityEngine;
using System.Collections;
using Client;
using Client.Data;
using Codex = Client.Data.Codex;

public class BonusStatInfoMenuParams : Window2Params 
{
	public Codex.Bonus bonus;
}

public class BonusStatInfoMenu : Window2 
{
	public GeekSprite iconSprite;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh bodyLabel;
	public InputElement closeButton;

	private BonusStatInfoMenuParams param;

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
		// This runs for every event from the close button or the background, whatever the action,
		// before the close check.
		GlobalCameraInputHandler.CancelAllInputs();

		if (action == InputElement.InputAction.DOWN)
		{
			if (element == closeButton)
			{					
				CloseSelf();
			}
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as BonusStatInfoMenuParams;

		Codex.LexiconBonus lex = Codex.CodexLexicon.instance.GetBonus(param.bonus.type);
		// If the bonus type has no lexicon entry, the labels keep their prior text, but the open
		// still completes.
		if (lex != null)
		{
			titleLabel.text = lex.name.ToUpper();
			titleLabel.Commit();
			bodyLabel.text = lex.description;
			bodyLabel.Commit();	
		}
	
		OnOpenComplete();
		yield break;
	}
}
