/*
 * Shown after a negative rating answer. On release, its feedback button opens the feedback window
 * and its close button closes this one.
 */
using UnityEngine;
using System.Collections;

public class RateGameNegativeMenu : Window2{

	public GameObject mainPanel;
	
	public tk2dTextMesh bodyLabel;
	
	public InputElement feedbackButton;
	public InputElement closeButton;
	
	protected override void Enable (){
		feedbackButton.inputAction += HandleinputAction;
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable (){
		feedbackButton.inputAction -= HandleinputAction;
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	/// <summary>
	/// The background is subscribed but matches no branch, so tapping outside does not close this
	/// window.
	/// </summary>
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.RELEASE){
			
			
			if(element == feedbackButton)
			{
				WindowManager2.GetInstance().OpenWindow<FeedbackMenu>();
			}
			
			else if(element == closeButton){
				CloseSelf();
			}
		}
	}
	
	override protected System.Collections.IEnumerator ProcessOpen (Window2Params parameters)
	{
		OnOpenComplete();
		yield break;
	}
}
