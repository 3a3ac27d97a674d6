/*
 * Shows a codex entry for one unit type. ProcessOpen looks up the UnitInfo and its current level,
 * then fills the labels. ShowWindow builds a live model of the unit, moves the menu's item camera
 * and the model's first light under the model's preview framing, and starts UpdatePos. UpdatePos
 * keeps the field of view matched to the screen shape and orbits the camera around the model. The
 * next and back buttons step the shown level through ToggleUpgradeDetails, which also steps the
 * model's definition and redraws. ProcessClose puts the model, camera and light back under their
 * saved parents.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Client.Data;
using Client.Data.Codex;

public class UnitInfoMenu : Window2{
	public InputElement closeButton;

    public InputElement modelRotateButton;
    public InputElement nextLevelButton;
    public InputElement backButton;

    /// <summary>
    /// Set in ProcessOpen by casting the open parameters with as, so it is null if they are not
    /// UnitInfoMenuParams, and later reads of param.type then fail.
    /// </summary>
    UnitInfoMenuParams param;

    public tk2dTextMesh nameLabel;
    public tk2dTextMesh levelLabel;
    public tk2dTextMesh descriptionLabel;
    public tk2dTextMesh requirementsLabel;


    public Transform modelHolder;
    public Camera itemCam;
    /// <summary>
    /// The preview's own field of view, captured in DrawUnit; UpdatePos widens or narrows the
    /// camera from this base.
    /// </summary>
    float startFoV;
    public HexGrid hexGrid;
    /// <summary>
    /// Orbit speed in degrees per second; drags add to it and UpdatePos shrinks it every frame.
    /// </summary>
    float modelRotateSpeed = 0;
    bool isRotatingModel = false;

    GameObject modelGO;
    Attackable attackable;

	UnitInfo unitInfo;

    Character unit;

    Vector2 curRotatePosition;

    public GenericStatIconList statIconList;

    UnitLevel nextLevelInfo;
    /// <summary>
    /// The original parents of the model holder, item camera and light are saved in DrawUnit so
    /// ProcessClose can return each one.
    /// </summary>
    Transform prevModelHolder;
    PlaceablePreviewLarge placeablePreview;
    Transform prevItemCamHolder;
    Transform prevLightHolder;

    Light modelLight;

    /// <summary>
    /// currentLevel is the zero-based level on show and baseLevel is the level when the menu
    /// opened; RefreshDisplay compares the two to choose which button to offer.
    /// </summary>
    int currentLevel;
    int baseLevel;

    /// <summary>
    /// Height over width of a 16:9 landscape screen (1080 / 1920); at this aspect UpdatePos leaves
    /// the field of view at startFoV.
    /// </summary>
    float startAsp = 0.5625f;

    /// <summary>
    /// One shared handler serves every button and the background; Disable removes exactly this set,
    /// so the two lists must stay in step.
    /// </summary>
    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;
        modelRotateButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;
        nextLevelButton.inputAction += HandleinputAction;
        backButton.inputAction += HandleinputAction;
    }

    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;
        modelRotateButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
        nextLevelButton.inputAction -= HandleinputAction;
        backButton.inputAction -= HandleinputAction;
    }

    public virtual void ToggleUpgradeDetails(int levelChange)
    {
        // currentLevel moves by the full levelChange, but the model's definition is stepped once
        // per call, up for positive values and down otherwise.
        currentLevel += levelChange;

        if (attackable != null)
        {
            if (levelChange > 0)
            {
                attackable.definition.Upgrade();
            }
            else
            {
                attackable.definition.Downgrade();
            }

            // After the definition change, MenuItem0 is set again on every child, inactive ones
            // included, as DrawUnit did.
            var layer = LayerMask.NameToLayer("MenuItem0");
            var ts = modelGO.GetComponentsInChildren<Transform>(true);
            foreach (var t in ts) t.gameObject.layer = layer;
        }

        RefreshDisplay();
    }

    /// <summary>
    /// PRESS routes by the element that was hit, RELEASE ends a drag, and MOVE adds spin only while
    /// a drag is flagged as active.
    /// </summary>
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
            else if (element == nextLevelButton)
            {
                ToggleUpgradeDetails(1);
            }
            else if (element == backButton)
            {
                ToggleUpgradeDetails(-1);
            }
        }
        else if (action == InputElement.InputAction.RELEASE)
        {
            isRotatingModel = false;
        }
        else if (action == InputElement.InputAction.MOVE && isRotatingModel)
        {
            // The horizontal distance since the last sample, times 3, is added to the spin: a
            // 10-pixel drag adds 30 degrees per second.
            var deltaX = input.GetPosition().x - curRotatePosition.x;

            modelRotateSpeed += deltaX * 3f;
            curRotatePosition = input.GetPosition();
        }
    }

    void DoUnitAction()
    {
        attackable.DoTestAction();
    }

    protected void DrawUnit()
    {
        // The preview is always drawn with the fixed forest colours, at the type and level
        // currently on show.
        TeamInfo teamInfo = new TeamInfo();
        teamInfo.hairColour = GameColours.FOREST_UNIT_COLOUR_HAIR;
        teamInfo.colour1 = GameColours.FOREST_UNIT_COLOUR1;
        teamInfo.colour2 = GameColours.FOREST_UNIT_COLOUR2;

        UnitDef def = new UnitDef();
        def.type = param.type;
        def.level = currentLevel;

        modelGO = Character.GetSinglePrefab(param.type);
        // The prefab's grandparent is the object that moves under modelHolder, so its original
        // parent is saved first.
        prevModelHolder = modelGO.transform.parent.parent;

        unit = modelGO.GetComponentInChildren<Character>();
        unit.Init(CharacterMobility.NESTED);

        attackable = modelGO.GetComponentInChildren<Attackable>();
        placeablePreview = modelGO.GetComponentInChildren<PlaceablePreviewLarge>();

        unit.ApplyTeam(teamInfo);
        unit.SetDef(def);
        unit.ActivateForEditor();
        unit.SetMode(true);

        startFoV = placeablePreview.fieldOfView;
        itemCam.gameObject.SetActive(true);
        itemCam.fieldOfView = placeablePreview.fieldOfView;
        prevItemCamHolder = itemCam.transform.parent;
        // Parenting the camera under the preview transform with zeroed local offsets puts it
        // exactly at the preview's framing point.
        itemCam.transform.parent = placeablePreview.transform;
        itemCam.transform.localPosition = Vector3.zero;
        itemCam.transform.localRotation = Quaternion.identity;
        itemCam.transform.localScale = Vector3.one;

        // Only the first light found, inactive ones included, follows the camera; its culling mask
        // is copied so it lights what the item camera draws.
        var previewLights = placeablePreview.GetComponentsInChildren<Light>(true);
        if (previewLights.Length > 0)
        {
            modelLight = previewLights[0];
            modelLight.gameObject.SetActive(true);
            modelLight.cullingMask = itemCam.cullingMask;
            prevLightHolder = modelLight.transform.parent;
            modelLight.transform.parent = itemCam.transform;
        }

        auxiliaryCameras.Add(itemCam);
        // Depth 0.2 above the UI camera makes the model render after the UI camera.
        itemCam.depth = uiCamera.depth + 0.2f;

        // The health bar, rigidbody and colliders are destroyed, so the preview shows no bar and
        // has no physics.
        var healthBar = modelGO.GetComponentInChildren<HealthBar>();
        if (healthBar != null)
        {
            GameObject.Destroy(healthBar.gameObject);
        }

        GameObject.Destroy(modelGO.GetComponentInChildren<Rigidbody>());
        foreach (var collider in modelGO.GetComponentsInChildren<Collider>())
        {
            GameObject.Destroy(collider);
        }

        modelGO.transform.parent.parent = modelHolder;
        modelGO.transform.localPosition = Vector3.zero;
        modelGO.transform.localRotation = Quaternion.identity;

        var layer = LayerMask.NameToLayer("MenuItem0");
        foreach (var t in modelGO.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = layer;
    }

    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        param = parameters as UnitInfoMenuParams;

        unitInfo = CodexUnits.instance.Get(param.type);
        currentLevel = unitInfo.GetCurrentLevel();
        baseLevel = currentLevel;

        // nextLevelInfo stays unset at the top level: with 3 levels and currentLevel 2, the test 2
        // < 2 fails.
        if (currentLevel < unitInfo.levels.Count - 1)
        {
            nextLevelInfo = unitInfo.levels[currentLevel + 1];
        }

        RefreshDisplay();

        OnOpenComplete();

        // All setup is synchronous, so the coroutine finishes on its first step.
        yield break;
    }

    public void ConfirmUpgrade()
    {
        CloseSelf();
    }

    void RefreshDisplay()
    {
        // Clamps a back step below zero, so -1 becomes 0. There is no upper clamp, so currentLevel
        // must stay below levels.Count.
        if (currentLevel < 0)
        {
            currentLevel = 0;
        }

        UnitLevel level = unitInfo.levels[currentLevel];

        nameLabel.text = unitInfo.name.ToUpper();
        nameLabel.Commit();
        // Levels are stored from 0 but shown from 1: currentLevel 0 reads "Level 1".
        levelLabel.text = "Level " + (currentLevel + 1);
        levelLabel.Commit();

        descriptionLabel.text = unitInfo.description;
        descriptionLabel.Commit();

        // Next-level stats are passed only while browsing above the base level; at the base level
        // the list gets null.
        statIconList.Init(level.stats, nextLevelInfo != null && currentLevel != baseLevel ? nextLevelInfo.stats : null);

        if (unitInfo.IsUnlocked())
        {
            Vector3 labelPos = requirementsLabel.transform.localPosition;
            labelPos.y = 15f;
            requirementsLabel.transform.localPosition = labelPos;

            // With no next level both buttons hide. At the base level only next shows, and above
            // it only back shows, so browsing goes at most one level up.
            if (nextLevelInfo == null)
            {
                nextLevelButton.gameObject.SetActive(false);
                backButton.gameObject.SetActive(false);
            }
            else if (baseLevel == currentLevel)
            {
                nextLevelButton.gameObject.SetActive(true);
                backButton.gameObject.SetActive(false);
            }
            else
            {
                nextLevelButton.gameObject.SetActive(false);
                backButton.gameObject.SetActive(true);
            }

            if (nextLevelInfo != null)
            {
                requirementsLabel.text = Requirement.GetDebugText(nextLevelInfo.requirements);
            }
            else
            {
                requirementsLabel.text = "MAX LEVEL";
            }
        }
        else
        {
            // A locked unit offers no level browsing, moves the label to y 31 and lists the
            // requirements of level 0.
            nextLevelButton.gameObject.SetActive(false);
            backButton.gameObject.SetActive(false);

            Vector3 labelPos = requirementsLabel.transform.localPosition;
            labelPos.y = 31f;
            requirementsLabel.transform.localPosition = labelPos;

            requirementsLabel.text = "TO UNLOCK:\n" + Requirement.GetDebugText(unitInfo.levels[0].requirements);
        }

        // Whichever branch ran, the next-level button ends hidden and the label ends empty before
        // Commit pushes it to the mesh.
        nextLevelButton.gameObject.SetActive(false);
        requirementsLabel.text = string.Empty;
        requirementsLabel.Commit();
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
        // empty culling mask, and every model child moves to the Hidden layer.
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
            foreach (var t in attackable.transform.parent.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = layer;
        }

        return base.ProcessClose();
    }

    public IEnumerator UpdatePos()
    {
        while (true)
        {
            float aspect = Screen.height / (float)Screen.width;

            // The field of view grows by 80 degrees per unit of height-over-width above 16:9: a
            // 4:3 screen (0.75) adds 0.1875 × 80 = 15 degrees.
            itemCam.fieldOfView = startFoV + (aspect - startAsp) * 80;

            // Spin shrinks by 4% per frame, leaving about 9% after 60 frames; the camera orbits
            // modelHolder about world up, so the model appears to turn.
            modelRotateSpeed *= 0.96f;
            itemCam.transform.RotateAround(modelHolder.position, Vector3.up, modelRotateSpeed * Time.deltaTime);

            yield return null;
        }
    }
}
