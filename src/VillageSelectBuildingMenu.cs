/*
 * Window listing the village buildings the player has not yet built, as a horizontal scroll of
 * preview panels. ProcessOpen filters and sorts the codex list, and DrawVillageBuildings creates a
 * locked or active panel for each building. Choosing Place on an active panel closes the window
 * and records the choice. FinaliseDestroy then adds that building to the village and scene, and
 * moves the preview cameras, lights and models back out of the panels.
 */
using Client;
using Client.Data;
using Client.Data.Codex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VillageSelectBuildingMenu : Window2
{
	public InputElement closeButton;
	public InputElement backButton;

	private VillageSelectBuildingMenuParams param;
	private List<VillageBuildingInfo> villageBuildings;
	public GameObject panelPrefab;
	public GameObject panelLockedPrefab;
	public Material silhouette;
	public tk2dTextMesh errorLabel;

	private TeamInfo teamInfo;
	public List<Camera> itemCameras = new List<Camera>();
	private List<VillageBuilding> villageBuildingModels = new List<VillageBuilding>();
	private List<VillageBuildingPreviewPanel> panelList = new List<VillageBuildingPreviewPanel>();
	public ScrollArea scrollArea;
	public GameObject itemContainer;
	/// <summary>
	/// Index of the first panel that cameras were last assigned from; -1 forces an assignment on
	/// the first Update.
	/// </summary>
	private int curStartPanelCamIndex = -1;
	/// <summary>
	/// Set by HandleOnPlace and read in FinaliseDestroy.
	/// </summary>
	private VillageBuildingInfo selectedPlaceBuilding = null;
	/// <summary>
	/// Stays false until AnimateIn, so Update does no camera work before the window starts showing.
	/// </summary>
	private bool isModelsReady = false;
	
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
	
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		// While the hint arrow targets some input, presses on any other element are ignored.
		if (GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
				return;

		if (action == InputElement.InputAction.PRESS)
		{
			if (element == closeButton)
			{
				CloseSelf();
			}
			else if (element == backButton)
			{
				CloseSelf();
			}
		}
	}

	protected void DrawVillageBuildings()
	{
		float xPos = 10;
		int curItemCamId = 0;

		itemContainer.layer = GetScrollingLayer();

		errorLabel.gameObject.SetActive(villageBuildings.Count == 0);

		villageBuildings.ForEach(info => 
		{
			GameObject go;
			VillageBuildingPreviewPanel panel;

			bool isLocked = true;
			// A building is unlocked only if it has a first level whose requirements the user
			// already meets.
			if (info.levels.Count > 0 && 
			    Client.Data.Codex.Requirement.HasRequirements(ClientManager.client.userData, info.levels[0].requirements))
				isLocked = false;
			
			if (isLocked)
			{
				go = (GameObject)Instantiate(panelLockedPrefab, Vector3.zero, Quaternion.identity);
				panel = go.GetComponent<VillageBuildingPreviewPanel>();
			}
			else
			{
				go = (GameObject)Instantiate(panelPrefab, Vector3.zero, Quaternion.identity);
				// Only active panels raise OnPlace, so only they are wired to HandleOnPlace.
				panel = go.GetComponent<VillageBuildingPreviewPanel_Active>();
				(panel as VillageBuildingPreviewPanel_Active).OnPlace += HandleOnPlace;
			}

			go.transform.parent = itemContainer.transform;
			go.transform.localPosition = new Vector3(xPos, 0, 0);
			go.transform.localScale = Vector3.one;
			
			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.layer = itemContainer.layer;
			}
			
			panel.SetVillageBuildingInfo(info);
			
			// Panels sit 60 units apart from x = 10: with 3 buildings they land at 10, 70 and 130,
			// and xPos ends at 190, which is passed to PostPopulateX.
			xPos += 60;
			curItemCamId ++;
		});
		
		scrollArea.PostPopulateX(xPos);
	}

	private void HandleOnPlace (VillageBuildingInfo buildingInfo)
	{
		GlobalAssetManager.GetInstance().HideHintArrow();
		CloseSelf();
		// Stored after CloseSelf; the building is only created later, in FinaliseDestroy.
		selectedPlaceBuilding = buildingInfo;
	}

	void Update ()
	{
		if (!isModelsReady)
			return;

		int startPanelCamIndex = 0;
		// Finds the first panel whose offset from the container's x is above -40; if there is
		// none, the index ends at panelList.Count.
		for (startPanelCamIndex = 0; startPanelCamIndex < panelList.Count; startPanelCamIndex++)
		{
			VillageBuildingPreviewPanel panel = panelList[startPanelCamIndex]; 
			float pos = itemContainer.transform.localPosition.x - panel.transform.localPosition.x;
			if (pos > -40)
				break;
		}
		
		int newStartPanelCamIndex = startPanelCamIndex;
		if (curStartPanelCamIndex != newStartPanelCamIndex)
		{
			// When that index changes, cameras 0 to 5 are handed to up to six panels from that
			// index onward.
			for (int i = 0 ; startPanelCamIndex<panelList.Count && i <= 5; i++, startPanelCamIndex++)
			{
				VillageBuildingPreviewPanel panel = panelList[startPanelCamIndex] ;
				SetCamToPanel(panel, i);
			}
		}
		curStartPanelCamIndex = newStartPanelCamIndex;
	}

	private void SetCamToPanel(VillageBuildingPreviewPanel panel, int camIndex)
	{
		Camera aCam = itemCameras[camIndex];
		
		PlaceablePreviewSmall ppSmall = panel.placeablePreviewSmall;
		// The panel's model moves to the layer named MenuItem plus the camera index, e.g.
		// MenuItem2 for camera 2.
		int newLayer = LayerMask.NameToLayer("MenuItem" + camIndex);
		foreach (Transform t in panel.modelHolder.GetComponentsInChildren<Transform>(true))
			t.gameObject.layer = newLayer;

		panel.startFoV = ppSmall.fieldOfView;
		
		//set new layer for character and FoV for cam; set cam parent to display panel
		aCam.gameObject.SetActive(true);
		aCam.fieldOfView = ppSmall.fieldOfView;
		// The camera is parented to the preview and its local transform reset, so it views from
		// the preview with the preview's field of view.
		aCam.transform.parent = ppSmall.transform;
		aCam.transform.localPosition = Vector3.zero;
		aCam.transform.localRotation = Quaternion.identity;
		aCam.transform.localScale = Vector3.one;
		
		//set character for display panel
		panel.SetItemCam(this, aCam);
		
		//enable light
		if (panel.light != null)
		{
			panel.light.gameObject.SetActive(true);
			// The light takes the camera's culling mask, so it lights the same layers.
			panel.light.cullingMask = aCam.cullingMask;
		}
	}

	protected override IEnumerator ProcessOpen (Window2Params parameters)
	{
		param = parameters as VillageSelectBuildingMenuParams;
		
		// A new list, so the removals and sort below leave the codex list untouched.
		villageBuildings = new List<VillageBuildingInfo>(CodexVillage.instance.GetBuildings(VillageBuildingInfo.Category.Buildings));
		//only show buildings that are not already built
		villageBuildings.RemoveAll(building => ClientManager.client.userData.village.buildings.Exists(myBuilding => myBuilding.id == building.id));

		villageBuildings.Sort((p1, p2) => p1.order.CompareTo(p2.order));
		// remove building that has no levels
		villageBuildings.RemoveAll(obj => obj.levels.Count == 0);
		
		DrawVillageBuildings();
		
		OnOpenComplete ();
		yield break;
	}
	
	protected override void AnimateIn (float len)
	{
		// Scrolling stays off until the slide-in ends; the iTween oncomplete callback on this
		// object runs OnAnimateInComplete, which turns it back on.
		scrollArea.enabled = false;
		isModelsReady = true;
		
		Vector3 toPos = mainUI.transform.position;
		toPos.x += 10;
		// MoveFrom starts mainUI 10 units right in world space and eases it back over 0.3 s.
		iTween.MoveFrom(mainUI, iTween.Hash("time", 0.3f, "position", toPos, "easetype", iTween.EaseType.easeOutQuart, "oncomplete", "OnAnimateInComplete", "oncompletetarget", gameObject));
	}

	protected override void OnAnimateInComplete ()
	{
		base.OnAnimateInComplete ();
		scrollArea.enabled = true;
	}

	public override void ShowWindow ()
	{
		base.ShowWindow ();
	}

	public override void FinaliseDestroy ()
	{
		//setup building for edit
		if (selectedPlaceBuilding != null)
		{
			//save to data model and server
			VillageBuildingDef building = ClientManager.client.userData.village.AddBuilding(selectedPlaceBuilding);
			VillageSceneManager.instance.GenerateVillageBuildingByHand(building);
		}

		//unparent characters, camera; disable light
		foreach(Camera cam in itemCameras)
			cam.transform.parent = transform;
		foreach(VillageBuildingPreviewPanel panel in panelList)
			panel.light.gameObject.SetActive(false);
		villageBuildingModels.ForEach(obj => 
		{ 
			// Models are parked under the editor cache holder and deactivated instead of being
			// left in the panels.
			obj.targetObject.transform.parent = GameSceneManager.instance.editorCacheHolder;
			obj.targetObject.SetActive(false);
		});

		base.FinaliseDestroy ();
	}
}
