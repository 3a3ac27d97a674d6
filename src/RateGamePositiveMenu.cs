/*
 * Asks the player to rate the game after a positive answer. Any release closes it, whether from
 * yes, no or the background. Yes first stores "hasRated2" as 1 in PlayerPrefs and opens the store
 * page.
 */
using UnityEngine;
using System.Collections;

public class RateGamePositiveMenu : Window2{

	public GameObject mainPanel;
	
	public tk2dTextMesh bodyLabel;
	
	public InputElement yesButton;
	public InputElement noButton;
	
	protected override void Enable (){
		yesButton.inputAction += HandleinputAction;
		noButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable (){
		yesButton.inputAction -= HandleinputAction;
		noButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.RELEASE){
			
			if(element == yesButton){

				// RateGamePre2Menu writes this same "hasRated2" key when its yes button is
				// released.
				PlayerPrefs.SetInt("hasRated2", 1);
				Application.OpenURL("market://details?id=com.renrorel.velrira");				
				
			}
			
			
			CloseSelf();			
		}
	}
	
	override protected System.Collections.IEnumerator ProcessOpen (Window2Params parameters)
	{
		OnOpenComplete();
		yield break;
	}
}
