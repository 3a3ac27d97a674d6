/*
 * Drives the section editor's on-screen controls. OnEnable subscribes every button to one handler,
 * HandleinputAction, which acts on DOWN for held view rotation and zoom and on UP for everything
 * else. It passes edits to editorInput and scene changes to GameSceneManager. Init sets the
 * remembered visibility flags, so that opening a window can hide the controls and
 * HandleOnAllWindowsClosed can put them back. prevPlaceableInfoVis carries the placeable-info
 * panel state across those hide and restore cycles, and a coroutine fades the lower message label
 * in and, optionally, back out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class EditorUI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so each new EditorUI overwrites the previous reference.
    /// </summary>
    public static EditorUI instance {get;private set;}
    
    public Camera uiCamera;
    
    public InputElement addButton;
    
    public InputElement viewRotateLeftButton;
    public InputElement viewRotateRightButton;

    public InputElement rotateLeftButton;
    public InputElement rotateRightButton;
    
    public InputElement zoomInButton;
    public InputElement zoomOutButton;
	
    public InputElement duplicateButton;
	
    public InputElement deleteButton;
	
	public InputElement infoButton;

    public InputElement closeButton;
    
    public InputElement editButton;
    public InputElement testButton;
    public InputElement attackButton;
    
    public GameObject creditInfo;
    public GeekSprite creditBar;

    public GameObject placeableInfo;
    
    public GameObject topFadeBar;
    
    public InputElement scrollBackground;
    
    public tk2dTextMesh creditsAmountLabel;

    public Transform hintHolder;

    /// <summary>
    /// Remembered visibility flags. Init changes them, and HandleOnAllWindowsClosed reads the test
    /// and add flags to restore those buttons after windows close.
    /// </summary>
    private bool isTestButtonVis = true;
    private bool isCreditVis = true;
    private bool isAddButtonVis = true;
    private bool isSaveEnabled;

    /// <summary>
    /// Written only by ChangeMode. While a hint setup is active, a request for PAN leaves it
    /// unchanged.
    /// </summary>
    public SectionEditorMode mode {get;private set;}
    
    private WindowManager2 windowManager;

    /// <summary>
    /// Panel visibility saved before the panel is hidden, so a later restore can put it back as it
    /// was.
    /// </summary>
    private bool prevPlaceableInfoVis;

    public tk2dTextMesh lowerGameMessageLabel;
    
    /// <summary>
    /// While true, HandleinputAction ignores every button press. Only UnhintDrag clears it.
    /// </summary>
    private bool isHintDrag;

    /// <summary>
    /// Defaults to false and is set only by Init for a section the player does not own.
    /// </summary>
    private bool isAttackButtonVis;
    
    /// <summary>
    /// Counts close presses in the tutorial made before the mandatory buildings exist. The reminder
    /// dialogue appears only for counts 0, 1 and 2.
    /// </summary>
    private int tutorialExitTryCount;
    
    public EditorInput editorInput;

    void Awake()
    {
        EditorUI.instance = this;
        // Both stay hidden until RefreshLowerMessage or Init shows them.
        lowerGameMessageLabel.gameObject.SetActive(false);
        attackButton.gameObject.SetActive(false);
    }

    void Start()
    {
        // Hides the panel and records false in prevPlaceableInfoVis.
        ToggleBuildingInfo(false);

        if (GameSceneManager.instance.IsInTutorial())
        {
            // When the player confirms the dialogue, HintBuild points the hint arrow at the add
            // button.
            DialogueManager.ShowDialogue("E_1", "OK", ScaleAlignment.CENTER, HintBuild);
        }

        // The same condition is checked again in ToggleBottomUI and HandleOnAllWindowsClosed. The
        // edit button exists only in EDIT mode with LOCATION info.
        editButton.gameObject.SetActive(GameSceneManager.instance.mode == EditorMode.EDIT && GameSceneManager.instance.editInfoMode == EditInfoMode.LOCATION);
    }
    
    private void HintBuild()
    {
        GlobalAssetManager.GetInstance().ShowHintArrow(addButton, addButton.transform, HintArrow.Rotation.RIGHT);
    }
    
    public void HintDrag()
    {
        // Setting this first blocks all button input until UnhintDrag is called.
        isHintDrag = true;
        if (editorInput.GetSelected() != null)
        {
            Transform spawnLoc = editorInput.GetSelected().GetComponentInChildren<Attackable>().itemSpawnLocation;
            // The arrow target is a child of the selected placeable's item spawn point, at zero
            // offset and 0.2 scale, so the downward arrow follows the placeable.
            GameObject go = new GameObject("TempHintHolder");
            go.transform.parent = spawnLoc;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one * 0.2f;
            GlobalAssetManager.GetInstance().ShowHintArrow(addButton, go.transform, HintArrow.Rotation.DOWN);
        }
        ToggleBuildingInfo(false);
        // Uses the one-argument overload, so the message has no timeout and stays fully visible.
        RefreshLowerMessage("HOLD FINGER ON WALL AND DRAG");
    }
    
    public void UnhintDrag()
    {
        isHintDrag = false;
        GlobalAssetManager.GetInstance().HideHintArrow();
    }
    
    void OnEnable()
    {
        // Every button shares one handler, so OnDisable must remove exactly this same set.
        addButton.inputAction += HandleinputAction;
        viewRotateLeftButton.inputAction += HandleinputAction;
        viewRotateRightButton.inputAction += HandleinputAction;
        rotateLeftButton.inputAction += HandleinputAction;
        rotateRightButton.inputAction += HandleinputAction;
        zoomInButton.inputAction += HandleinputAction;
        zoomOutButton.inputAction += HandleinputAction;
        duplicateButton.inputAction += HandleinputAction;
        deleteButton.inputAction += HandleinputAction;
		infoButton.inputAction += HandleinputAction;
        scrollBackground.inputAction += HandleinputAction;
        closeButton.inputAction += HandleinputAction;
		editButton.inputAction += HandleinputAction;
        testButton.inputAction += HandleinputAction;
        attackButton.inputAction += HandleinputAction;

        WindowManager2.GetInstance().OnWindowOpen += HandleOnWindowOpen;
        WindowManager2.GetInstance().OnAllWindowsClosed += HandleOnAllWindowsClosed;
        
        // Cached so that OnDisable unsubscribes the window events through this instance.
        windowManager = WindowManager2.GetInstance(WindowManagerType.CORE);
  
        if (GameSceneManager.instance.credits != null)
        {
            GameSceneManager.instance.credits.onUpdateAmount += HandleonUpdateAmount;
        }
        
        if (GameSceneManager.instance.credits != null)
        {
            // Draws the bar and label once at enable time. The handler ignores its arguments, so
            // the 0 and false passed here have no effect.
            HandleonUpdateAmount(0, GameSceneManager.instance.credits.GetAmount(), false);
        }
    }
    
    private void HandleonUpdateAmount(int oldAmount, int newAmount, bool isInstant)
    {
        // Reads the remaining and default amounts directly and ignores the event arguments. For
        // example, 50 remaining of a default of 200 gives a scale of 0.25, a bar scaleX of 128.25
        // and the label "50/200". A default of 0 gives infinity or NaN, because the division is in
        // floats.
        float scale = (float)GameSceneManager.instance.credits.GetRemainingAmount() / (float)GameSceneManager.instance.credits.defaultAmount;
        creditBar.config.scaleX = 513 * scale;
        creditBar.RegenerateMesh();
        creditsAmountLabel.text = GameSceneManager.instance.credits.GetRemainingAmount() + "/" + GameSceneManager.instance.credits.defaultAmount;
        creditsAmountLabel.Commit();
    }

    void OnDisable()
    {
        addButton.inputAction -= HandleinputAction;
        viewRotateLeftButton.inputAction -= HandleinputAction;
        viewRotateRightButton.inputAction -= HandleinputAction;
        rotateLeftButton.inputAction -= HandleinputAction;
        rotateRightButton.inputAction -= HandleinputAction;
        zoomInButton.inputAction -= HandleinputAction;
        zoomOutButton.inputAction -= HandleinputAction;
        duplicateButton.inputAction -= HandleinputAction;
        deleteButton.inputAction -= HandleinputAction;
		infoButton.inputAction -= HandleinputAction;
        scrollBackground.inputAction -= HandleinputAction;
        closeButton.inputAction -= HandleinputAction;
		editButton.inputAction -= HandleinputAction;
        testButton.inputAction -= HandleinputAction;
        attackButton.inputAction -= HandleinputAction;
        
        windowManager.OnWindowOpen -= HandleOnWindowOpen;
        windowManager.OnAllWindowsClosed -= HandleOnAllWindowsClosed;
        
        if (GameSceneManager.instance.credits != null) GameSceneManager.instance.credits.onUpdateAmount -= HandleonUpdateAmount;

    }

    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        // Three guards apply: any open window, an active hint arrow on this element, or a pending
        // drag hint each stop the press from being handled.
        if (WindowManager2.GetInstance().currentWindow != null)
        {
            return;
        }

        if (GlobalAssetManager.GetInstance().hintArrow.IsActive(element))
        {
            return;
        }
        
        if (isHintDrag)
        {
            return;
        }

        // Cancels input on every camera input handler tagged MainCamera before the press is acted
        // on, so the touch is not also treated as a camera gesture.
        GlobalCameraInputHandler.FindAll(cam => cam.CompareTag("MainCamera")).ForEach(cam => cam.CancelInputs());

        if (action == InputElement.InputAction.DOWN)
        {
            if (element == viewRotateLeftButton)
            {
                // Left view rotation passes +1 and right passes -1. Zoom in passes +1 and zoom out
                // -1. These continue until the UP branch stops them.
                editorInput.RotateView(1.0f);
            }
            else if (element == viewRotateRightButton)
            {
                editorInput.RotateView(-1.0f);
            }
            else if (element == zoomInButton)
            {
                editorInput.ZoomView(1.0f);
            }
            else if (element == zoomOutButton)
            {
                editorInput.ZoomView(-1.0f);
            }
        }
        else if (action == InputElement.InputAction.UP)
        {
            // Releasing any button, not just the one pressed, stops both continuous view rotation
            // and zoom.
            editorInput.StopRotateView();
            editorInput.StopZoomView();

            if (element == rotateLeftButton)
            {
                // Left rotates the selection by -1 and right by +1. ResetBuildingInfo then
                // restores the panel buttons' scale, and GameSceneManager is notified.
                editorInput.RotateSelected(-1);
                ResetBuildingInfo();
                GameSceneManager.instance.OnEditorRotated();
            }
            else if (element == rotateRightButton)
            {
                editorInput.RotateSelected(1);
                ResetBuildingInfo();
                GameSceneManager.instance.OnEditorRotated();
            }
            else if (element == duplicateButton)
            {
                editorInput.DuplicateSelected();
                ResetBuildingInfo();
            }
            else if (element == deleteButton)
            {
                // The message reads the selected placeable's name, so a selection must exist here.
                // Only YES deletes it and hides the bottom UI, while NO just closes the alert.
                WindowManager2.GetInstance().OpenWindow<AlertMenu>(new AlertMenuParams()
                {
                    message = "Delete " + CodexDefences.instance.Get(editorInput.GetSelected().id).name + "?",
                    but1Text = "NO",
                    but2Func = () =>
                    {
                        editorInput.DeleteSelected();
                        ToggleBottomUI(false);
                    },
                    but2Text = "YES",
                });

                // Runs immediately after the alert opens, before the player answers it.
                ResetBuildingInfo();
            }
            else if (element == infoButton)
            {
                editorInput.OpenInfoWindow();
                ResetBuildingInfo();
            }
            else if (element == addButton)
            {
                WindowManager2.GetInstance().OpenWindow<DefenceBuildSelectCategoryMenu>();
            }
            else if (element == closeButton)
            {
                if (GameSceneManager.instance.IsInTutorial())
                {
                    // Only LogWall is mandatory. Each placed building of a listed type removes it,
                    // so placing one log wall empties the list and allows Exit.
                    List<PlaceableInfo.Type> tutorialMandatoryBuildingsList = new List<PlaceableInfo.Type>();
                    tutorialMandatoryBuildingsList.Add(PlaceableInfo.Type.LogWall);
                    foreach (Placeable placeable in GameSceneManager.instance.GetPlaceables())
                    {
                        if (tutorialMandatoryBuildingsList.Contains((placeable.definition as PlaceableDef).type))
                        {
                            tutorialMandatoryBuildingsList.Remove((placeable.definition as PlaceableDef).type);
                        }
                    }

                    if (tutorialMandatoryBuildingsList.Count == 0)
                    {
                        GameSceneManager.instance.Exit();
                    }
                    else
                    {
                        if (tutorialExitTryCount < 3)
                        {
                            DialogueManager.ShowDialogue("E_5", "OK", ScaleAlignment.CENTER, HintBuild);
                        }
                        tutorialExitTryCount++;
                    }
                }
                else
                {
                    GameSceneManager.instance.Exit();
                }
            }
            else if (element == editButton)
            {
                WindowManager2.GetInstance().OpenWindowOverlay<LocationEditMenu>(new LocationEditMenuParams()
                {
                    defence = GameSceneManager.instance.GetDefence(),
                    doFunc = GameSceneManager.instance.RecreateTerrain
                });
            }
            else if (element == testButton)
            {
                // Moves creditInfo and all its descendants, inactive ones included, onto the UI
                // layer. HandleOnAllWindowsClosed moves them back to GUI.
                Transform[] transforms = creditInfo.GetComponentsInChildren<Transform>(true);
                
                foreach(Transform t in transforms)
                {
                    t.gameObject.layer = LayerMask.NameToLayer("UI");
                }
                
                if (GameSceneManager.instance.editInfoMode == EditInfoMode.DEFENCE)
                {
                    // A PlayerPrefs flag makes the explanatory dialogue appear only on the first
                    // test in each info mode. After that the loadout opens directly, and other
                    // info modes change only the layers.
                    if (PlayerPrefs.GetInt("seenTestLevelInfo", 0) == 0)
                    {
                        PlayerPrefs.SetInt("seenTestLevelInfo", 1);
                        DialogueManager.ShowDialogue("M_TD", "OK", ScaleAlignment.CENTER, ShowLoadout);
                    }
                    else
                    {
                        ShowLoadout();
                    }
                }
                else if (GameSceneManager.instance.editInfoMode == EditInfoMode.GUILD_MEMBER)
                {
                    if (PlayerPrefs.GetInt("seenGuildMemberTest", 0) == 0)
                    {
                        PlayerPrefs.SetInt("seenGuildMemberTest", 1);
                        DialogueManager.ShowDialogue("M_TDG", "OK", ScaleAlignment.CENTER, ShowLoadout);
                    }
                    else
                    {
                        ShowLoadout();
                    }
                }
            }
            else if (element == attackButton)
            {
                // Switches the settings to GAME mode and sends one PvP attack request, built from
                // the scene settings and the player's data, through TryPlayGame.
                GameSceneSettings.mode = GameMode.GAME;
			        List<FreezerRequest> freezerRequests = new List<FreezerRequest>();
							freezerRequests.Add(new StartPvPAttackRequest(GameSceneSettings.defenceUserId,
                                                                              GameSceneSettings.defence.regionId,
                                                                              GameSettings.instance.buildSettings.bundleVersion,
                                                                              GameSceneSettings.pvpAttemptCount,
                                                                              GameSceneSettings.isRevenge,
                                                                              ClientManager.client.userData.resources.xpStatus.currentLevel.id,
                                                                              ClientManager.client.userData.profile.hero.CreateExternalDef()
                                                                              ));
            GameSceneSettings.TryPlayGame(freezerRequests);
            }
        }
    }
    
    /// <summary>
    /// canTest always applies. Only when the section is not the player's own are the add button and
    /// credit panel hidden and the attack button set from canAttack. Otherwise they keep their
    /// defaults of shown and hidden.
    /// </summary>
    public void Init(bool isOwn, bool canAttack, bool canTest)
    {
        isTestButtonVis = canTest;
        testButton.gameObject.SetActive(isTestButtonVis);
        
        if (!isOwn)
        {
            isAddButtonVis = false;
            addButton.gameObject.SetActive(isAddButtonVis);
            isCreditVis = false;
            creditInfo.SetActive(isCreditVis);

            isAttackButtonVis = canAttack;
            attackButton.gameObject.SetActive(isAttackButtonVis);
        }
    }
    
    private void ShowLoadout()
    {
        XPStatus xpStatus = ClientManager.client.userData.resources.xpStatus;
        // The loadout overlay opens only if the player's current level has at least one party or
        // item slot, and its attack callback plays the level. Otherwise the level starts at once.
        if (xpStatus.currentLevel.partySlots > 0 || xpStatus.currentLevel.itemSlots > 0)
        {
            WindowManager2.GetInstance().OpenWindowOverlay<LoadoutMenu>(new LoadoutMenuParams()
                {
                    attackFunc = () =>
                    {
                        GameSceneManager.instance.PlayLevel();
                    }
                });
        }
        else
        {
            GameSceneManager.instance.PlayLevel();
        }
    }

    private void OnOpenEditorWindow()
    {
        // Records the panel state before hiding so HandleOnAllWindowsClosed can restore it.
        prevPlaceableInfoVis = placeableInfo.activeInHierarchy;
        placeableInfo.SetActive(false);
        addButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(false);
        topFadeBar.gameObject.SetActive(false);
        testButton.gameObject.SetActive(false);
        editButton.gameObject.SetActive(false);
        viewRotateLeftButton.gameObject.SetActive(false);
        viewRotateRightButton.gameObject.SetActive(false);
        zoomInButton.gameObject.SetActive(false);
        zoomOutButton.gameObject.SetActive(false);
        attackButton.gameObject.SetActive(false);
    }

    private void HandleOnWindowOpen()
    {
        // Dialogue windows leave the editor controls visible, and every other window hides them.
        if (!(WindowManager2.GetInstance().currentWindow is DialogueMenu))
        {
            OnOpenEditorWindow();
        }
    }

    private void HandleOnAllWindowsClosed()
    {
        Transform[] transforms = creditInfo.GetComponentsInChildren<Transform>(true);
                
        foreach(Transform t in transforms)
        {
            t.gameObject.layer = LayerMask.NameToLayer("GUI");
        }
                
        // The close, view rotation and zoom buttons always come back. The top fade bar follows the
        // add button's flag.
        placeableInfo.SetActive(prevPlaceableInfoVis);
        addButton.gameObject.SetActive(isAddButtonVis);
        closeButton.gameObject.SetActive(true);
        topFadeBar.gameObject.SetActive(isAddButtonVis);
        testButton.gameObject.SetActive(isTestButtonVis);
        editButton.gameObject.SetActive(GameSceneManager.instance.mode == EditorMode.EDIT && GameSceneManager.instance.editInfoMode == EditInfoMode.LOCATION);
        viewRotateLeftButton.gameObject.SetActive(true);
        viewRotateRightButton.gameObject.SetActive(true);
        zoomInButton.gameObject.SetActive(true);
        zoomOutButton.gameObject.SetActive(true);
        attackButton.gameObject.SetActive(isAttackButtonVis);
    }

    private void ToggleBuildingInfo(bool vis)
    {
        // Stores the new state as the one to restore, then refreshes the delete button for the
        // current selection.
        if (placeableInfo != null)
        {
            placeableInfo.SetActive(vis);
            prevPlaceableInfoVis = vis;
        }

        CheckPlaceableInfoButtons();
    }

    private void ResetBuildingInfo()
    {
        // Each of these five buttons needs a DefaultButton component.
        infoButton.GetComponent<DefaultButton>().ResetScale();
        duplicateButton.GetComponent<DefaultButton>().ResetScale();
        rotateLeftButton.GetComponent<DefaultButton>().ResetScale();
        rotateRightButton.GetComponent<DefaultButton>().ResetScale();
        deleteButton.GetComponent<DefaultButton>().ResetScale();
    }
    
    public void ToggleBottomUI(bool isVis)
    {
        // Hiding saves activeSelf first, and showing restores that saved value rather than forcing
        // the panel on.
        if (!isVis)
        {
            prevPlaceableInfoVis = placeableInfo.activeSelf;
            placeableInfo.SetActive(false);
            
        }
        else
        {
            placeableInfo.SetActive(prevPlaceableInfoVis);
        }

        CheckPlaceableInfoButtons();

        addButton.gameObject.SetActive(isVis);
        closeButton.gameObject.SetActive(isVis);
        testButton.gameObject.SetActive(isVis);
        // The edit button ignores isVis and follows the mode condition. The zoom and attack
        // buttons are not touched here.
        editButton.gameObject.SetActive(GameSceneManager.instance.mode == EditorMode.EDIT && GameSceneManager.instance.editInfoMode == EditInfoMode.LOCATION);
        viewRotateLeftButton.gameObject.SetActive(isVis);
        viewRotateRightButton.gameObject.SetActive(isVis);

    }
    
    public void ToggleTopFade(bool isVis)
    {
        topFadeBar.gameObject.SetActive(isVis);
    }

    private void CheckPlaceableInfoButtons()
    {
        // With no selection, the delete button keeps its current state. Otherwise it is shown only
        // if the selected codex entry is user-removable.
        if (editorInput.GetSelected() != null)
        {
            deleteButton.gameObject.SetActive(editorInput.GetSelected().codex.isUserRemovable);
        }
    }
    
    public void ChangeMode(SectionEditorMode mode)
    {
        // While a hint setup is active, any mode except PAN is recorded, and the panel is left as
        // it is.
        if (GlobalAssetManager.GetInstance().currentHintSetup != null)
        {
            if (mode != SectionEditorMode.PAN)
            {
                this.mode = mode;
            }
            return;
        }
        
        this.mode = mode;
        
        // PAN hides the building panel, and the two placeable modes show it. Any other mode only
        // updates the stored value.
        switch (mode)
        {
            case SectionEditorMode.PAN:
            ToggleBuildingInfo(false);
            
            break;
            
            case SectionEditorMode.PLACEABLE_MOVING:
            case SectionEditorMode.PLACEABLE_SELECTED:
            
            ToggleBuildingInfo(true);
            break;
        }
    }
    
    public void HideLowerMessage()
    {
        lowerGameMessageLabel.gameObject.SetActive(false);
    }
    
    public void RefreshLowerMessage(string label)
    {
        // A length of -1 skips the fade-out, so the message stays until HideLowerMessage.
        RefreshLowerMessage(label, -1.0f);
    }
    
    public void RefreshLowerMessage(string label, float length)
    {
        lowerGameMessageLabel.gameObject.SetActive(true);
        lowerGameMessageLabel.text = label;
        Color c = lowerGameMessageLabel.color;
        // Starts fully transparent so the FadeIn coroutine can raise the alpha from zero.
        c.a = 0.0f;
        lowerGameMessageLabel.color = c;
        lowerGameMessageLabel.Commit();
        StartCoroutine(FadeIn(length));
    }
    
    public IEnumerator FadeIn(float length)
    {
        float alpha = 0.0f;
        while (alpha < 1.0f)
        {
            // Alpha rises by 3 × deltaTime each frame, so a full fade takes about a third of a
            // second at any frame rate. At 30 fps that is +0.1 per frame over 10 frames. The last
            // step can push alpha above 1.
            alpha += 0.1f * (Time.deltaTime * 30.0f);
            Color col = lowerGameMessageLabel.color;
            col.a = alpha;
            lowerGameMessageLabel.color = col;
            lowerGameMessageLabel.Commit();
            
            yield return null;
        }

        // Only a positive length waits that many seconds and then fades out at the same rate.
        if (length > 0)
        {
            yield return new WaitForSeconds(length);
           
            while (alpha > 0.0f)
            {
                alpha -= 0.1f * (Time.deltaTime * 30.0f);
                Color col = lowerGameMessageLabel.color;
                col.a = alpha;
                lowerGameMessageLabel.color = col;
                lowerGameMessageLabel.Commit();
                
                yield return null;
            }
        }
    }
}
