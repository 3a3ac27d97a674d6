/*
 * The first rating question. Yes opens RateGamePositiveMenu and no opens RateGameNegativeMenu.
 * Neither answer closes this window here, and the background is subscribed but matches no branch.
 */
using UnityEngine;
using System.Collections;

public class RateGamePreParams : Window2Params
{
}

public class RateGamePreMenu : Window2{

	public GameObject mainPanel;
	
	public tk2dTextMesh bodyLabel;
	
	public InputElement yesButton;
	public InputElement noButton;
	
	private RateGamePreParams param;
	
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
				
				WindowManager2.GetInstance().OpenWindow<RateGamePositiveMenu>();
				
			}
			else if(element == noButton){
				
				WindowManager2.GetInstance().OpenWindow<RateGameNegativeMenu>();
				
			}
			
		}
	}
	
	override protected System.Collections.IEnumerator ProcessOpen (Window2Params parameters)
	{
		// The as-cast gives null for any other params type.
		param = parameters as RateGamePreParams;
		
		OnOpenComplete();
		yield break;
	}
}
