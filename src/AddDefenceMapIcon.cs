/*
 * Turns a click on this map icon into a switch to the game scene in edit mode. It listens only
 * while enabled, ignores input whenever a window is open, and clears the selected defence before
 * loading.
 */
using UnityEngine;
using Client.Data.Codex;
using Client;

public class AddDefenceMapIcon : MonoBehaviour
{
	public InputElement inputElement;

	void OnEnable()
	{
		inputElement.inputAction += HandleinputAction;
	}
	
	void OnDisable()
	{
		inputElement.inputAction -= HandleinputAction;
	}

	void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if(WindowManager2.GetInstance().currentWindow != null)
			return;

		if(action == InputElement.InputAction.UP && input.IsConsideredClick() && element == inputElement )
		{
			GoToDefence();
		}
	}

	private void GoToDefence()
	{
		GameSceneSettings.defence = null;
		GameSceneSettings.mode = GameMode.EDIT;
		SceneLoader.GetInstance().LoadScene("Game");
	}
}
