/*
 * Shows the model, name, display level and stats of one placeable state, with an upgrade panel
 * that swaps in for the description, and in PLACE mode places that exact state. ProcessOpen reads
 * the state, fills the labels, gives the stat list current and next stats, initialises the upgrade
 * panel with the village architect, sets the mode's buttons and finishes with
 * ToggleUpgradeDetails(false) for the first visibility. ShowWindow calls DrawPlaceable, which
 * always builds the model from Placeable.GetPrefab, and ProcessClose destroys it.
 */
using UnityEngine;
using System.Collections;
using Client;
using Client.Data;
using Client.Data.Codex;
using System;
using System.Collections.Generic;

/// <summary>
/// Carries the window mode, the placeable state to show or place, and whether to run the tutorial
/// hint.
/// </summary>
public class PlaceableStateDefMenuParams : Window2Params
{
	public PlaceableStateDefMenu.Mode mode;
	public PlaceableStateDef placeableStateDef;
	public bool showTutorial;
}

public class PlaceableStateDefMenu : Window2
{
	public InputElement closeButton;
	public InputElement backButton;
	public InputElement closeInnerButton;
	public InputElement modelRotateButton;
	public InputElement upgradeButton;
	public InputElement cancelUpgradeButton;
	public InputElement placeButton;
	/// <summary>
	/// Chooses between description and upgrade panel and is passed to the stat list when it
	/// refreshes.
	/// </summary>
	bool isUpgradePanelVisible = false;
	public PlaceableStateUpgradePanel upgradePanel;

	PlaceableStateDefMenuParams param;

	public tk2dTextMesh nameLabel;
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh descriptionLabel;
	public tk2dTextMesh placeCostLabel;

	public Transform modelHolder;
	public Camera itemCam;
	private float startAsp = 0.5625f;
	private float startFoV;

	public HexGrid hexGrid;

	float modelRotateSpeed = 0f;
	bool isRotatingModel = false;

	GameObject modelGO;

	Attackable attackable;
	Placeable placeable;

	/// <summary>
	/// Starts false and is only set true by ProcessOpen in PLACE mode when the cost fits the
	/// remaining credits.
	/// </summary>
	bool canAfford = false;

	PlaceableInfo placeableInfo;

	Vector2 curRotatePosition;

	public GenericStatIconList statIconList;

	/// <summary>
	/// Next level of the shown state; null means none, and RefreshDisplay then hides the upgrade
	/// button.
	/// </summary>
	PlaceableLevel nextLevelInfo;

	TeamInfo teamInfo;

	public enum Mode
	{
		PLACE, VIEW
	}

	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		backButton.inputAction += HandleinputAction;
		closeInnerButton.inputAction += HandleinputAction;
		modelRotateButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
		upgradeButton.inputAction += HandleinputAction;
		cancelUpgradeButton.inputAction += HandleinputAction;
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
		cancelUpgradeButton.inputAction -= HandleinputAction;
		placeButton.inputAction -= HandleinputAction;
	}

	/// <summary>
	/// Records the panel state, re-activates and relayers a shown model, swaps description and
	/// panel, and shows the upgrade button only with the panel closed and an architect in the
	/// village. RefreshDisplay runs last so it can still hide that button when there is no next
	/// level.
	/// </summary>
	public virtual void ToggleUpgradeDetails(bool isVis)
	{
		isUpgradePanelVisible = isVis;
		if(placeable != null)
		{
			attackable.DeactivateForEditor();
			attackable.ActivateForEditor();

			int layer = LayerMask.NameToLayer("MenuItem0");
			var modelGOArray = (modelGO.GetComponentsInChildren<Transform>(true));
			foreach(var trns in modelGOArray)
			{
				trns.gameObject.layer = layer;
			}
		}

		descriptionLabel.gameObject.SetActive(!isUpgradePanelVisible);
		upgradeButton.gameObject.SetActive(!isUpgradePanelVisible && ClientManager.client.userData.village.GetArchitect() != null);
		upgradePanel.gameObject.SetActive(isUpgradePanelVisible);

		RefreshDisplay();
	}

	public void ConfirmUpgrade()
	{
		CloseSelf();
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		// While the hint arrow is active and aimed at a specific element, input from every other
		// element is ignored.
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
				WindowManager2.GetInstance().OpenWindow<DefenceBuildSelectItemMenu>(new DefenceBuildSelectItemMenuParams()
				{
					category = placeableInfo.category
				});
			}
			else if (element == modelRotateButton)
			{
				DoTestAction();
			}
			if (element == upgradeButton)
			{
				ToggleUpgradeDetails(true);
			}
			else if (element == cancelUpgradeButton)
			{
				ToggleUpgradeDetails(false);
			}
			else if (element == placeButton)
			{
				// Places the state exactly as passed in, level included; no category limit is
				// checked here.
				if (canAfford)
				{
					GameSceneManager.instance.GeneratePlaceableByHandByPlaceableState(param.placeableStateDef);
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
	/// Unlike the info window, the model always comes from the prefab and the whole modelGO is
	/// parented to modelHolder; the level comes from the state when one is given.
	/// </summary>
	protected void DrawPlaceable()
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
		var preview = modelGO.GetComponentInChildren<PlaceablePreviewLarge>();
		PlaceableDef definition = Placeable.CreateDefinition(placeableInfo.type);
		definition.type = placeableInfo.type;
		if (param.placeableStateDef != null)
		{
			definition.level = param.placeableStateDef.level;
		}
		placeable.Init(definition);
		attackable.ApplyTeam(teamInfo);
		attackable.SetHexEntity(placeable);
		attackable.ActivateForEditor();

		startFoV = preview.fieldOfView;
		itemCam.gameObject.SetActive(true);
		itemCam.fieldOfView = preview.fieldOfView;
		itemCam.transform.parent = preview.transform;
		itemCam.transform.localPosition = Vector3.zero;
		itemCam.transform.localRotation = Quaternion.identity;
		itemCam.transform.localScale = Vector3.one;
		// Only the first light is used; it follows the camera and draws only what the camera
		// draws. It is not stored, so nothing restores it on close.
		var lights = preview.GetComponentsInChildren<Light>(true);
		if(lights.Length > 0)
		{
			lights[0].gameObject.SetActive(true);
			lights[0].cullingMask = itemCam.cullingMask;
			lights[0].transform.parent = itemCam.transform;
		}

		auxiliaryCameras.Add(itemCam);
		itemCam.depth = uiCamera.depth + 0.2f;

		if(modelGO.GetComponentInChildren<HealthBar>() != null)
		{
			GameObject.Destroy(modelGO.GetComponentInChildren<HealthBar>().gameObject);
		}

		modelGO.transform.parent = modelHolder;
		modelGO.transform.localPosition = Vector3.zero;
		modelGO.transform.localRotation = Quaternion.identity;

		int layer = LayerMask.NameToLayer("MenuItem0");
		var modelGOArray = (modelGO.GetComponentsInChildren<Transform>(true));
		foreach(var trns in modelGOArray)
		{
			trns.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// RefreshDisplay runs once before nextLevelInfo is read from the state; the call inside
	/// ToggleUpgradeDetails at the end runs again with it set.
	/// </summary>
	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as PlaceableStateDefMenuParams;
		placeableInfo = param.placeableStateDef.GetInfo();
		RefreshDisplay();
		nextLevelInfo = param.placeableStateDef.GetNextLevelInfo();
		// Next-level stats are passed as null at the top level.
		statIconList.Init(param.placeableStateDef.GetLevelInfo().stats, nextLevelInfo != null ? nextLevelInfo.stats : null);
		placeButton.gameObject.SetActive(false);
		upgradePanel.Init(this, ClientManager.client.userData.village.GetArchitect(), param.placeableStateDef);

		// VIEW keeps only the inner close button; PLACE shows the place button and a cost taken
		// from placeableInfo.credits, red when above the remaining credits, e.g. a cost of 200
		// with 150 left.
		switch (param.mode)
		{
			case Mode.VIEW:
				closeButton.gameObject.SetActive(false);
				backButton.gameObject.SetActive(false);
				break;
			case Mode.PLACE:
				closeInnerButton.gameObject.SetActive(false);
				placeButton.gameObject.SetActive(true);
				placeCostLabel.text = placeableInfo.credits.ToString();
				if(placeableInfo.credits <= GameSceneManager.instance.credits.GetRemainingAmount())
				{
					canAfford = true;
				}
				if (!canAfford)
				{
					placeCostLabel.color = Color.red;
				}
				placeCostLabel.Commit();
				break;
		}

		ToggleUpgradeDetails(false);

		OnOpenComplete();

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
	/// The level label shows displayLevel as given, with no offset.
	/// </summary>
	private void RefreshDisplay()
	{
		nameLabel.text = placeableInfo.name.ToUpper();
		nameLabel.Commit();
		levelLabel.text = "Level " + param.placeableStateDef.displayLevel;
		levelLabel.Commit();
		descriptionLabel.text = placeableInfo.description;
		descriptionLabel.Commit();
		statIconList.Refresh(isUpgradePanelVisible);
		if (isUpgradePanelVisible)
		{
			upgradePanel.RefreshDisplay();
		}
		if (nextLevelInfo == null)
		{
			upgradeButton.gameObject.SetActive(false);
		}
	}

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

	/// <summary>
	/// Expects DrawPlaceable to have set attackable, and always destroys the model since it was
	/// built for this window.
	/// </summary>
	protected override IEnumerator ProcessClose()
	{
		attackable.DeactivateForEditor();
		GameObject.Destroy(attackable.gameObject);
		return base.ProcessClose();
	}

	/// <summary>
	/// Endless per-frame loop: adjusts the field of view for screen aspect, decays the orbit speed
	/// by 4% each frame and orbits the camera around modelHolder.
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
