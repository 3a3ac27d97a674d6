/*
 * Shows a horizontal, scrolling list of plant-category village buildings the user does not own
 * yet, and lets the user pick one to place. ProcessOpen builds and filters the list, and
 * DrawVillagePlants then creates one panel per entry on the window's scrolling layer. Pressing
 * Place on an unlocked panel stores the building and asks the manager to close the window. The
 * building is added to the user's village and spawned in the scene only in FinaliseDestroy. While
 * the hint arrow targets an input, taps on any other input are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;
using UnityEngine;

public class VillageSelectPlantMenu : Window2
{
	public InputElement closeButton;
	public InputElement backButton;
	
	/// <summary>
	/// Null until ProcessOpen fills it, so DrawVillagePlants must not run before ProcessOpen.
	/// </summary>
	List<VillageBuildingInfo> villagePlants = null;
	private List<VillageBuildingPreviewPanel> panelList = new List<VillageBuildingPreviewPanel>();
	
	public GameObject panelPrefab;
	public ScrollArea scrollArea;
	private int curStartPanelCamIndex = -1;

	public GameObject itemContainer;
	
	/// <summary>
	/// Set by HandleOnPlace and read in FinaliseDestroy. If it is still null, the window closed
	/// without a choice and nothing is built.
	/// </summary>
	private VillageBuildingInfo selectedPlaceBuilding;
	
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
	
	private void HandleinputAction( InputElement element, InputElement.InputAction action, IInput input )
	{
		// When the hint arrow has a target, only that exact element is handled and every other
		// element returns here. With no target, every element passes.
		if (GlobalAssetManager.GetInstance().hintArrow.targetInput != null && 
		    GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
		{
			return;
		}
		
		if (action == InputElement.InputAction.TAP)
		{
			// Close and back both only close the window. Background taps are subscribed in Enable
			// but have no branch here, so they do nothing.
			if ( element == closeButton )
			{
				CloseSelf();
			}
			else if (element == backButton)
			{
				CloseSelf();
			}
		}
	}
	
	protected void DrawVillagePlants()
	{
		// Panels are laid out left to right from x = 10, each 60 units after the last. With 3
		// plants they sit at 10, 70 and 130, and xPos ends at 190, which is passed to
		// PostPopulateX.
		float xPos = 10.0f;
		int curItemCamId = 0;
		itemContainer.layer = GetScrollingLayer();
		
		villagePlants.ForEach (delegate(VillageBuildingInfo info) 
		{
			// A plant is locked when it has no levels or the user fails its level-0 requirements.
			// Locked plants still get a panel, but no Place handler.
			bool isLock = true;
			if (info.levels.Count > 0 && Requirement.HasRequirements(ClientManager.client.userData, info.levels[0].requirements))
			{
				isLock = false;
			}
			
			GameObject itemObj = Instantiate(panelPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			VillagePlantPanel itemPanel = itemObj.GetComponent<VillagePlantPanel>();
			itemObj.transform.parent = itemContainer.transform;
			itemObj.transform.localPosition = new Vector3(xPos, 0f, 0f);
			itemObj.transform.localScale = Vector3.one;
			// Includes inactive children, so the whole panel renders through the scrolling camera
			// and not the main UI camera.
			foreach (Transform t in itemObj.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.layer = itemContainer.layer;
			}
			itemPanel.SetVillageBuildingInfo(info);
			if (!isLock)
			{
				VillageBuildingPreviewPanel_Active placePanel = itemObj.GetComponent<VillageBuildingPreviewPanel_Active>();
				placePanel.SetVillageBuildingInfo(info);
				placePanel.OnPlace += HandleOnPlace;
			}
			xPos += 60f;
			curItemCamId++;
		});
		scrollArea.PostPopulateX(xPos);
	}
	
	/// <summary>
	/// The chosen building is kept for FinaliseDestroy, which adds it after the manager has closed
	/// the window.
	/// </summary>
	private void HandleOnPlace(VillageBuildingInfo buildingInfo)
	{
		GlobalAssetManager.GetInstance().HideHintArrow();
		CloseSelf();
		
		selectedPlaceBuilding = buildingInfo;
	}
	
	private void Update()
	{
	}
	
	protected override IEnumerator ProcessOpen( Window2Params parameters )
	{
		// Takes every codex building in the Plants category, then narrows the list step by step
		// below.
		villagePlants = new List<VillageBuildingInfo>(CodexVillage.instance
		                                           .GetBuildings()
		                                           .FindAll (obj => obj.category == VillageBuildingInfo.Category.Plants));
		Debug.Log("---villagePlants.Count:"+villagePlants.Count);

		// Drops plants whose id already appears among the user's village buildings.
		villagePlants.RemoveAll(building => ClientManager.client.userData.village.buildings.Exists(myBuilding => myBuilding.id == building.id));
		// Sorted by ascending order, so panels appear left to right in that order.
		villagePlants.Sort(delegate(VillageBuildingInfo p1, VillageBuildingInfo p2) { return p1.order.CompareTo(p2.order); });
		// Plants with no levels never get a panel at all.
		villagePlants.RemoveAll(obj => obj.levels.Count == 0);
		DrawVillagePlants();
		OnOpenComplete();
		yield break;
	}
	
	protected override void AnimateIn( float len )
	{
		// Scrolling stays off while the window slides in, and OnAnimateInComplete turns it back
		// on.
		scrollArea.enabled = false;
		
		// MoveFrom starts the UI 10 units to the right and eases it back over 0.3 s, in place of
		// the base class's scale-in.
		Vector3 tarPos = mainUI.transform.position;
		tarPos.x += 10f;
        
		iTween.MoveFrom(mainUI, iTween.Hash(
			"time", 0.3f,
			"position", tarPos,
			"easetype", iTween.EaseType.easeOutQuart,
			"oncomplete", "OnAnimateInComplete",
			"oncompletetarget", gameObject
		));
	}
	protected override void OnAnimateInComplete()
	{
		base.OnAnimateInComplete();
		scrollArea.enabled = true;
	}
	
	public override void ShowWindow()
	{
		base.ShowWindow();
	}
		
	public override void FinaliseDestroy()
	{
		// The def returned by AddBuilding is what gets spawned. base.FinaliseDestroy then runs the
		// close callback and destroys the window.
		if (selectedPlaceBuilding != null)
		{
			VillageBuildingDef buildingDef = ClientManager.client.userData.village.AddBuilding(selectedPlaceBuilding);
			VillageSceneManager.instance.GenerateVillageBuildingByHand(buildingDef);
		}
		base.FinaliseDestroy();
	}
}
