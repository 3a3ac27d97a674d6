/*
 * A settings screen for control mode, sound and graphics quality, with a version label. Each
 * button calls its setter and then Refresh. Refresh redraws every toggle from the current state
 * rather than from the click, so the marked buttons show what the profile, audio listener and
 * quality manager report. In each group the active choice is drawn with ChangeToLocked and the
 * others with ChangeToWhite.
 */
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;

public class SettingsMenu : Window2
{
	public InputElement controlTogglePadButton;
	public InputElement controlToggleTapButton;
	public InputElement soundToggleOnButton;
	public InputElement soundToggleOffButton;
	public InputElement qualityToggle1Button;
	public InputElement qualityToggle2Button;
    public InputElement qualityToggle3Button;
	public InputElement closeButton;
	public tk2dTextMesh versionLabel;
	
	protected override void Enable()
	{
		soundToggleOnButton.inputAction += HandleinputAction;
		soundToggleOffButton.inputAction += HandleinputAction;
		qualityToggle1Button.inputAction += HandleinputAction;
		qualityToggle2Button.inputAction += HandleinputAction;
        qualityToggle3Button.inputAction += HandleinputAction;
		controlTogglePadButton.inputAction += HandleinputAction;
		controlToggleTapButton.inputAction += HandleinputAction;
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		soundToggleOnButton.inputAction -= HandleinputAction;
		soundToggleOffButton.inputAction -= HandleinputAction;
		qualityToggle1Button.inputAction -= HandleinputAction;
		qualityToggle2Button.inputAction -= HandleinputAction;
        qualityToggle3Button.inputAction -= HandleinputAction;
		controlTogglePadButton.inputAction -= HandleinputAction;
		controlToggleTapButton.inputAction -= HandleinputAction;
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.CLICK)
		{
			if(element == closeButton)
			{
				CloseSelf();
			} else if(element == soundToggleOnButton)
			{
				ToggleSound(true);
			} else if(element == soundToggleOffButton)
			{
				ToggleSound(false);
			} else if(element == qualityToggle1Button)
			{
				// Quality changes run as coroutines because each one waits briefly before
				// applying.
				StartCoroutine(ToggleQuality(1));
			} else if(element == qualityToggle2Button)
			{
				StartCoroutine(ToggleQuality(2));
			} else if(element == qualityToggle3Button)
			{
				StartCoroutine(ToggleQuality(3));
			} else if(element == controlTogglePadButton)
			{
				// The pad button maps to id 1 and the tap button to id 0 in the profile's
				// SetControlMode.
				ToggleControl(1);
			} else if(element == controlToggleTapButton)
			{
				ToggleControl(0);
			}
		}
	}

	void ToggleControl(int id)
	{
        ClientManager.client.userData.profile.SetControlMode(id);
        
        // The game UI is updated only when a game scene exists, so the menu also works outside a
        // game.
        if(GameSceneManager.instance != null)
		{
			GameSceneManager.instance.gameUI.SetHeroControlMode();
		}
		
		Refresh();
	}
	
	void ToggleSound(bool isOn)
	{
		// Refresh reads the sound state back from AudioListener.volume rather than from isOn.
		GlobalSoundManager.instance.ToggleSound(isOn);
		Refresh();
	}
	
    IEnumerator ToggleQuality(int id)
    {
        // The overlay carries no requests and uses a two-second overrideTime; the 0.2 second wait
        // lets it show before SetQuality runs.
        WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams
        {
            message = "Updating...",
            overrideTime = 2
        });
        
        yield return new UnityEngine.WaitForSeconds(0.2f);
        
        GlobalQualityManager.GetInstance().SetQuality(id);
        
        Refresh();        
    }
	
	void Refresh()
	{
		// A mode other than TAP or JOYSTICK matches neither branch and leaves both control buttons
		// as they were.
		if(ClientManager.client.userData.profile.controlMode == ClientProfile.ControlMode.TAP)
		{
			controlToggleTapButton.GetComponentInChildren<GeekSprite9Slice>().ChangeToLocked();
			controlTogglePadButton.GetComponentInChildren<GeekSprite9Slice>().ChangeToWhite();
		} else if(ClientManager.client.userData.profile.controlMode == ClientProfile.ControlMode.JOYSTICK)
		{
			controlToggleTapButton.GetComponentInChildren<GeekSprite9Slice>().ChangeToWhite();
			controlTogglePadButton.GetComponentInChildren<GeekSprite9Slice>().ChangeToLocked();
		}

		// Sound counts as on only when the listener volume is above 0.5, so a volume of exactly
		// 0.5 shows as off.
		if(UnityEngine.AudioListener.volume > 0.5f)
		{
			soundToggleOnButton.GetComponentInChildren<GeekSprite9Slice>().ChangeToLocked();
			soundToggleOffButton.GetComponentInChildren<GeekSprite9Slice>().ChangeToWhite();
		} else
		{
			soundToggleOnButton.GetComponentInChildren<GeekSprite9Slice>().ChangeToWhite();
            soundToggleOffButton.GetComponentInChildren<GeekSprite9Slice>().ChangeToLocked();
		}
		
		
		// Each quality button is checked on its own, so a quality other than LOW, MEDIUM or HIGH
		// leaves all three white.
		if(GlobalQualityManager.GetInstance().GetQuality() == QualityType.LOW)
		{
			qualityToggle1Button.GetComponentInChildren<GeekSprite9Slice>().ChangeToLocked();
		} else
		{
			qualityToggle1Button.GetComponentInChildren<GeekSprite9Slice>().ChangeToWhite();
		}
		
		if(GlobalQualityManager.GetInstance().GetQuality() == QualityType.MEDIUM)
		{
			qualityToggle2Button.GetComponentInChildren<GeekSprite9Slice>().ChangeToLocked();
		} else
		{
			qualityToggle2Button.GetComponentInChildren<GeekSprite9Slice>().ChangeToWhite();
		}
		
		if(GlobalQualityManager.GetInstance().GetQuality() == QualityType.HIGH)
		{
			qualityToggle3Button.GetComponentInChildren<GeekSprite9Slice>().ChangeToLocked();
		} else
		{
			qualityToggle3Button.GetComponentInChildren<GeekSprite9Slice>().ChangeToWhite();
		}

		// The version is followed by the first letter of the server mode's name, so a mode named
		// LIVE adds "-L".
		versionLabel.text = "v" + GameSettings.instance.buildSettings.version + "-" + ClientManager.client.serverMode.ToString().Substring(0, 1);
        versionLabel.Commit();
	}
	
	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		// Refresh runs before open completes, so the toggles show the current state on first
		// display.
		Refresh();
		OnOpenComplete();
		
		yield break;
	}
}
