/*
 * Drives the village editor's on-screen controls and its orbiting camera. Every button press
 * arrives at one handler, HandleinputAction, which is subscribed in OnEnable and removed in
 * OnDisable. That handler ignores input while a window is open, or while a hint arrow points at
 * another element. Pressing a view button starts rotation or zoom, and releasing stops them and
 * runs the button's action. Opening a village window hides the HUD through OnOpenVillageWindow,
 * and the window manager's all-windows-closed event restores it. Update eases the camera's orbit
 * speed toward its target each frame, and ChangeMode shows building info while a placeable is
 * selected or moving.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client.Data.Codex;
using Client;

public class VillageEditorUI : MonoBehaviour
{
	public enum ButtonType
	{
		INFO,
		ROTATE_LEFT,
		ROTATE_RIGHT,
		HERO_EDIT,
		INVENTORY,
		SMITH
	}
	
	/// <summary>
	/// Set only by ChangeMode, which also decides whether building info is visible.
	/// </summary>
	public SectionEditorMode mode
	{
		get;
		private set;
	}

	public InputElement addButton;
	public InputElement buildingsListButton;
	public GameObject buildingButtonsHolder;
	public VillageIconButton infoButton;
	public VillageIconButton itemRotateLeftButton;
	public VillageIconButton itemRotateRightButton;
	public VillageIconButton buildingSpecialButton;
	public InputElement viewRotateLeftButton;
	public InputElement viewRotateRightButton;
	public InputElement zoomInButton;
	public InputElement zoomOutButton;
	public InputElement closeButton;
	public InputElement mailButton;
	public GameObject mailNotification;
	public InputElement chatButton;
	public InputElement settingsButton;

	public GameObject buildingInfo;
	public TopInfo topInfo;

	public InputElement scrollBackground;

	private bool isSaveEnabled = false;

	public GameObject topFadeBar;
	public Transform centreLoc;

	/// <summary>
	/// Whether building info was active when a village window opened, so HandleOnAllWindowsClosed
	/// can put it back.
	/// </summary>
	private bool prevBuildingInfoVis;

	private WindowManager2 windowManager;
	private List<VillageIconButton> villageIconButtonList = new List<VillageIconButton>();

	private VillageBuilding selectedVillageBuilding;

	public VillageTerrain villageTerrain;
	public VillageEditorInput villageEditorInput;

	public GameObject testInstWindow;

	/// <summary>
	/// RotateView and StopRotateView set targetRotationSpeed, and Update eases rotationSpeed toward
	/// it.
	/// </summary>
	private float targetRotationSpeed;
	private float rotationSpeed;
	private float targetCamRot;
	private float camRot;
	[HideInInspector]
	public bool isRotating;

	/// <summary>
	/// Units the camera moves along its forward axis each frame while isZooming; +1 moves toward
	/// the view and -1 away from it.
	/// </summary>
	private float pinchZoomRate = 0;
	private bool isZooming = false;

	public Camera cam;
	
	//--------------------------------------------------------------
	
	void Start()
	{
		// Building info starts hidden until ChangeMode selects a placeable.
		ToggleBuildingInfo(false);
		
		// Puts every child of the top info bar, including inactive ones, on the "GUI" layer.
		int guiLayerNum = LayerMask.NameToLayer("GUI");
		foreach (Transform t in topInfo.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = guiLayerNum;
		}
		
		mailNotification.SetActive(false);

		// The top bar, mail and chat buttons appear only when the village is not empty.
		topInfo.gameObject.SetActive(!ClientManager.client.userData.village.IsEmpty());
		mailButton.gameObject.SetActive(!ClientManager.client.userData.village.IsEmpty());
		chatButton.gameObject.SetActive(!ClientManager.client.userData.village.IsEmpty());
		// The building list shows for a non-empty village once the headquarters is above level 0,
		// or while gold covers the Gold cost at index 1 of the headquarters levels. For example,
		// at level 0 with a cost of 400, 500 gold shows it and 300 gold hides it.
		buildingsListButton.gameObject.SetActive(!ClientManager.client.userData.village.IsEmpty() && (ClientManager.client.userData.village.GetHeadquarters().level > 0 || ClientManager.client.userData.resources.gold.GetAmount() >= ClientManager.client.userData.village.GetHeadquarters().GetInfo().levels[1].costs.Find(obj => obj.type == Cost.Type.Gold).amount));
	}
	
	//--------------------------------------------------------------
	
	public void OpenTempWindow()
	{

	}

	//--------------------------------------------------------------
	
	void OnEnable()
	{
		addButton.inputAction += HandleinputAction;
		buildingsListButton.inputAction += HandleinputAction;
		viewRotateLeftButton.inputAction += HandleinputAction;
		viewRotateRightButton.inputAction += HandleinputAction;
		zoomInButton.inputAction += HandleinputAction;
		zoomOutButton.inputAction += HandleinputAction;
		infoButton.inputElement.inputAction += HandleinputAction;
		itemRotateLeftButton.inputElement.inputAction += HandleinputAction;
		itemRotateRightButton.inputElement.inputAction += HandleinputAction;
		mailButton.inputAction += HandleinputAction;
		chatButton.inputAction += HandleinputAction;
		settingsButton.inputAction += HandleinputAction;
		buildingSpecialButton.inputElement.inputAction += HandleinputAction;
		scrollBackground.inputAction += HandleinputAction;
		closeButton.inputAction += HandleinputAction;
		ClientManager.client.userData.village.OnUpdated += HandleOnVillageUpdated;
		ClientManager.client.User.onNewMail += HandleOnNewMail;
		// The instance is cached so that OnDisable unsubscribes from the same manager.
		WindowManager2.GetInstance().OnAllWindowsClosed += HandleOnAllWindowsClosed;
		windowManager = WindowManager2.GetInstance();
	}
	
	//--------------------------------------------------------------
	
	void OnDisable()
	{
		addButton.inputAction -= HandleinputAction;
		buildingsListButton.inputAction -= HandleinputAction;
		viewRotateLeftButton.inputAction -= HandleinputAction;
		viewRotateRightButton.inputAction -= HandleinputAction;
		zoomInButton.inputAction -= HandleinputAction;
		zoomOutButton.inputAction -= HandleinputAction;
		infoButton.inputElement.inputAction -= HandleinputAction;
		itemRotateLeftButton.inputElement.inputAction -= HandleinputAction;
		itemRotateRightButton.inputElement.inputAction -= HandleinputAction;
		mailButton.inputAction -= HandleinputAction;
		chatButton.inputAction -= HandleinputAction;
		settingsButton.inputAction -= HandleinputAction;
		buildingSpecialButton.inputElement.inputAction -= HandleinputAction;
		scrollBackground.inputAction -= HandleinputAction;
		closeButton.inputAction -= HandleinputAction;
		ClientManager.client.userData.village.OnUpdated -= HandleOnVillageUpdated;
		ClientManager.client.User.onNewMail -= HandleOnNewMail;
		windowManager.OnAllWindowsClosed -= HandleOnAllWindowsClosed;
	}
	
	//--------------------------------------------------------------
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, global::IInput input)
	{
		// No editor button reacts while any window is open in the default window manager.
		if (WindowManager2.GetInstance().currentWindow != null)
			return;
		
		// While a hint arrow targets an element, only that element and the two view-rotate buttons
		// respond.
		if (element != viewRotateLeftButton && 
		    element != viewRotateRightButton &&
		    GlobalAssetManager.GetInstance().hintArrow.targetInput != null &&
		    GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
		{
			return;
		}
        // View rotation and zoom last from press to release; every other action fires on release.
        if (action == InputElement.InputAction.DOWN)
        {
            if (element == viewRotateLeftButton)
            {
                // Left orbits with a positive direction and right with a negative one, giving
                // target speeds of +3 and -3.
                RotateView(1);
            }
            else if (element == viewRotateRightButton)
            {
                RotateView(-1);
            }
            else if (element == zoomInButton)
            {
                ZoomView(1);
            }
            else if (element == zoomOutButton)
            {
                ZoomView(-1);
            }
        }
        else if (action == InputElement.InputAction.UP)
        {
			// Any release ends rotation and zoom, whichever element it came from.
			StopRotateView();
			StopZoomView();
			
			if (element == itemRotateLeftButton.inputElement)
			{
				// Item rotation uses the opposite signs to the view buttons: left is -1 and right
				// is +1.
				villageEditorInput.RotateSelected(-1);
			}
			else if (element == itemRotateRightButton.inputElement)
			{
				villageEditorInput.RotateSelected(1);
			}
			else if (element == buildingsListButton)
			{
				WindowManager2.GetInstance().OpenWindow<VillageBuildingListMenu>(
					new VillageBuildingListMenuParams());
				// Hides the HUD; it returns when the window manager reports all windows closed.
				OnOpenVillageWindow();
			}
			else if (element == infoButton.inputElement)
			{
				
			}
			else if (element == mailButton)
			{
				// The marker is cleared when mail opens, and HandleOnNewMail sets it again when
				// new mail arrives.
				mailNotification.SetActive(false);
				// Mail opens in the CORE window manager, and unlike the building list and add
				// menus, mail, chat and settings do not hide the HUD.
				WindowManager2.GetInstance(WindowManagerType.CORE)
					.OpenWindow<MailMenu>();
			}
			else if (element == chatButton)
			{
				WindowManager2.GetInstance().OpenChat();
			}
			else if (element == settingsButton)
			{
				WindowManager2.GetInstance().OpenWindow<OptionsMenu>();
			}
			else if (element == buildingSpecialButton.inputElement)
			{
				OpenSpecialWindow();
			}
			else if (element == addButton)
			{
				GlobalAssetManager.GetInstance().HideHintArrow();
				WindowManager2.GetInstance().OpenWindow<VillageSelectCategoryMenu>();
				OnOpenVillageWindow();
			}
			else if (element == closeButton)
			{
				GlobalAssetManager.GetInstance().HideHintArrow();
				SceneLoader.GetInstance().LoadScene("Map");
			}
			
			// Every release, whether or not it matched a button, cancels all inputs in
			// GlobalCameraInputHandler.
			GlobalCameraInputHandler.CancelAllInputs();
		}
	}
	
	//--------------------------------------------------------------
	
	public void RotateView(float dir)
	{
		// A dir of 1 gives a target of 3 and -1 gives -3. Update eases rotationSpeed toward it and
		// orbits that many degrees per frame.
		targetRotationSpeed = dir * 3f;
		isRotating = true;
	}
	
	//--------------------------------------------------------------
	
	public void StopRotateView()
	{
		// Rotation eases back to zero in Update rather than stopping at once.
		targetRotationSpeed = 0;
		isRotating = false;
	}
	
	//--------------------------------------------------------------
	
	public void ZoomView(float dir)
	{
		pinchZoomRate = dir;
		isZooming = true;
	}
	
	//--------------------------------------------------------------
	
	public void StopZoomView()
	{
		pinchZoomRate = 0;
		isZooming = false;
	}
	
	//--------------------------------------------------------------
	
	private void HandleOnNewMail(int amount)
	{
		// The mail count is not read; any new mail shows the marker.
		mailNotification.SetActive(true);
	}
	
	//--------------------------------------------------------------
	
	void HandleOnVillageUpdated()
	{
		// Only the top bar follows village updates; the other buttons are set in Start and when
		// windows close.
		topInfo.gameObject.SetActive(!ClientManager.client.userData.village.IsEmpty());
	}
	
		//--------------------------------------------------------------
	
	public void OnOpenVillageWindow()
	{
		// Captured before hiding so the same state can be restored later.
		prevBuildingInfoVis = buildingInfo.activeInHierarchy;
		buildingInfo.SetActive(false);
		
		buildingsListButton.gameObject.SetActive(false);
		addButton.gameObject.SetActive(false);
		closeButton.gameObject.SetActive(false);
		mailButton.gameObject.SetActive(false);
		chatButton.gameObject.SetActive(false);
		viewRotateLeftButton.gameObject.SetActive(false);
		viewRotateRightButton.gameObject.SetActive(false);
	}

	//--------------------------------------------------------------
	
	private void HandleOnAllWindowsClosed()
	{
		OpenTempWindow();
		buildingInfo.SetActive(prevBuildingInfoVis);
		
		// Same rule as in Start: a non-empty village with the headquarters above level 0, or with
		// enough gold for its level-1 Gold cost.
		buildingsListButton.gameObject.SetActive(!ClientManager.client.userData.village.IsEmpty() && (ClientManager.client.userData.village.GetHeadquarters().level > 0 || ClientManager.client.userData.resources.gold.GetAmount() >= ClientManager.client.userData.village.GetHeadquarters().GetInfo().levels[1].costs.Find(obj => obj.type == Cost.Type.Gold).amount));
		addButton.gameObject.SetActive(true);
		closeButton.gameObject.SetActive(true);
		viewRotateLeftButton.gameObject.SetActive(true);
		viewRotateRightButton.gameObject.SetActive(true);
		// After windows close, mail and chat follow login state instead of the empty-village test
		// used in Start.
		mailButton.gameObject.SetActive(ClientManager.client.isLoggedIn);
		chatButton.gameObject.SetActive(ClientManager.client.isLoggedIn);
	}
	
	//--------------------------------------------------------------

	private void OpenSpecialWindow()
	{
		// Only definition ids 0 and 6 open a special window; any other id returns without hiding
		// the HUD.
		switch (selectedVillageBuilding.definition.id)
		{
			case 0:
				WindowManager2.GetInstance(WindowManagerType.CORE)
					.OpenWindow<VillageHeadquartersMenu>(new VillageHeadquartersMenuParams());
				break;
			case 6:
				WindowManager2.GetInstance(WindowManagerType.CORE)
					.OpenWindow<VillageArmouryMenu>(new VillageArmouryMenuParams());
				break;
			default:
				return;
		}
		
		OnOpenVillageWindow();
	}
	
	//--------------------------------------------------------------
	
	private void ToggleBuildingInfo(bool vis)
	{
		// A null buildingInfo makes this a no-op, including the refresh.
		if (buildingInfo != null)
		{
			buildingInfo.SetActive(vis);
			if (vis == true)
			{
				// Showing info refreshes it for the editor input's current selection.
				RefreshBuildingInfo(villageEditorInput.selectedObject);
			}
		}
	}
	
	//--------------------------------------------------------------
	
	private void RemoveButtons()
	{
		// Unsubscribing before clearing means the listed buttons no longer reach
		// HandleinputAction.
		villageIconButtonList.ForEach(obj => { obj.inputElement.inputAction -= HandleinputAction; } );
		villageIconButtonList.Clear();

	}
	
	//--------------------------------------------------------------
	
	private void RefreshBuildingInfo(VillageBuilding villageBuilding)
	{
		RemoveButtons();
		
		selectedVillageBuilding = villageBuilding;
		
		// The special button is hidden only for definition id 1; every other id shows it.
		bool showBuildingSpecial = !(selectedVillageBuilding.definition.id == 1); // choose ids of buildings that have special window
		
		buildingSpecialButton.gameObject.SetActive(showBuildingSpecial);
		
		Vector3 pos = buildingButtonsHolder.transform.localPosition;
		// Without the special button, the building button holder shifts to x = 8.8 instead of 0.
		pos.x = showBuildingSpecial ? 0f : 8.8f;
		buildingButtonsHolder.transform.localPosition = pos;
	}

	public void ChangeMode(SectionEditorMode mode)
	{
		this.mode = mode;
		// PAN hides building info, the two placeable modes show it, and any other mode leaves it
		// as it is.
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
	
	//--------------------------------------------------------------
	
	void Update()
	{
		// Each frame closes deltaTime*30/6 of the gap. At 30 fps that is 1/6, so a speed of 0
		// aiming at 3 becomes 0.5 and then about 0.92. At 60 fps each frame closes 1/12.
		rotationSpeed +=
			(targetRotationSpeed - rotationSpeed) / (6f / (Time.deltaTime * 30f));
		
		targetCamRot += rotationSpeed * (Time.deltaTime * 30f);
		
		camRot -= (camRot - targetCamRot) / (6f / (Time.deltaTime * 30f));
		
		// LookAt points the camera at the origin before RotateAround orbits it about the world up
		// axis by rotationSpeed degrees, which keeps the origin in view.
		cam.transform.LookAt(Vector3.zero);
		cam.transform.RotateAround(Vector3.zero, Vector3.up, rotationSpeed);
		
		// The move is pinchZoomRate units per frame and is not scaled by deltaTime.
		if (isZooming)
			cam.transform.Translate(cam.transform.forward * pinchZoomRate, Space.World);
	}
	
	//--------------------------------------------------------------
}
