/*
 * Shows one unit in a window with its name, level, description and stats, and a 3D model the
 * player can spin. ShowWindow borrows the unit's shared model object and moves it, plus the item
 * camera and a light, under this window. A per-frame coroutine then adjusts the camera's field of
 * view and orbits it around the model. ProcessClose puts each borrowed object back under the
 * parent it had before and hides the model, so the order of these steps matters.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Client.Data.Codex;

public class UnitIndDefMenuParams : Window2Params
{
	public UnitIndDef unitIndDef;
}

public class UnitIndDefMenu : Window2
{
	public InputElement closeButton;
	public InputElement modelRotateButton;
	
	private UnitIndDefMenuParams param;
	public tk2dTextMesh nameLabel;
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh descriptionLabel;
	public tk2dTextMesh costLabel;
	
	public Transform modelHolder;
	
	public Camera itemCam;
	float startFoV;
	/// <summary>
	/// This is 9/16, the height-to-width ratio of a 16:9 landscape screen; the camera keeps its
	/// preview field of view at exactly that ratio.
	/// </summary>
	float startAsp = 0.5625f;
	
	public HexGrid hexGrid;
	
	float modelRotateSpeed;
	bool isRotatingModel;
	private GameObject modelGO;
	private Attackable attackable;
	public GeekSprite placeButtonSprite;
	private Client.Data.Codex.UnitInfo unitInfo;
	private Character unit;
	private Vector2 curRotatePosition;
	public GenericStatIconList statIconList;
	private Client.Data.Codex.Level nextLevelInfo;
	/// <summary>
	/// These hold the original parents of the model, camera and light, so ProcessClose can put each
	/// one back.
	/// </summary>
	private Transform prevModelHolder;
	private PlaceablePreviewLarge placeablePreview;
	private Transform prevItemCamHolder;
	private Transform prevLightHolder;
	private Light modelLight;
	
	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		modelRotateButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		modelRotateButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.TOUCHES_BEGAN)
		{
			if (element == closeButton)
			{
				CloseSelf();
			}
			else if (element == modelRotateButton)
			{
				DoUnitAction();
			}
		}
		else if (action == InputElement.InputAction.TOUCHES_ENDED)
		{
			isRotatingModel = false;
		}
		else if (action == InputElement.InputAction.MOVE)
		{
			// While rotating, the spin speed grows by three times the finger's horizontal movement
			// since the last event, and UpdatePos then decays it.
			if (isRotatingModel)
			{
				float deltaX = input.GetPosition().x - curRotatePosition.x;
				modelRotateSpeed += deltaX * 3;
				curRotatePosition = input.GetPosition();
			}
		}
	}
	
	private void DoUnitAction()
	{
		attackable.DoTestAction();
	}
	
	protected void DrawUnit()
	{
		TeamInfo teamInfo = new TeamInfo()
		{
			hairColour = GameColours.FOREST_UNIT_COLOUR_HAIR,
			colour1 = GameColours.FOREST_UNIT_COLOUR1,
			colour2 = GameColours.FOREST_UNIT_COLOUR2,
		};
			
		UnitDef unitDef = new UnitDef()
		{
			type = param.unitIndDef.type,
			level = param.unitIndDef.level
		};

		// The model's grandparent is read straight away, so the object returned here already sits
		// in a hierarchy that must be restored on close.
		modelGO = Character.GetSinglePrefab(param.unitIndDef.type);
		
		prevModelHolder = modelGO.transform.parent.parent;
		
		unit = modelGO.GetComponentInChildren<Character>();
		unit.Init(CharacterMobility.NESTED);

		attackable = modelGO.GetComponentInChildren<Attackable>();
		placeablePreview = modelGO.GetComponentInChildren<PlaceablePreviewLarge>();
		unit.ApplyTeam(teamInfo);
		unit.SetDef(unitDef);
		unit.ActivateForEditor();
		startFoV = placeablePreview.fieldOfView;
		
		itemCam.gameObject.SetActive(true);
		itemCam.fieldOfView = placeablePreview.fieldOfView;
		
		prevItemCamHolder = itemCam.transform.parent;
		// The camera is placed at the preview transform with zero local position and rotation, so
		// it takes that transform's view of the model.
		itemCam.transform.parent = placeablePreview.transform;
		itemCam.transform.localPosition = Vector3.zero;
		itemCam.transform.localRotation = Quaternion.identity;
		itemCam.transform.localScale = Vector3.one;
		
		Light[] lights = placeablePreview.GetComponentsInChildren<Light>(true);
		if (lights.Length > 0)
		{
			modelLight = lights[0];
			modelLight.gameObject.SetActive(true);
			// The light takes the camera's culling mask and follows the camera, so it lights only
			// what the camera draws.
			modelLight.cullingMask = itemCam.cullingMask;
			prevLightHolder = modelLight.transform.parent;
			modelLight.transform.parent = itemCam.transform;
		}
			
		auxiliaryCameras.Add(itemCam);
		// Setting depth 0.2 above the UI camera draws the model after the UI camera.
		itemCam.depth = uiCamera.depth + 0.2f;

		if (modelGO.GetComponentInChildren<HealthBar>() != null)
		{
			GameObject.Destroy(modelGO.GetComponentInChildren<HealthBar>().gameObject);
		}

		// The rigidbody, colliders and any health bar are removed, so the displayed copy has no
		// physics and no health bar.
		GameObject.Destroy(modelGO.GetComponentInChildren<Rigidbody>());
		
		Collider[] colliders = modelGO.GetComponentsInChildren<Collider>();
			
		foreach (Collider col in colliders)
		{
			GameObject.Destroy(col);
		}
			
		modelGO.transform.parent.parent = modelHolder;
		modelGO.transform.localPosition = Vector3.zero;
		modelGO.transform.localRotation = Quaternion.identity;
		
		// Every child, inactive ones included, moves to the MenuItem0 layer. ProcessClose later
		// moves them to Hidden.
		int layer = LayerMask.NameToLayer("MenuItem0");
		
		foreach (Transform trans in modelGO.GetComponentsInChildren<Transform>(true))
		{
			trans.gameObject.layer = layer;
		}
	}
	
	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as UnitIndDefMenuParams;
		unitInfo = param.unitIndDef.GetInfo();
		RefreshDisplay();
		
		// When nextLevelInfo is null, the stat list is given null for the next-level stats.
		statIconList.Init(param.unitIndDef.GetLevelInfo().stats, nextLevelInfo == null ? null : nextLevelInfo.stats);

		OnOpenComplete();
		yield break;
	}
	
	public void ConfirmUpgrade()
	{
		CloseSelf();
	}

	private void RefreshDisplay()
	{
		nameLabel.text = param.unitIndDef.name.ToUpper();
		nameLabel.Commit();
		levelLabel.text = "Level " + param.unitIndDef.displayLevel + " " + unitInfo.name;
		levelLabel.Commit();
		descriptionLabel.text = unitInfo.description;
		descriptionLabel.Commit();
		
		statIconList.Refresh(false);
	}
	
	public override void ShowWindow ()
	{
		base.ShowWindow ();
		
		DrawUnit();
		
		StartCoroutine("UpdatePos");
	}
	
	/// <summary>
	/// The restoring work is skipped when attackable is null. When it runs, the light's culling
	/// mask is set to 0.
	/// </summary>
	protected override IEnumerator ProcessClose()
	{
		StopCoroutine("UpdatePos");
		
		if (attackable != null) attackable.DeactivateForEditor();
		
		if (attackable != null)
		{
			attackable.transform.parent.parent = prevModelHolder;
			attackable.transform.parent.localScale = Vector3.one;
			attackable.transform.localPosition = Vector3.zero;

			itemCam.transform.parent = prevItemCamHolder;
			if (modelLight != null)
			{
				modelLight.gameObject.SetActive(false);
				modelLight.cullingMask = 0;
				modelLight.transform.parent = prevLightHolder;
			}
			
			int layer = LayerMask.NameToLayer("Hidden");
			
			foreach (Transform trans in attackable.transform.parent.GetComponentsInChildren<Transform>(true))
			{
				trans.gameObject.layer = layer;
			}
		}

		return base.ProcessClose();
	}
	
	public IEnumerator UpdatePos()
	{
		while(true)
		{
			float aspect = (float)Screen.height / (float)Screen.width;
			// At a 4:3 landscape screen the aspect is 0.75, so the field of view widens by (0.75 -
			// 0.5625) × 80 = 15 degrees.
			itemCam.fieldOfView = startFoV + (aspect - startAsp) * 80;
			
			// The speed drops by 4% each frame. RotateAround takes degrees, so the speed works as
			// degrees per second once multiplied by deltaTime.
			modelRotateSpeed *= 0.96f;
			itemCam.transform.RotateAround(modelHolder.position, Vector3.up, modelRotateSpeed * Time.deltaTime);
			
			yield return null;
		}
	}
}
