/*
 * Shows one unit state definition. ProcessOpen reads its info and its current and next level
 * stats, fills the labels, sets up the upgrade panel with the village barracks, and starts with
 * the panel hidden. ShowWindow builds a preview model at the definition's level, hangs the item
 * camera and first light off the model's preview framing, and starts UpdatePos to fit the field of
 * view and orbit the camera. The upgrade and cancel buttons swap the description and upgrade
 * button for the panel through ToggleUpgradeDetails. ProcessClose returns the model, camera and
 * light to their saved parents.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Client.Data;
using Client.Data.Codex;

/// <summary>
/// Open parameters for the menu; unitStateDef supplies the unit type, level and level info.
/// </summary>
public class UnitStateDefMenuParams : Window2Params{
	public UnitStateDef unitStateDef;
}

public class UnitStateDefMenu : Window2{
	public InputElement closeButton;
    
    public InputElement modelRotateButton;
    public InputElement upgradeButton;
    public InputElement cancelUpgradeButton;
    
    /// <summary>
    /// Chooses between showing the description with the upgrade button or the upgrade panel, and is
    /// passed to the stat list on every refresh.
    /// </summary>
    private bool isUpgradePanelVisible = false;
    
    public UnitStateUpgradePanel upgradePanel;
    
    UnitStateDefMenuParams param;
    
    public tk2dTextMesh nameLabel;
    public tk2dTextMesh levelLabel;
    public tk2dTextMesh descriptionLabel;
    public tk2dTextMesh costLabel;


    public Transform modelHolder;
    public Camera itemCam;
    float startFoV;
    public HexGrid hexGrid;
    float modelRotateSpeed = 0;
    bool isRotatingModel = false;

    GameObject modelGO;
    Attackable attackable;

	public GeekSprite placeButtonSprite;

	UnitInfo unitInfo;

    Character unit;

    Vector2 curRotatePosition;

    public GenericStatIconList statIconList;

    /// <summary>
    /// Null when the definition has no next level, in which case RefreshDisplay keeps the upgrade
    /// button hidden.
    /// </summary>
    Level nextLevelInfo;
    Transform prevModelHolder;
    PlaceablePreviewLarge placeablePreview;
    Transform prevItemCamHolder;
    Transform prevLightHolder;

    Light modelLight;

    float startAsp = 0.5625f;

    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;
        modelRotateButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;
        upgradeButton.inputAction += HandleinputAction;
        cancelUpgradeButton.inputAction += HandleinputAction;
    }

    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;
        modelRotateButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
        upgradeButton.inputAction -= HandleinputAction;
        cancelUpgradeButton.inputAction -= HandleinputAction;
    }

    /// <summary>
    /// Deactivates the model for the editor and sets MenuItem0 again on every child before swapping
    /// the visible elements. RefreshDisplay runs last so it can hide the upgrade button again when
    /// there is no next level.
    /// </summary>
    public virtual void ToggleUpgradeDetails(bool isVis)
    {
        isUpgradePanelVisible = isVis;

        if (attackable != null)
        {
            attackable.DeactivateForEditor();
            var layer = LayerMask.NameToLayer("MenuItem0");
            var ts = modelGO.GetComponentsInChildren<Transform>(true);
            foreach (var t in ts) t.gameObject.layer = layer;
        }


        descriptionLabel.gameObject.SetActive(!isUpgradePanelVisible);

        upgradeButton.gameObject.SetActive(!isUpgradePanelVisible);

        upgradePanel.gameObject.SetActive(isUpgradePanelVisible);

        RefreshDisplay();
    }

    void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {

        if (action == InputElement.InputAction.PRESS)
        {
            if (element == closeButton)
            {
                CloseSelf();
            }
            else if (element == modelRotateButton)
            {
                DoUnitAction();
            }
            else if (element == upgradeButton)
            {
                ToggleUpgradeDetails(true);
            }
            else if (element == cancelUpgradeButton)
            {
                ToggleUpgradeDetails(false);
            }
        }
        else if (action == InputElement.InputAction.RELEASE)
        {
            isRotatingModel = false;
        }
        else if (action == InputElement.InputAction.MOVE && isRotatingModel)
        {
            // Each MOVE sample adds three times the horizontal drag distance to the spin, and
            // UpdatePos then shrinks it.
            var x = input.GetPosition().x - curRotatePosition.x;

            modelRotateSpeed += x * 3f;
            curRotatePosition = input.GetPosition();
        }
    }

    void DoUnitAction()
    {
        attackable.DoTestAction();
    }

    protected void DrawUnit()
    {
        TeamInfo unitTeamInfo = new TeamInfo();
        unitTeamInfo.hairColour = GameColours.FOREST_UNIT_COLOUR_HAIR;
        unitTeamInfo.colour1 = GameColours.FOREST_UNIT_COLOUR1;
        unitTeamInfo.colour2 = GameColours.FOREST_UNIT_COLOUR2;

        // The model is built at the definition's own level and type, with the fixed forest
        // colours.
        UnitDef unitDef = new UnitDef();
        unitDef.type = param.unitStateDef.unitType;
        unitDef.level = param.unitStateDef.level;

        modelGO = Character.GetSinglePrefab(param.unitStateDef.unitType);

        // The grandparent is what moves under modelHolder, so its original parent is saved for
        // ProcessClose.
        prevModelHolder = modelGO.transform.parent.parent;

        unit = modelGO.GetComponentInChildren<Character>();

        unit.Init(CharacterMobility.NESTED);

        attackable = modelGO.GetComponentInChildren<Attackable>();

        placeablePreview = modelGO.GetComponentInChildren<PlaceablePreviewLarge>();

        unit.ApplyTeam(unitTeamInfo);
        unit.SetDef(unitDef);
		unit.ActivateForEditor();

        startFoV = placeablePreview.fieldOfView;
        itemCam.gameObject.SetActive(true);
        itemCam.fieldOfView = placeablePreview.fieldOfView;
        prevItemCamHolder = itemCam.transform.parent;
        // With zeroed local offsets, the camera sits exactly at the preview's framing point.
        itemCam.transform.parent = placeablePreview.transform;
        itemCam.transform.localPosition = Vector3.zero;
        itemCam.transform.localRotation = Quaternion.identity;
        itemCam.transform.localScale = Vector3.one;

        // Only the first light found, inactive ones included, follows the camera, and its culling
        // mask is copied from the camera's.
        var testLights = placeablePreview.GetComponentsInChildren<Light>(true);
        if(testLights.Length > 0)
        {
            modelLight = testLights[0];
            modelLight.gameObject.SetActive(true);
            modelLight.cullingMask = itemCam.cullingMask;
            prevLightHolder = modelLight.transform.parent;
            modelLight.transform.parent = itemCam.transform;
        }

        auxiliaryCameras.Add(itemCam);
        // Depth 0.2 above the UI camera makes the model render after it.
        itemCam.depth = uiCamera.depth + 0.2f;

        // The health bar, rigidbody and colliders are destroyed so the preview has no bar and no
        // physics.
        if (modelGO.GetComponentInChildren<HealthBar>() != null)
        {
            GameObject.Destroy(modelGO.GetComponentInChildren<HealthBar>().gameObject);
        }

        GameObject.Destroy(modelGO.GetComponentInChildren<Rigidbody>());
        var colliders = modelGO.GetComponentsInChildren<Collider>();
        for(int i = 0; i < colliders.Length; i++)
        {
            GameObject.Destroy(colliders[i]);
        }

        modelGO.transform.parent.parent = modelHolder;
        modelGO.transform.localPosition = Vector3.zero;
        modelGO.transform.localRotation = Quaternion.identity;


        var layer = LayerMask.NameToLayer("MenuItem0");
        var ts = modelGO.GetComponentsInChildren<Transform>(true);
        foreach (var t in ts) t.gameObject.layer = layer;
    }

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        // The cast uses as, so a wrong parameter type leaves param null and the next line fails.
        param = parameters as UnitStateDefMenuParams;

		unitInfo = param.unitStateDef.GetInfo();

        // This first pass fills the labels while nextLevelInfo is still unset and the panel is
        // hidden.
        RefreshDisplay();


        nextLevelInfo = param.unitStateDef.GetNextLevelInfo();
        statIconList.Init(param.unitStateDef.GetLevelInfo().stats, nextLevelInfo != null ? nextLevelInfo.stats : null);

        upgradePanel.Init(this, Client.ClientManager.client.userData.village.GetBarracks(), param.unitStateDef);


        // Runs after nextLevelInfo is set, so its RefreshDisplay hides the upgrade button only
        // when there is no next level.
        ToggleUpgradeDetails(false);

        OnOpenComplete();

        yield break;
    }

    public void ConfirmUpgrade()
    {
        CloseSelf();
    }

	
	void RefreshDisplay()
	{
        // Level info
        nameLabel.text = unitInfo.name.ToUpper();
        nameLabel.Commit();
        // displayLevel is shown as the definition gives it, with no offset added here.
        levelLabel.text = "Level " + param.unitStateDef.displayLevel;
        levelLabel.Commit();

        descriptionLabel.text = unitInfo.description;
        descriptionLabel.Commit();


        // The stat list is told whether the upgrade panel is open; the panel itself refreshes only
        // while it is shown.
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
        DrawUnit();
        // The coroutine is started by name so that ProcessClose can stop it with the same string.
        StartCoroutine("UpdatePos");
    }

    protected override IEnumerator ProcessClose()
    {
        StopCoroutine("UpdatePos");
        if (attackable != null) attackable.DeactivateForEditor();


        // Reverses DrawUnit, and only when a model was built. The light is switched off with an
        // empty culling mask, and the model's children move to the Hidden layer.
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

            var layer = LayerMask.NameToLayer("Hidden");
            var ts = attackable.transform.parent.GetComponentsInChildren<Transform>(true);
            foreach (var t in ts) t.gameObject.layer = layer;
        }

        return base.ProcessClose();
    }

    public IEnumerator UpdatePos()
    {
        while (true)
        {
            float aspect = Screen.height / (float)Screen.width;

            // The field of view widens by 80 degrees per unit of height-over-width above 0.5625:
            // for example, 0.75 adds 15 degrees.
            itemCam.fieldOfView = startFoV + (aspect - startAsp) * 80;


            // Spin decays by 4% each frame while the camera orbits modelHolder about world up.
            modelRotateSpeed *= 0.96f;
            itemCam.transform.RotateAround(modelHolder.position, Vector3.up, modelRotateSpeed * Time.deltaTime);

            yield return null;
        }
    }
		

}
