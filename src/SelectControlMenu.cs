/*
 * Lets the player choose tap or joystick control. Opening turns floor input off. A choice is
 * tracked, stored in the profile, applied to the game UI and closes the window. On destroy, floor
 * input is turned back on only if the stored mode is TAP.
 */
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;

public class SelectControlMenu : Window2
{
    public tk2dTextMesh titleLabel;
	public InputElement tapButton;
    public InputElement padButton;
	
	protected override void Enable()
	{
		tapButton.inputAction += HandleinputAction;
        padButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		tapButton.inputAction -= HandleinputAction;
        padButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.CLICK)
		{
			if(element == tapButton)
			{
				SetMode((int)ClientProfile.ControlMode.TAP);
			} else if(element == padButton)
			{
				SetMode((int)ClientProfile.ControlMode.JOYSTICK);
			}
		}
	}

    void SetMode(int mode)
    {
        TrackingManager.Track("ControlSelection", mode);
        // Any mode other than JOYSTICK is reported as Tap.
        TrackingManager.TrackGAEvent("Player", "ControlSelection", mode == (int)ClientProfile.ControlMode.JOYSTICK ? "Joystick" : "Tap");
        TrackingManager.TrackUnity("ControlSelection", new Dictionary<string, object>
		{
			{ "selection", mode == (int)ClientProfile.ControlMode.JOYSTICK ? "Joystick" : "Tap" }
		});
				    		
		// The profile field is set directly, and SetHeroControlMode then reads the new mode.
		ClientManager.client.userData.profile.controlMode = (ClientProfile.ControlMode)mode;

		GameSceneManager.instance.gameUI.SetHeroControlMode();
		
		CloseSelf();
    }
    
    public override void FinaliseDestroy()
	{
		// This runs on destroy however the window closed, so floor input follows whatever mode the
		// profile holds at that moment.
		GameSceneManager.instance.gameplayCam.GetComponent<FloorInput>().Toggle(ClientManager.client.userData.profile.controlMode == ClientProfile.ControlMode.TAP);
		
		base.FinaliseDestroy();
	}
	
	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		GameSceneManager.instance.gameplayCam.GetComponent<FloorInput>().Toggle(false);
			
        OnOpenComplete();

		yield break;
	}
}
