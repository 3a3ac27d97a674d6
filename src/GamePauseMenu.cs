/*
 * Pause overlay for the game scene, with continue, quit, settings and restart buttons. Enable and
 * Disable attach and detach one shared handler on the buttons and the background. The handler
 * cancels game input on any event and acts only on releases. When the window is finally destroyed,
 * floor input on the gameplay camera is switched on or off to match the player's control mode.
 */
using UnityEngine;
using System.Collections;
using Client;

public class GamePauseMenu : Window2 {

    public InputElement settingsButton;
    public InputElement continueButton;
    public InputElement quitButton;
    public InputElement restartButton;
	
	protected override void Enable ()
	{		
		settingsButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
        continueButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
        quitButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
        restartButton.inputAction += new InputElement.OnInputAction(HandleinputAction);

        background.inputAction += new InputElement.OnInputAction(HandleinputAction);
	}
	
	protected override void Disable ()
	{		
		settingsButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
        continueButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
        quitButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
        restartButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);

        background.inputAction -= new InputElement.OnInputAction(HandleinputAction);
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
        // Runs for every action, press or release, before the action type is checked, so any touch
        // on the pause menu cancels ongoing game input.
        GlobalCameraInputHandler.CancelAllGameInputs();	

        if (action == InputElement.InputAction.UP)
        {
            if (element == continueButton)
            {
                CloseSelf();
            }
            else if (element == quitButton)
            {
				GameSceneManager.instance.Exit();
            }
            else if (element == settingsButton)
            {
                WindowManager2.GetInstance().OpenWindowOverlay<SettingsMenu>();
            }
            else if (element == restartButton)
            {
   				// Restart reloads the Game scene outright, and ProcessOpen shows this button only
   				// in edit mode.
   				SceneLoader.GetInstance().LoadScene("Game");
            }
        }
	}

    public override void FinaliseDestroy()
    {
        // Floor input is turned on only when the control mode is STYLUS, and off otherwise.
        GameSceneManager.instance.gameplayCam.GetComponent<FloorInput>().Toggle(ClientManager.client.userData.profile.controlMode == ClientProfile.ControlMode.STYLUS);

        base.FinaliseDestroy();
    }

	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		OnOpenComplete();

        // Visibility is set after OnOpenComplete, but nothing is yielded in between, so both
        // happen within the same call.
        restartButton.gameObject.SetActive( GameSceneManager.instance.mode == GameMode.EDIT );

		yield break;
	}
}
