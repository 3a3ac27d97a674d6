/*
 * Lists the defences of one category as scrollable panels with live 3D previews. ProcessOpen
 * stores the parameters and builds the placeable list, filtered by category and sorted by order.
 * ShowWindow then draws one panel per entry, either locked or active, and moves a matching cached
 * model into each panel. Previews render through a small pool of item cameras. Update hands these
 * cameras to the unlocked panels from the current start index onward, and only once AnimateIn has
 * set isModelsReady. On close, the borrowed models go back to the editor cache holder.
 * FinaliseDestroy takes the cameras back from the panels before base destruction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data.Codex;
using UnityEngine;

public class DefenceBuildSelectItemMenuParams : Window2Params
{
    public PlaceableInfo.Category category;
}

public class DefenceBuildSelectItemMenu : Window2
{
    public InputElement closeButton;
    public InputElement backButton;

    public Transform panelHolder;

    private DefenceBuildSelectItemMenuParams param;
    /// <summary>
    /// Filled in ProcessOpen and read by DrawPlaceables, so ProcessOpen must run before ShowWindow.
    /// </summary>
    private List<PlaceableInfo> placeables;
    /// <summary>
    /// Models taken from GameSceneManager's editor cache. ProcessClose returns each of them to
    /// editorCacheHolder.
    /// </summary>
    private readonly List<Placeable> placeableModels = new List<Placeable>();
    public GameObject panelPrefab;
    public GameObject panelLockedPrefab;
    public Material silhouette;

    /// <summary>
    /// Fixed pool of preview cameras. Camera i renders panels moved onto the layer named "MenuItem"
    /// plus i.
    /// </summary>
    public List<Camera> itemCameras = new List<Camera>();

    public Transform rootUI;
    public ScrollArea scrollArea;
    public GameObject itemContainer;

    /// <summary>
    /// Panels in the same order as placeables. Update scans them by position to choose which ones
    /// get cameras.
    /// </summary>
    private readonly List<DefenceBuildingPanel> panelList = new List<DefenceBuildingPanel>();
    private bool isModelsReady;
    /// <summary>
    /// Starts at -1 so the first Update after isModelsReady always assigns cameras, since the
    /// computed start index is never negative.
    /// </summary>
    private int curStartPanelCamIndex = -1;

    protected override void Enable()
    {
        closeButton.inputAction += HandleinputAction;
        backButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;
    }

    protected override void Disable()
    {
        closeButton.inputAction -= HandleinputAction;
        backButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
    }

    /// <summary>
    /// Unlike the category menu, this check does not look at hintArrow.isEnabled: any non-null
    /// target other than the pressed element blocks the action.
    /// </summary>
    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        // check if it is blocked by hint arrow
        if (GlobalAssetManager.GetInstance().hintArrow.targetInput != null &&
            GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
            return;

        if (action == InputElement.InputAction.Release)
        {
            if (element == closeButton)
            {
                CloseSelf();
            }
            else if (element == backButton)
            {
                // Back opens the category menu through the CORE window manager rather than calling
                // CloseSelf.
                WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindow<DefenceBuildSelectCategoryMenu>();
            }
        }
    }

    /// <summary>
    /// Lays panels along x starting at 5.7 with a 60-unit step, so the third panel sits at 125.7.
    /// After three panels xPos is 185.7, and that value is handed to PostPopulateX as the scroll
    /// extent.
    /// </summary>
    protected void DrawPlaceables()
    {
        var xPos = 5.7f;
        var modelPos = Vector3.zero;
        var curItemCamId = 0;
        itemContainer.layer = GetScrollingLayer();

        placeables.ForEach(delegate(PlaceableInfo placeableInfo)
        {
            // A panel is locked when the user lacks the level-0 requirements. In LOCATION edit
            // mode every panel is shown unlocked.
            var isLocked = !Requirement.HasRequirements(ClientManager.client.userData,
                placeableInfo.levels[0].requirements) &&
                           GameSceneSettings.editInfoMode != EditInfoMode.LOCATION;
            GameObject panelHolderObj;
            Transform modelHolder;
            DefenceBuildingPanel panel;

            // create panel object
            if (isLocked)
            {
                panelHolderObj =
                    Instantiate(panelLockedPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                panel = panelHolderObj.GetComponent<DefenceBuildingPanel>();
                panel.SetPlaceableInfo(placeableInfo);
            }
            else
            {
                panelHolderObj =
                    Instantiate(panelPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                // The active prefab's component is fetched as DefenceBuildingPanel_Active so the
                // tutorial branch can cast back to it and reach infoButton.
                panel = panelHolderObj.GetComponent<DefenceBuildingPanel_Active>();
                panel.SetPlaceableInfo(placeableInfo);

                if (placeableInfo.type == PlaceableInfo.Type.LogWall && GameSceneManager.instance.IsInTutorial())
                    GlobalAssetManager.GetInstance().ShowHintArrow(
                        (panel as DefenceBuildingPanel_Active).infoButton,
                        HintArrow.DELAY,
                        (panel as DefenceBuildingPanel_Active).infoButton.transform, HintArrow.Rotation.LEFT,
                        new Vector3(-9f, -50f, -1f), Vector3.one, Vector3.one);
            }

            modelHolder = panel.modelHolder;

            panelHolderObj.transform.parent = itemContainer.transform;
            panelHolderObj.transform.localPosition = new Vector3(xPos, 0f, 0f);
            panelHolderObj.transform.localScale = Vector3.one;
            // The panel and all its children, inactive ones included, take the scrolling layer so
            // the scrolling UI camera draws them.
            foreach (var trans in panelHolderObj.GetComponentsInChildren<Transform>(true))
                trans.gameObject.layer = itemContainer.layer;

            // retrieve placeable model
            var retPlaceable = GameSceneManager.instance.editorPlaceableModelCacheList.Find(delegate(Placeable obj)
            {
                return obj.id == placeableInfo.type;
            });
            Debug.Log("---placeableInfo:" + placeableInfo.name + ", placeable:" + retPlaceable);

            if (retPlaceable != null)
            {
                retPlaceable.targetObject.SetActive(true);
                // The model is refreshed to the highest level available before it is shown.
                retPlaceable.definition.RefreshLevel(placeableInfo.GetMaxAvailableLevel());
                var attackable = retPlaceable.GetComponent<Attackable>();

                placeableModels.Add(retPlaceable);
                attackable.ActivateForEditor();

                // The model is parented into the panel's modelHolder at the local origin with no
                // rotation, so it moves with the panel as it scrolls.
                retPlaceable.targetObject.transform.parent = modelHolder;
                retPlaceable.targetObject.transform.localPosition = modelPos;
                retPlaceable.targetObject.transform.localRotation = Quaternion.identity;

                panel.InitPreviewSmall(uiCamera, retPlaceable.GetComponentInChildren<PlaceablePreviewSmall>());
            }

            panelList.Add(panel);

            xPos += 60f;
            curItemCamId++;
        });

        scrollArea.PostPopulateX(xPos);
    }


    protected override IEnumerator ProcessOpen(Window2Params parameters)
    {
        param = parameters as DefenceBuildSelectItemMenuParams;
        placeables = GameSceneManager.instance.editorPlaceableStateList.FindAll(obj => obj.category == param.category);
        placeables.Sort((p1, p2) => p1.order.CompareTo(p2.order));

        OnOpenComplete();
        yield break;
    }


    /// <summary>
    /// Scrolling is switched off during the 0.3 s slide in from 10 units to the right. iTween calls
    /// OnAnimateInComplete on this gameObject, which switches scrolling back on. Setting
    /// isModelsReady here lets Update start assigning cameras.
    /// </summary>
    protected override void AnimateIn(float len)
    {
        scrollArea.enabled = false;
        isModelsReady = true;

        var startPos = mainUI.transform.position;
        startPos.x += 10f;

        iTween.MoveFrom(mainUI, iTween.Hash(
            "time", 0.3f,
            "position", startPos,
            "easetype", iTween.EaseType.easeOutQuart,
            "oncomplete", "OnAnimateInComplete",
            "oncompletetarget", gameObject));
    }


    protected override void OnAnimateInComplete()
    {
        scrollArea.enabled = true;
    }


    public override void ShowWindow()
    {
        base.ShowWindow();

        // Panels are drawn after the base ShowWindow.
        DrawPlaceables();

        // add camera into the main list to be scroll disabled
        foreach (var cam in itemCameras)
        {
            // Registered as auxiliary cameras and placed 0.2 above the scrolling camera's depth so
            // the previews draw over the scrolling UI.
            auxiliaryCameras.Add(cam);
            cam.depth = uiScrollingCamera.depth + 0.2f;
        }
    }


    private void Update()
    {
        if (!isModelsReady) return;

        // create a range view to capture
        var startPanelIndex = 0;

        for (startPanelIndex = 0; startPanelIndex < panelList.Count; startPanelIndex++)
        {
            var panel = panelList[startPanelIndex];
            // The scan stops at the first panel for which the container's x minus the panel's x is
            // above -40. With the container at 0 and the first panel at 5.7, the value is -5.7, so
            // the start index is 0. If no panel qualifies, the index equals panelList.Count and no
            // cameras are assigned.
            var xPos = itemContainer.transform.localPosition.x - panel.transform.localPosition.x;

            if (xPos > -40f)
                break;
        }

        // Cameras are reassigned only when the start index changes. Both indices advance together,
        // so at most itemCameras.Count panels from the start are considered. A locked panel is
        // skipped and its camera index stays unused for that pass.
        if (curStartPanelCamIndex != startPanelIndex)
            for (int panelIndex = 0, listIndex = startPanelIndex;
                 listIndex < panelList.Count && panelIndex < itemCameras.Count;
                 panelIndex++, listIndex++)
            {
                var panel = panelList[listIndex];
                if (!panel.isLocked)
                    SetCamToPanel(panel, panelIndex);
            }

        curStartPanelCamIndex = startPanelIndex;
    }

    /// <summary>
    /// Moves the panel's model onto the layer "MenuItem" plus camIndex and matches the camera's
    /// field of view to the small preview. The camera is then parented at the preview's transform
    /// with an identity local transform and handed to the panel. The panel light, if any, copies
    /// the camera's culling mask so it lights the same layer.
    /// </summary>
    private void SetCamToPanel(DefenceBuildingPanel panel, int camIndex)
    {
        var cam = itemCameras[camIndex];
        var previewSmall = panel.placeablePreviewSmall;

        // apply camera to model in the panel
        var targetLayer = LayerMask.NameToLayer("MenuItem" + camIndex);

        foreach (var trans in panel.modelHolder.GetComponentsInChildren<Transform>(true))
            trans.gameObject.layer = targetLayer;

        // The preview's field of view is recorded on the panel as its starting value before the
        // camera copies it.
        panel.startFoV = previewSmall.fieldOfView;

        cam.gameObject.SetActive(true);
        cam.fieldOfView = previewSmall.fieldOfView;
        cam.transform.parent = previewSmall.transform;
        cam.transform.localPosition = Vector3.zero;
        cam.transform.localRotation = Quaternion.identity;
        cam.transform.localScale = Vector3.one;

        panel.SetItemCam(this, cam);

        if (panel.light != null)
        {
            panel.light.gameObject.SetActive(true);
            panel.light.cullingMask = cam.cullingMask;
        }
    }


    /// <summary>
    /// Each borrowed model is cleared through its Attackable when it has one, reparented to
    /// editorCacheHolder and deactivated so the cache can lend it out again.
    /// </summary>
    protected override IEnumerator ProcessClose()
    {
        // deactivate models
        placeableModels.ForEach(delegate(Placeable obj)
        {
            var attackable = obj.GetComponent<Attackable>();
            if (attackable != null)
                attackable.ClearUp(false);

            obj.targetObject.transform.parent = GameSceneManager.instance.editorCacheHolder;
            obj.targetObject.SetActive(false);
        });

        return base.ProcessClose();
    }


    /// <summary>
    /// Cameras are reparented back to this window before base destruction. Only unlocked panels
    /// have their light switched off.
    /// </summary>
    public override void FinaliseDestroy()
    {
        // retrieve camera into panel, and let panel itself to deactivate
        foreach (var cam in itemCameras) cam.transform.parent = transform;

        foreach (var panel in panelList)
            if (!panel.isLocked)
                panel.light.gameObject.SetActive(false);

        base.FinaliseDestroy();
    }
}
