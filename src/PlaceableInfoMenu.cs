/*
 * Shows one placeable's model, level, stats and credit cost in a window, and in PLACE mode lets
 * the user spawn it at the chosen level. ProcessOpen reads the params, picks the starting level,
 * sets which buttons show and fills the labels through RefreshDisplay. ShowWindow then calls
 * DrawPlaceable, which borrows a cached model (PLACE) or builds one from a prefab (VIEW, INFO) and
 * moves the item camera and a light onto its preview. HandleinputAction turns clicks into closing,
 * returning to the build menu, level changes through RefreshLevel, or placement. ProcessClose
 * hands a borrowed model back or destroys a built one.
 */
using UnityEngine;
using System.Collections;
using Client;
using Client.Data;
using Client.Data.Codex;

public class PlaceableInfoMenu : Window2
{
	public InputElement closeButton;
	public InputElement backButton;
	public InputElement closeInnerButton;
	public InputElement modelRotateButton;
	public InputElement upgradeButton;
	public tk2dTextMesh upgradeButtonCreditLabel;
	public GeekSprite9Slice upgradeButton9Slice;
	public InputElement downgradeButton;
	public tk2dTextMesh downgradeButtonCreditLabel;
	public GeekSprite9Slice downgradeButton9Slice;
	public GameObject creditInfo;
	public tk2dTextMesh mainCreditLabel;
	public InputElement placeButton;
	public tk2dTextMesh upgradeRequirementsLabel;
	bool isUpgradePanelVisible = false;

	PlaceableInfoMenuParams param;

	public tk2dTextMesh nameLabel;
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh descriptionLabel;
	public tk2dTextMesh placeCostLabel;

	public Transform modelHolder;
	public Camera itemCam;
	/// <summary>
	/// Height-to-width ratio of a 16:9 landscape screen (9/16); UpdatePos adds 80 degrees of field
	/// of view per unit of aspect above it.
	/// </summary>
	private float startAsp = 0.5625f;
	private float startFoV;

	public HexGrid hexGrid;

	/// <summary>
	/// Orbit speed of the item camera in degrees per second; MOVE input adds to it and UpdatePos
	/// decays it each frame.
	/// </summary>
	float modelRotateSpeed = 0f;
	bool isRotatingModel = false;

	GameObject modelGO;

	/// <summary>
	/// Parents saved by DrawPlaceable so ProcessClose in PLACE mode can return the borrowed model,
	/// camera and light to where they were.
	/// </summary>
	Transform prevModelHolder;
	Attackable attackable;
	Placeable placeable;

	/// <summary>
	/// Set by RefreshDisplay in PLACE mode; the place button only spawns when this is true.
	/// </summary>
	bool canAfford = false;

	PlaceableInfo placeableInfo;

	Transform prevItemCamHolder;
	Transform prevLightHolder;

	Vector2 curRotatePosition;

	public GenericStatIconList statIconList;

	PlaceableLevel nextLevelInfo;

	TeamInfo teamInfo;

	Light modelLight;

	/// <summary>
	/// Zero-based index into placeableInfo.levels; the level label shows it plus one.
	/// </summary>
	int currentLevel;

	/// <summary>
	/// True in PLACE mode when the category already holds as many placeables as its limit allows;
	/// checked before affordability on placement.
	/// </summary>
	bool isLimitReached = false;

	public enum Mode
	{
		PLACE, VIEW, INFO
	}

	/// <summary>
	/// One handler serves every button and the background; Disable removes the same subscriptions
	/// so reopening does not stack duplicate handlers.
	/// </summary>
	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		backButton.inputAction += HandleinputAction;
		closeInnerButton.inputAction += HandleinputAction;
		modelRotateButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
		upgradeButton.inputAction += HandleinputAction;
		downgradeButton.inputAction += HandleinputAction;
		placeButton.inputAction += HandleinputAction;
	}

	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		backButton.inputAction -= HandleinputAction;
		closeInnerButton.inputAction -= HandleinputAction;
		modelRotateButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
		upgradeButton.inputAction -= HandleinputAction;
		downgradeButton.inputAction -= HandleinputAction;
		placeButton.inputAction -= HandleinputAction;
	}

	/// <summary>
	/// Shifts currentLevel by levelChange, then, if a model is shown, steps its definition up for a
	/// positive change or down for zero or less, with the model deactivated around the change.
	/// RefreshDisplay runs either way, so currentLevel must stay a valid index into levels.
	/// </summary>
	public virtual void RefreshLevel(int levelChange)
	{
		Debug.Log("Refreshlevel");
		currentLevel += levelChange;

		if(placeable != null)
		{
			attackable.DeactivateForEditor();
			if (levelChange > 0)
			{
				placeable.definition.Upgrade();
			}
			else
			{
				placeable.definition.Downgrade();
			}
			attackable.ActivateForEditor();

			// Puts every transform, inactive ones included, back on the MenuItem0 layer that
			// DrawPlaceable assigns, after re-activation.
			int layer = LayerMask.NameToLayer("MenuItem0");
			var modelGOArray = (modelGO.GetComponentsInChildren<Transform>(true));
			foreach(var trns in modelGOArray)
			{
				trns.gameObject.layer = layer;
			}
		}

		RefreshDisplay();
	}

	public void ConfirmUpgrade()
	{
		CloseSelf();
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		// While the hint arrow is active and aimed at a specific element, input from every other
		// element is ignored, so a tutorial step can only be completed on its target.
		if (GlobalAssetManager.GetInstance().hintArrow.isEnabled && GlobalAssetManager.GetInstance().hintArrow.targetInput != null
			&& GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
			return;
		if (action == InputElement.InputAction.CLICK)
		{
			if (element == closeButton)
			{
				CloseSelf();
			}
			else if (element == closeInnerButton)
			{
				CloseSelf();
			}
			else if (element == backButton)
			{
				// Returns to the build selection menu filtered to this placeable's category.
				WindowManager2.GetInstance().OpenWindow<DefenceBuildSelectItemMenu>(new DefenceBuildSelectItemMenuParams()
				{
					category = placeableInfo.category
				});
			}
			else if (element == modelRotateButton)
			{
				DoTestAction();
			}
			else if (element == upgradeButton)
			{
				RefreshLevel(1);
			}
			else if (element == downgradeButton)
			{
				RefreshLevel(-1);
			}
			else if (element == placeButton)
			{
				// The category limit is tested first, so a placeable at its limit shows the limit
				// notice even when it is affordable.
				if (isLimitReached)
				{
					WindowManager2.GetInstance().ShowDefenceLimitReached(placeableInfo);
				}
				else if (canAfford)
				{
					// Spawns the placeable at the level currently shown, then closes this window.
					GameSceneManager.instance.GeneratePlaceableByHandByPlaceableState(new PlaceableStateDef()
					{
						placeableType = placeableInfo.type,
						level = currentLevel
					});
					WindowManager2.GetInstance().CloseWindow();
				}
				else
				{
					WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
					{
						title = "OOPS",
						message = "You don't have enough credits left to place a " + placeableInfo.name,
						but1Text = "OK"
					});
				}
			}
		}
		else if (action == InputElement.InputAction.MOUSE_UP)
		{
			isRotatingModel = false;
		}
		else if (action == InputElement.InputAction.MOVE && isRotatingModel)
		{
			// Horizontal drag adds three times its pixel distance to the speed, e.g. a 10-pixel
			// move right adds 30 degrees per second.
			float xChange = input.GetPosition().x - curRotatePosition.x;
			modelRotateSpeed += xChange * 3f;
			curRotatePosition = input.GetPosition();
		}
	}

	void DoTestAction()
	{
		attackable.DoTestAction();
	}

	/// <summary>
	/// PLACE mode reuses the scene's cached model whose id matches the placeable type and returns
	/// early if none matches, leaving modelGO and attackable unset. VIEW and INFO take a model from
	/// Placeable.GetPrefab, initialise it at currentLevel with fixed defence team colours, and
	/// activate it for the editor.
	/// </summary>
	protected void DrawPlaceable()
	{
		if (param.mode == Mode.PLACE)
		{
			placeable = GameSceneManager.instance.editorPlaceableModelCacheList.Find((Placeable obj) =>
			{
				return obj.id == placeableInfo.type;
			});
			if (placeable != null)
			{
				modelGO = placeable.gameObject;
				placeable.targetObject.SetActive(true);
				attackable = placeable.GetComponent<Attackable>();
				attackable.SetMode(true);
				attackable.ActivateForEditor();
			}
			else
			{
				return;
			}
			teamInfo = attackable.team.teamInfo;
		}
		else if (param.mode == Mode.VIEW || param.mode == Mode.INFO)
		{
			teamInfo = new TeamInfo()
			{
				type = TeamType.DEFENCE,
				hairColour = GameColours.FOREST_UNIT_COLOUR_HAIR,
				colour1 = GameColours.FOREST_UNIT_COLOUR1,
				colour2 = GameColours.FOREST_UNIT_COLOUR2
			};
			modelGO = Placeable.GetPrefab(placeableInfo.type);
			attackable = modelGO.GetComponentInChildren<Attackable>();
			placeable = modelGO.GetComponentInChildren<Placeable>();
			PlaceableDef definition = Placeable.CreateDefinition(placeableInfo.type);
			definition.type = placeableInfo.type;
			if (param.placeableInfo != null)
			{
				definition.level = currentLevel;
			}
			placeable.Init(definition);
			attackable.ApplyTeam(teamInfo);
			attackable.SetMode(true);
			attackable.SetHexEntity(placeable);
			attackable.ActivateForEditor();
		}

		// The camera is parented to the preview with an identity local transform so it takes the
		// preview's framing; its field of view is kept as startFoV for UpdatePos.
		var preview = modelGO.GetComponentInChildren<PlaceablePreviewLarge>();
		prevModelHolder = placeable.targetObject.transform.parent;
		prevItemCamHolder = itemCam.transform.parent;
		startFoV = preview.fieldOfView;
		itemCam.gameObject.SetActive(true);
		itemCam.fieldOfView = preview.fieldOfView;
		itemCam.transform.parent = preview.transform;
		itemCam.transform.localPosition = Vector3.zero;
		itemCam.transform.localRotation = Quaternion.identity;
		itemCam.transform.localScale = Vector3.one;
		// Only the first light is used; parenting it to the camera keeps the lighting fixed
		// relative to the view as the camera orbits, and matching the culling mask limits it to
		// what the camera draws.
		var lights = preview.GetComponentsInChildren<Light>(true);
		if(lights.Length > 0)
		{
			modelLight = lights[0];
			modelLight.gameObject.SetActive(true);
			modelLight.cullingMask = itemCam.cullingMask;
			prevLightHolder = modelLight.transform.parent;
			modelLight.transform.parent = itemCam.transform;
		}

		auxiliaryCameras.Add(itemCam);
		// Registered as an extra window camera and drawn just after the UI camera.
		itemCam.depth = uiCamera.depth + 0.2f;

		// The health bar is removed from the preview.
		if(modelGO.GetComponentInChildren<HealthBar>() != null)
		{
			GameObject.Destroy(modelGO.GetComponentInChildren<HealthBar>().gameObject);
		}

		placeable.targetObject.transform.parent = modelHolder;
		modelGO.transform.localPosition = Vector3.zero;
		modelGO.transform.localRotation = Quaternion.identity;

		// Every transform, inactive ones included, goes on the MenuItem0 layer.
		int layer = LayerMask.NameToLayer("MenuItem0");
		var modelGOArray = (modelGO.GetComponentsInChildren<Transform>(true));
		foreach(var trns in modelGOArray)
		{
			trns.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// The level defaults to the highest available one; INFO mode overrides it when param.level is
	/// zero or more, e.g. level 2 gives currentLevel 2 and the label "Level 3".
	/// </summary>
	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as PlaceableInfoMenuParams;
		placeableInfo = param.placeableInfo;
		currentLevel = placeableInfo.GetMaxAvailableLevel();
		if (param.mode == Mode.INFO && param.level > -1)
		{
			currentLevel = param.level;
		}
		// All four buttons are hidden first, then only the ones for the current mode are shown.
		placeButton.gameObject.SetActive(false);
		closeButton.gameObject.SetActive(false);
		closeInnerButton.gameObject.SetActive(false);
		backButton.gameObject.SetActive(false);

		switch (param.mode)
		{
			case Mode.VIEW:
			case Mode.INFO:
				closeInnerButton.gameObject.SetActive(true);
				break;
			case Mode.PLACE:
				backButton.gameObject.SetActive(true);
				closeButton.gameObject.SetActive(true);
				placeButton.gameObject.SetActive(true);
				break;
		}

		RefreshDisplay();

		OnOpenComplete();

		// The tutorial dialogue's callback aims the hint arrow at the place button, which from
		// then on blocks other input in HandleinputAction.
		if (param.showTutorial)
		{
			DialogueManager.ShowDialogue("E_1a", "OK", ScaleAlignment.CENTER, () =>
			{
				HintPlace();
			}, true);
		}
		yield break;
	}

	private void HintPlace()
	{
		GlobalAssetManager.GetInstance().ShowHintArrow(placeButton, placeButton.transform, HintArrow.Rotation.LEFT);
	}

	/// <summary>
	/// Fills labels and buttons for currentLevel; nextLevelInfo becomes null at the last entry of
	/// levels.
	/// </summary>
	private void RefreshDisplay()
	{
		PlaceableLevel currentLevelInfo = placeableInfo.levels[currentLevel];
		if (currentLevel < placeableInfo.levels.Count - 1)
		{
			nextLevelInfo = placeableInfo.levels[currentLevel + 1];
		}
		else
		{
			nextLevelInfo = null;
		}
		nameLabel.text = placeableInfo.name.ToUpper();
		nameLabel.Commit();
		levelLabel.text = "Level " + (currentLevel+1);
		levelLabel.Commit();
		mainCreditLabel.text = currentLevelInfo.credits.ToString();
		mainCreditLabel.Commit();
		descriptionLabel.text = placeableInfo.description;
		descriptionLabel.Commit();

		statIconList.Init(placeableInfo.levels[currentLevel].stats, null);

		// In edit mode at a location, the up and down buttons are shown purely by level bounds,
		// with no requirement or credit checks.
		if (GameSceneManager.instance != null && GameSceneManager.instance.mode == GameMode.EDIT && GameSceneManager.instance.editInfoMode == EditInfoMode.LOCATION)
		{
			upgradeButton.gameObject.SetActive(currentLevel < placeableInfo.maxLevel);
			downgradeButton.gameObject.SetActive(currentLevel > 0);
		}
		else if(param.mode == Mode.INFO)
		{
			upgradeButton.gameObject.SetActive(false);
			downgradeButton.gameObject.SetActive(false);
			upgradeRequirementsLabel.gameObject.SetActive(false);
			upgradeButtonCreditLabel.gameObject.SetActive(false);
			creditInfo.SetActive(false);
			mainCreditLabel.gameObject.SetActive(false);
		}
		else
		{
			// VIEW uses the white button style and hides the credit labels; PLACE uses the credit
			// style.
			if(param.mode == Mode.VIEW)
			{
				upgradeButton9Slice.ChangeToWhite();
				downgradeButton9Slice.ChangeToWhite();
				upgradeButtonCreditLabel.transform.parent.gameObject.SetActive(false);
				downgradeButtonCreditLabel.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				upgradeButton9Slice.ChangeToCredits();
				downgradeButton9Slice.ChangeToCredits();
			}

			//upgrade button
			bool hasNextLevel = false;
			// Upgrade is offered only when the user meets the next level's requirements; the label
			// shows the credit difference, e.g. 100 now and 150 next gives "+50".
			if (nextLevelInfo != null)
			{
				hasNextLevel = Requirement.HasRequirements(ClientManager.client.userData, nextLevelInfo.requirements);
				upgradeButtonCreditLabel.text = "+" + (nextLevelInfo.credits - currentLevelInfo.credits);
				upgradeButtonCreditLabel.Commit();
			}
			upgradeButton.gameObject.SetActive(hasNextLevel);
			upgradeRequirementsLabel.gameObject.SetActive(!hasNextLevel);
			// Shown instead of the upgrade button: the next level's requirements, or MAX LEVEL
			// when there is no next level.
			upgradeRequirementsLabel.text = nextLevelInfo != null ? "Upgrades at\n" + Requirement.GetDebugText(nextLevelInfo.requirements).ToUpper() : "MAX LEVEL";
			upgradeRequirementsLabel.Commit();

			//downgrade button
			if (currentLevel > 0)
			{
				PlaceableLevel prevLevelInfo = placeableInfo.levels[currentLevel-1];
				downgradeButton.gameObject.SetActive(true);
				// The refund shown is the credit difference to the previous level, e.g. 150 now
				// and 100 before gives "-50".
				downgradeButtonCreditLabel.text = "-" + (currentLevelInfo.credits - prevLevelInfo.credits);
				downgradeButtonCreditLabel.Commit();
			}
			else
			{
				downgradeButton.gameObject.SetActive(false);
			}

		}

		if(param.mode == Mode.PLACE)
		{
			// Cost turns red when it exceeds the remaining credits, e.g. a cost of 200 with 150
			// left.
			placeCostLabel.text = placeableInfo.levels[currentLevel].credits.ToString();
			canAfford = placeableInfo.levels[currentLevel].credits <= GameSceneManager.instance.credits.GetRemainingAmount();
			placeCostLabel.color = canAfford ? Color.white : Color.red;
			placeCostLabel.Commit();

			// A limit of -1, used when there is no level info, means unlimited; otherwise the
			// limit is reached once the count equals or exceeds it, e.g. limit 3 with 3 placed.
			int limit = -1;
			if (GameSceneSettings.defence.GetLevelInfo() != null)
			{
				limit = GameSceneSettings.defence.GetLevelInfo().GetCategoryLimit(placeableInfo.category);
			}
			int currentCount = GameSceneManager.instance.GetPlaceableCountByCategory(placeableInfo.category);
			isLimitReached = limit > -1 && currentCount >= limit;
			if (isLimitReached)
				placeCostLabel.color = Color.red;
		}
	}

	/// <summary>
	/// The model is drawn now but the item camera stays off until the open animation ends.
	/// </summary>
	public override void ShowWindow()
	{
		base.ShowWindow();
		DrawPlaceable();
		itemCam.enabled = false;
	}

	protected override void OnAnimateInComplete()
	{
		base.OnAnimateInComplete();
		itemCam.enabled = true;
	}

	protected override IEnumerator ProcessClose()
	{
		// attackable is null when DrawPlaceable found no cached model, in which case nothing is
		// undone.
		if (attackable != null)
		{
			attackable.DeactivateForEditor();
			// A model built for VIEW or INFO is destroyed; a borrowed PLACE model is reset,
			// reparented and returned instead.
			if (param.mode == Mode.VIEW || param.mode == Mode.INFO)
			{
				attackable.ClearUp(true);
				GameObject.Destroy(attackable.gameObject);
			}
			else if (param.mode == Mode.PLACE)
			{
				attackable.ClearUp(false);
				placeable.targetObject.transform.parent = prevModelHolder;
				attackable.transform.parent.localScale = Vector3.one;
				attackable.transform.localPosition = Vector3.zero;
				itemCam.transform.parent = prevItemCamHolder;
				if (modelLight != null)
				{
					modelLight.gameObject.SetActive(false);
					modelLight.cullingMask = 0;
					modelLight.transform.parent = prevLightHolder;
				}

				// The returned hierarchy is moved off MenuItem0 onto the Hidden layer.
				int hiddenLayer = LayerMask.NameToLayer("Hidden");
				foreach (var trns in attackable.transform.parent.GetComponentsInChildren<Transform>(true))
				{
					trns.gameObject.layer = hiddenLayer;
				}
			}
		}

		return base.ProcessClose();
	}

	/// <summary>
	/// Endless per-frame loop: widens the field of view on taller screens, decays the orbit speed
	/// by 4% each frame (100 becomes 96) and orbits the camera around modelHolder about the model's
	/// up axis.
	/// </summary>
	public IEnumerator UpdatePos()
	{
		while (true)
		{
			float aspect = (float)Screen.height / (float)Screen.width;
			itemCam.fieldOfView = startFoV + (aspect - startAsp) * (80f);
			modelRotateSpeed *= 0.96f;
			itemCam.transform.RotateAround(modelHolder.position, modelGO.transform.TransformDirection(Vector3.up), modelRotateSpeed * Time.deltaTime);
			yield return null;
		}
	}
}
