/*
 * Drives the in-game HUD: one handler takes presses on its buttons, party icons and loadout icons,
 * and the HUD also shows the hero's health, a timer and a fading lower message, and runs a virtual
 * thumbstick. Init must run first, because it stores the hero and control mode that the handler
 * and Update read, fills the party and loadout icons, and subscribes to the hero's health events.
 * In thumbstick mode, touch events move a target position, Update applies it to the thumb each
 * frame, and UpdateThumbstickThumb clamps the thumb to the pad and turns its offset into a
 * camera-relative ground direction for the hero.
 */
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;
using UnityEngine;

public class GameUI : MonoBehaviour 
{
	public Camera uiCamera;

	public InputElement resetButton;

	public InputElement callUnitButton;
	public InputElement callAllUnitsButton;
	public InputElement dismissUnitButton;

	public InputElement exitButton;
	public InputElement timerIconButton;

	public InputElement attackButton;

	public InputElement qualUpButton;
	public InputElement qualDownButton;

	/// <summary>
	/// RefreshAttackButton sets each of these sprites' alpha to 1 or 0.5, depending on whether the
	/// hero has targets.
	/// </summary>
	public List<GeekSprite> attackButtonSprites = new List<GeekSprite>();

	public UnitAddMenu unitAddMenu;

	public GameObject unitInfoMenu;

	public List<GameUnitPartyIcon> unitIcons;
	public List<GameLoadoutItemIcon> itemIcons;
	public GameObject itemLoadoutIconPrefab;
	public GameTimerIcon timerIcon;
	public GameHeroIcon gameHeroIcon;

	public tk2dTextMesh lowerGameMessageLabel;
	public InputElement lowerGameMessageButton;

	public GameObject thumbstick;
	public GameObject thumbstickThumb;
	public InputElement thumbstickButton;

	/// <summary>
	/// Icon the add menu was last opened for; CallUnit and DismissUnit act on its unit.
	/// </summary>
	GameUnitPartyIcon currentIcon;
	/// <summary>
	/// Copy of the unit list given to Init, passed to the add menu when it opens.
	/// </summary>
	List<UnitIndDef> availableIndUnits;
	List<ItemDef> loadoutItems;
	Hero3 hero;

	bool isDoRender = false;

	float startTime;


	/// <summary>
	/// Set from a press on the thumbstick until release or cancel; MOVE handling and the per-frame
	/// thumb update only run while it is set.
	/// </summary>
	bool isThumbing = false;
	/// <summary>
	/// World position the thumb is dragged to; only x and y change during a drag, and z keeps the
	/// value from ResetThumbstick.
	/// </summary>
	private Vector3 targetThumbPos = Vector3.zero;
	/// <summary>
	/// Last screen position of the dragging input, used to turn each MOVE into a world-space delta.
	/// </summary>
	private Vector2 currentDownPos;
	/// <summary>
	/// Thumb local position when a direction was last sent to the hero; the distance from it
	/// decides whether the next one is sent.
	/// </summary>
	private Vector3 previousThumbLocalPos = Vector3.zero;
	Hero3.ControlMode controlMode;
	/// <summary>
	/// Whether the attack button is shown lit, so Update restyles it only when target presence
	/// changes.
	/// </summary>
	bool isCurrentActiveAttack = false;
	/// <summary>
	/// Distance in thumb local units the thumb must travel before a direction is sent: 2 after a
	/// reset, 8 after an attack, and 0 once one direction has gone through.
	/// </summary>
	float minThumbTravelDist;

	string debugStr = string.Empty;
	
	void Awake()
	{
		// The lower message button stays hidden until RefreshLowerMessage shows it.
		lowerGameMessageButton.gameObject.SetActive(false);
	}

	void Start()
	{

	}

	void OnEnable()
	{
		// Every HUD element shares one handler, and each subscription here has a matching removal
		// in OnDisable, so re-enabling does not add the handler twice.
		callUnitButton.inputAction += HandleinputAction;

		callAllUnitsButton.inputAction += HandleinputAction;

		dismissUnitButton.inputAction += HandleinputAction;

		exitButton.inputAction += HandleinputAction;
		timerIconButton.inputAction += HandleinputAction;

		qualUpButton.inputAction += HandleinputAction;
		qualDownButton.inputAction += HandleinputAction;

		lowerGameMessageButton.inputAction += HandleinputAction;

		thumbstickButton.inputAction += HandleinputAction;
		attackButton.inputAction += HandleinputAction;

		foreach (GameUnitPartyIcon icon in unitIcons)
		{
			icon.inputElement.inputAction += HandleinputAction;
		}

		foreach (GameLoadoutItemIcon icon in itemIcons)
		{
			icon.inputElement.inputAction += HandleinputAction;
		}

		GlobalSoundManager.instance.transform.position = transform.position;
	}

	void OnDisable()
	{
		callUnitButton.inputAction -= HandleinputAction;

		callAllUnitsButton.inputAction -= HandleinputAction;

		dismissUnitButton.inputAction -= HandleinputAction;

		exitButton.inputAction -= HandleinputAction;
		timerIconButton.inputAction -= HandleinputAction;

		qualUpButton.inputAction -= HandleinputAction;
		qualDownButton.inputAction -= HandleinputAction;

		lowerGameMessageButton.inputAction -= HandleinputAction;

		thumbstickButton.inputAction -= HandleinputAction;
		attackButton.inputAction -= HandleinputAction;

		foreach (GameUnitPartyIcon icon in unitIcons)
		{
			icon.inputElement.inputAction -= HandleinputAction;
		}

		foreach (GameLoadoutItemIcon icon in itemIcons)
		{
			icon.inputElement.inputAction -= HandleinputAction;
		}
	}

	void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		// In TARGET mode every action, not only presses, cancels the camera handler's game inputs.
		if (controlMode == Hero3.ControlMode.TARGET)
		{
			GlobalCameraInputHandler.CancelAllGameInputs();
		}

		if (action == InputElement.InputAction.DOWN)
		{
			// Any press on a HUD element cancels game inputs before it is dispatched.
			GlobalCameraInputHandler.CancelAllGameInputs();
			
			if (element == callUnitButton)
			{
				CallUnit();
			}
			else if (element == dismissUnitButton)
			{
				DismissUnit();
			}
			else if (element == callAllUnitsButton)
			{
				CallAllUnits();
			}
			else if (element == exitButton)
			{
				
			}
			else if (element == timerIconButton)
			{
				// A time scale of zero pauses the game under the pause overlay.
				Time.timeScale = 0f;
				WindowManager2.GetInstance().OpenWindowOverlay<GamePauseMenu>();
			}
			else if (element == qualUpButton)
			{
				QualitySettings.IncreaseLevel();
			}
			else if (element == qualDownButton)
			{
				QualitySettings.DecreaseLevel();
			}
			else if (element == lowerGameMessageButton)
			{
				SceneLoader.GetInstance().LoadScene("Map");
			}
			else if (element == attackButton)
			{
				DoAttack();
			}
			else if (element == thumbstickButton)
			{
				// Pressing the stick switches the hero to thumbstick control and jumps the thumb
				// to the touch point.
				hero.ChangeControlMode(Hero3.ControlMode.THUMBSTICK);

				// Thumbstick start.
				isThumbing = true;

				currentDownPos = input.GetPosition();
				
				// The screen point goes through the camera that produced the input, so the thumb
				// lands under the finger.
				Vector3 mp = input.GetInputCamera().camera.ScreenToWorldPoint(new Vector3(currentDownPos.x, currentDownPos.y, 0f));

				targetThumbPos.x = mp.x;
				targetThumbPos.y = mp.y;

				UpdateThumbstickThumb();
			}
			else
			{
				// Otherwise the element is matched against party icons and then loadout icons; the
				// first match handles the press and returns.
				int id = 0;

				foreach (GameUnitPartyIcon icon in unitIcons)
				{
					if (element == icon.inputElement)
					{
						ClickUnitIcon(icon);

						return;
					}

					++id;
				}

				foreach (GameLoadoutItemIcon icon in itemIcons)
				{
					if (element == icon.inputElement)
					{
						// An inactive loadout icon absorbs the press without using its item.
						if (icon.isActive)
						{
							UseLoadoutItem(icon, icon.item);
						}

						return;
					}
				}
			}
		}
		else if (action == InputElement.InputAction.MOVE)
		{
			if (element == thumbstickButton)
			{
				if (isThumbing)
				{
					// Work out new input fields.
					Vector2 newDownPos = input.GetPosition();
					
					// Both the new and the previous screen points go through the same camera, so
					// the delta is in the world units of targetThumbPos and the thumb follows the
					// finger's travel.
					Vector3 mp = input.GetInputCamera().camera.ScreenToWorldPoint(new Vector3(newDownPos.x, newDownPos.y, 0f));
					Vector3 mpp = input.GetInputCamera().camera.ScreenToWorldPoint(new Vector3(currentDownPos.x, currentDownPos.y, 0f));

					float deltaX = mp.x - mpp.x;
					float deltaY = mp.y - mpp.y;


					// Storing the new point makes the next MOVE measure only the travel since this
					// one.
					currentDownPos = newDownPos;
					
					Vector3 m = targetThumbPos;
					
					m.x += deltaX;
					m.y += deltaY;

					targetThumbPos = m;
				}
			}
		}
		else if (action == InputElement.InputAction.UP)
		{
			if (element == thumbstickButton)
			{
				if (isThumbing)
				{
					isThumbing = false;

					ResetThumbstick();

					hero.ReleaseThumb();
				}
			}
		}
		else if (action == InputElement.InputAction.CANCELLED)
		{
			// A cancel ends the drag whichever element it came from, re-centring the thumb and
			// releasing the hero's thumb input.
			if (isThumbing)
			{
				isThumbing = false;
					
				ResetThumbstick();

				hero.ReleaseThumb();
			}
		}
	}

	public void SetHeroControlMode()
	{
		// The profile stores the mode as a number, cast here to Hero3.ControlMode.
		controlMode = (Hero3.ControlMode)ClientManager.client.userData.profile.controlMode;

		hero.SetControlMode(controlMode);

		// The layout follows the mode the hero reports after the call, not the stored value.
		switch(hero.GetControlMode())
		{
			case Hero3.ControlMode.TARGET:
				attackButton.gameObject.SetActive(false);
				
				thumbstick.SetActive(false);

				break;

			case Hero3.ControlMode.THUMBSTICK:
				// Thumbstick mode starts with a centred thumb and a dimmed attack button until
				// Update sees targets.
				attackButton.gameObject.SetActive(true);
				
				ResetThumbstick();
				RefreshAttackButton(false);

				thumbstick.SetActive(true);

				break;
		}
	}
	
	public void Init(Hero3 hero, int numPartySlots, List<UnitIndDef> availableUnits, List<ItemDef> loadoutItems, GameMode gameMode, GameInfoMode gameInfoMode, float attackTime)
	{
		this.hero = hero;
		
		// These subscriptions are removed in OnDestroy.
		hero.health.OnHealthUpdated += HandleOnHealthUpdated;
		hero.health.OnHealthLost += HandleOnHealthLost;

		SetHeroControlMode();
		
		unitInfoMenu.SetActive(false);
		
		unitAddMenu.gameObject.SetActive(false);
		
		// Refresh all units button.
		callAllUnitsButton.gameObject.SetActive(false);

		// For one location id the exit button is hidden.
		if (GameSceneSettings.locationInfo != null && GameSceneSettings.locationInfo.id == 4)
		{
			exitButton.gameObject.SetActive(false);
		}

		availableIndUnits = new List<UnitIndDef>(availableUnits);

		// Wipe out old rosters.
		for (int i=0; i<unitIcons.Count; i++)
		{
			unitIcons[i].gameObject.SetActive(false);
		}
		
		// Non-null units fill icons from index 0 in order and nulls are skipped: for units [A,
		// null, B], A goes to icon 0 and B to icon 1. unitIcons must hold at least as many entries
		// as there are non-null units.
		int id = 0;
		
		for (int i=0; i<availableUnits.Count; i++)
		{
			UnitIndDef def = availableUnits[i];

			if (def != null)
			{
				unitIcons[id].gameObject.SetActive(true);
				unitIcons[id].SetTroop(def);

				id++;
			}
		}

		this.loadoutItems = loadoutItems;

		for (int i=0; i<itemIcons.Count; i++)
		{
			itemIcons[i].gameObject.SetActive(false);
		}

		// Loadout icons are filled the same way, with the same requirement on itemIcons.
		id = 0;

		for (int i=0; i<loadoutItems.Count; i++)
		{
			ItemDef def = loadoutItems[i];

			if (def != null)
			{
				itemIcons[id].gameObject.SetActive(true);
				itemIcons[id].Init(def);
				
				id++;
			}
		}

		// Only STANDARD games pass the attack time to the timer icon; every other mode passes -1.
		if (gameInfoMode != GameInfoMode.STANDARD)
		{
			attackTime = -1;
		}
		
		timerIcon.Init(attackTime);

		ResetThumbstick();
	}

	void OnDestroy()
	{
		if (hero != null && hero.health != null)
		{
			hero.health.OnHealthUpdated -= HandleOnHealthUpdated;
			hero.health.OnHealthLost -= HandleOnHealthLost;
		}
	}

	void HandleOnHealthUpdated(int health, float percent, HealthUpdateInfo info)
	{
		gameHeroIcon.UpdateHealth(percent);
	}
	
	/// <summary>
	/// When the hero's health raises OnHealthLost, the whole HUD is deactivated, which also runs
	/// OnDisable and unsubscribes every button.
	/// </summary>
	void HandleOnHealthLost(GameObject go, HealthUpdateInfo info)
	{
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Toggles the add menu: a press for the icon it is already open for closes it, and any other
	/// press refreshes the list and moves the menu to the icon's height.
	/// </summary>
	void ShowAddMenu(GameUnitPartyIcon icon, int id)
	{
		unitInfoMenu.SetActive(false);

		if (!unitAddMenu.gameObject.activeInHierarchy || currentIcon != icon)
		{
			unitAddMenu.Refresh(availableIndUnits);
				
			unitAddMenu.gameObject.SetActive(true);
			
			// Position.
			Vector3 pos = unitAddMenu.transform.position;
			pos.y = icon.transform.position.y;
			
			unitAddMenu.transform.position = pos;
				
			currentIcon = icon;
		}
		else
		{
			unitAddMenu.gameObject.SetActive(false);
		}
	}

	void ClickUnitIcon(GameUnitPartyIcon icon)
	{
		Debug.Log("---icon.isActivated:" +icon.isActivated);
		// A slot that is not activated spawns its unit; an activated slot recalls the unit
		// instead.
		if (!icon.isActivated)
		{
			GenerateUnit(icon);
		}
		else
		{
			icon.RecallUnit();
		}
	}
	
	void GenerateUnit(GameUnitPartyIcon icon)
	{
		// Analytics events are sent in every mode except TEST.
		if (GameSceneManager.instance.gameInfoMode != GameInfoMode.TEST)
		{
			TrackingManager.Track("CallUnit", icon.unitIndDef.type.ToString());
			TrackingManager.TrackGAEvent("Game", "Call Unit", "Level " + icon.unitIndDef.displayLevel + " " + icon.unitIndDef.type.ToString());
			TrackingManager.TrackUnity("GameCallUnit", new Dictionary<string, object>{ {"type", "Level " + icon.unitIndDef.displayLevel + " " + icon.unitIndDef.type.ToString()} });
		}

		// The scene manager creates the unit, and the icon binds to it and takes over its health
		// display.
		Character character = GameSceneManager.instance.GenerateHelp(icon.unitIndDef, true);

		icon.SetUnit(character);
		
		unitAddMenu.gameObject.SetActive(false);
		
		RefreshCallAllButton();
	}
	
	void RefreshCallAllButton()
	{
		callAllUnitsButton.gameObject.SetActive(false);
	}

	void CallUnit()
	{
		// Does nothing when the selected icon has no unit.
		if (currentIcon.unit == null) return;
		
		Character unitHealth = currentIcon.unit; 
		
		unitHealth.ReturnToDefaultLocation(false);
		
		unitInfoMenu.SetActive(false);
	}

	void DismissUnit()
	{
		if (currentIcon.unit == null) return;
		Character unitHealth = currentIcon.unit; 
		unitHealth.Dismiss ();

		unitInfoMenu.SetActive(false);
	}
	
	void CallAllUnits()
	{
		// Sends every party unit that still exists back to its default location.
		unitIcons.ForEach(delegate(GameUnitPartyIcon icon)
      	{
			if (icon.unit != null)
			{
				icon.unit.ReturnToDefaultLocation(false);
			}
		});
	}

	void DrawItemLoadoutIcons()
	{

	}

	void UseLoadoutItem(GameLoadoutItemIcon icon, ItemDef itemDef)
	{
		// The scene manager applies the item and returns a time value, which the icon receives
		// through Use.
		float timer = GameSceneManager.instance.UseLoadoutItem(itemDef, false);
		
		icon.Use(timer);
	}

	public void RefreshLowerMessage(string label, bool isEnabled)
	{
		// A length of -1 keeps the message on screen with no fade-out.
		RefreshLowerMessage(label, isEnabled, -1, Color.white);
	}
	
	public void RefreshLowerMessage(string label, bool isEnabled, float length, Color col)
	{
		lowerGameMessageLabel.text = label;

		// The label starts fully transparent in the requested colour, and FadeIn then raises its
		// alpha.
		col.a = 0f;
		lowerGameMessageLabel.color = col;

		lowerGameMessageLabel.Commit();

		lowerGameMessageButton.gameObject.SetActive(true);
		lowerGameMessageButton.enabled = isEnabled;

		StartCoroutine(FadeIn(length));
	}

	/// <summary>
	/// Alpha rises by 3 times the frame time on each frame, so a fade lasts about a third of a
	/// second at any frame rate: at 30 fps each step is 0.1 and takes 10 frames. With a positive
	/// length it waits that many seconds and then fades out at the same rate; otherwise the label
	/// stays visible.
	/// </summary>
	public IEnumerator FadeIn(float length)
	{
		// Fade in.
		float alpha = 0;

		while (alpha < 1f)
		{
			alpha += 0.1f * (Time.deltaTime * 30f);

			Color col = lowerGameMessageLabel.color;
			col.a = alpha;

			lowerGameMessageLabel.color = col;
			lowerGameMessageLabel.Commit();

			yield return null;
		}

		if (length > 0)
		{
			// Wait.
			yield return new WaitForSeconds(length);

			// Fade out.
			while (alpha > 0f)
			{
				alpha -= 0.1f * (Time.deltaTime * 30f);

				Color col = lowerGameMessageLabel.color;
				col.a = alpha;

				lowerGameMessageLabel.color = col;
				lowerGameMessageLabel.Commit();
				
				yield return null;
			}
		}
	}

	void Update()
	{
		if (controlMode == Hero3.ControlMode.THUMBSTICK)
		{
			// The attack button is restyled only when target presence changes;
			// isCurrentActiveAttack records the last state.
			if (hero.GetActiveTargets().Count > 0)
			{
				if (!isCurrentActiveAttack)
				{
					RefreshAttackButton(true);
				}
			}
			else
			{
				if (isCurrentActiveAttack)
				{
					Debug.Log("eurguh");
					// With no targets left the travel threshold drops to 0, so the next thumb
					// update is sent at once.
					minThumbTravelDist = 0f;
					RefreshAttackButton(false);
				}
			}

			if (isThumbing)
			{
				// Each frame of a drag reapplies the clamp and may send a new direction.
				UpdateThumbstickThumb();
			}

			Vector3 cr = Camera.main.transform.rotation.eulerAngles;

			// Releasing the M key attacks, as the attack button does.
			if (Input.GetKeyUp(KeyCode.M))
			{
				DoAttack();
			}
		}
	}

	void DoAttack()
	{
		// After an attack the thumb must move 8 units before a new direction is sent.
		minThumbTravelDist = 8f;
		hero.StartManualAttack();
	}

	void RefreshAttackButton(bool isOn)
	{
		foreach (GeekSprite sprite in attackButtonSprites)
		{
			// Regenerating the mesh is what makes the changed alpha show.
			sprite.config.alpha = isOn ? 1f : 0.5f;
			sprite.RegenerateMesh();
		}

		isCurrentActiveAttack = isOn;
		attackButton.ManualToggle(isOn);
	}

	void ResetThumbstick()
	{
		// Centres the thumb at the same z of -0.2 that UpdateThumbstickThumb keeps, then syncs the
		// world target and the last-sent position to that centre.
		thumbstickThumb.transform.localPosition = new Vector3(0f, 0f, -0.2f);
		targetThumbPos = thumbstickThumb.transform.position;
		previousThumbLocalPos = thumbstickThumb.transform.localPosition;

		// A drag shorter than 2 local units from the last-sent position sends no direction.
		minThumbTravelDist = 2f;
	}

	void UpdateThumbstickThumb()
	{
		thumbstickThumb.transform.position = targetThumbPos;

		Vector3 local = thumbstickThumb.transform.localPosition;
		
		// The local offset is put in polar form so the radius can be clamped to 17 while the angle
		// is kept.
		float hyp = Mathf.Sqrt(local.x * local.x + local.y * local.y);
		float atan = Mathf.Atan2(local.y, local.x);
		
		float inputMag = 1.0f;
		
		if (hyp > 17) hyp = 17;
		
		Vector3 newLocal = new Vector3(Mathf.Cos(atan) * hyp, Mathf.Sin(atan) * hyp, -0.2f);
		
		thumbstickThumb.transform.localPosition = newLocal;
		
		// The pad's x and y become the ground plane's x and z.
		Vector3 local3 = new Vector3(newLocal.x, 0, newLocal.y);
		
		Vector3 cameraDirection = Camera.main.transform.forward;
		
		// Flattening the camera's forward and rotating from world forward gives the camera's yaw,
		// so pushing the thumb up points along the camera's facing on the ground.
		cameraDirection.y = 0;
		
		Quaternion fromTo = Quaternion.FromToRotation (Vector3.forward, cameraDirection);

		float magnitude = Vector3.Distance(newLocal, previousThumbLocalPos);

		debugStr = "tD:" + magnitude.ToString("F2") + ", mTD:" + minThumbTravelDist.ToString("F2") + ", hyp:" + hyp + ", dir:" + fromTo * local3.normalized;

		if (hero != null)
		{
			// Strength is hyp / 10 capped at 1: an offset of 5 gives 0.5, and anything from 10 up
			// to the 17 clamp gives 1. Once one direction passes, the threshold drops to 0 and
			// later frames send freely.
			if (magnitude >= minThumbTravelDist)
			{
				minThumbTravelDist = 0f;
				hero.SetThumbDirection(fromTo * local3.normalized, Mathf.Min(hyp / 10f, 1f));
				previousThumbLocalPos = newLocal;
			}
		}
	}
}
