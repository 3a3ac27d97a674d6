/*
 * Opens a dialogue overlay by id. Each shorter overload fills in one default (button "OK", centred
 * alignment, no callback, no background) and passes down to the five-argument version, which looks
 * up the dialogue, sets its button label and opens a DialogueMenu.
 */
using UnityEngine;

public class DialogueManager
{
	public static void ShowDialogue(string id)
	{
		ShowDialogue(id, "OK");
	}
	
	public static void ShowDialogue(string id, string buttonLabel)
	{
		ShowDialogue(id, buttonLabel, ScaleAlignment.CENTER);
	}
	
	public static void ShowDialogue(string id, string buttonLabel, ScaleAlignment alignment)
	{
		ShowDialogue(id, buttonLabel, alignment, null);
	}
	
    public static void ShowDialogue(string id, string buttonLabel, ScaleAlignment alignment, System.Action returnFunc)
    {
        ShowDialogue(id, buttonLabel, alignment, returnFunc, false);
    }

    public static void ShowDialogue(string id, string buttonLabel, ScaleAlignment alignment, System.Action returnFunc, bool isShowBackground)
	{
Debug.Log("ShowDialogue() - id:" + id);
		var item = Client.Data.Codex.CodexLexicon.instance.GetDialogue(id);
		// An unknown id only logs and shows nothing.
		if(item == null)
		{
			return;
		}
		
		// The label is written onto the looked-up dialogue object before it is shown.
		item.button = buttonLabel;
		
		// The close callback wraps returnFunc, so a null one is simply skipped.
		var p = new DialogueMenuParams() {
			dialogue = item,
			alignment = alignment,
			closeFunc = () => {
				if(returnFunc != null) returnFunc();
			}
		};
        p.showBackground = isShowBackground;

        WindowManager2.GetInstance().OpenWindowOverlay<DialogueMenu>(p);
    }
}
