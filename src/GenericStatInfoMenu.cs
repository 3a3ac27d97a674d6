/*
 * Info popup for one generic stat. ProcessOpen looks up the stat's type in the CodexLexicon and
 * shows its name in upper case with its description. The close button dismisses it on press.
 */
using UnityEngine;
using System.Collections;
using Client.Data.Codex;

public class GenericStatInfoMenuParams : Window2Params
{
    public Client.Data.Codex.GenericStat stat;
}

public class GenericStatInfoMenu : Window2 
{	
	public GeekSprite iconSprite;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh bodyLabel;
    public InputElement closeButton;
	
	private GenericStatInfoMenuParams param;

	protected override void Enable ()
	{
		closeButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		
        background.inputAction += new InputElement.OnInputAction(HandleinputAction);
	}
	
	protected override void Disable ()
	{
		closeButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		
        background.inputAction -= new InputElement.OnInputAction(HandleinputAction);
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
        // Any input on the close button or the background first cancels all camera inputs.
        GlobalCameraInputHandler.CancelAllInputs();	

        // Closes on press rather than on release, and a press on the background does nothing
        // beyond cancelling inputs.
        if (action == InputElement.InputAction.DOWN)
        {
            if (element == closeButton)
            {
                CloseSelf();
            }
        }
    }
	
	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		param = parameters as GenericStatInfoMenuParams;

        LexiconGenericStat lex = CodexLexicon.instance.GetGenericStat(param.stat.type);
		// With no lexicon entry, the labels keep whatever text they already had.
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
