/*
 * Shows one village building as a list row and opens that building's menu when tapped. Init stores
 * the building and calls Refresh, which writes the name, a status line and a level label. Taps are
 * ignored until SetEnabled(true) is called, since isEnabled starts false.
 */
using System;

using UnityEngine;

using Client.Data;
using Client.Data.Codex;

public class VillageBuildingListItem : MonoBehaviour
{
	public InputElement inputElement;
	public tk2dTextMesh nameLabel;
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh infoLabel;
	
	public VillageBuildingDef building;
	
	private bool isEnabled = false;
	
	public void Init(VillageBuildingDef building)
	{
		this.building = building;
		
		Refresh();
	}
	
	public void SetEnabled(bool isEnabled)
	{
		this.isEnabled = isEnabled;
	}
	
	public void Refresh()
	{					
		nameLabel.text = building.GetInfo().name.ToUpper();
		nameLabel.Commit();
		
		// A status type without a case leaves the info text unchanged.
		switch (building.status.type) 
		{
			case VillageBuildingStatusDef.Type.Idle:
				infoLabel.text = string.Empty;
				break;
			
			case VillageBuildingStatusDef.Type.Building:
				infoLabel.text = "BUILDING - " + building.status.timeLeft.FormatTimeLeft() + " LEFT)";
				break;
			case VillageBuildingStatusDef.Type.Unbuilt:
				infoLabel.text = "UNBUILT";
				break;
			case VillageBuildingStatusDef.Type.Upgrading:
				infoLabel.text = "UPGRADING - " + building.status.timeLeft.FormatTimeLeft() + " LEFT)";
				break;
			case VillageBuildingStatusDef.Type.Processing:
				infoLabel.text = building.GetStatusText().ToUpper();
				break;
		}
		
		infoLabel.Commit();
		
		// Idle buildings show no level; the others show level plus one, so level 0 reads LEVEL 1.
		if(building.status.type == VillageBuildingStatusDef.Type.Idle)
		{
			levelLabel.text = string.Empty;
		}
		else
		{
			levelLabel.text = "LEVEL " + (building.level + 1);
		}
		
		levelLabel.Commit();
	}

	
	/// <summary>
	/// The handler is attached only while the row is enabled.
	/// </summary>
	private void OnEnable()
	{
		inputElement.inputAction += HandleinputAction;
	}

	private void OnDisable()
	{
		inputElement.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// A disabled row returns before cancelling GUI camera input, so that input is left alone.
		if(!isEnabled)
		{
			return;
		}
		
		GlobalCameraInputHandler.CancelGUICameraInputs();
		
		if(action == InputElement.InputAction.DOWN && input.IsConsideredClick() && element == inputElement)
		{
			// Each opened building is tracked twice, once by name and id and once as a Village
			// event.
			TrackingManager.Track("VillageOpenBuilding", building.id);
			TrackingManager.TrackGAEvent("Village", "Open Building", building.id.ToString());
				
			// Ids 0 to 7 and 9 each open their own menu, and any other id opens nothing. Ids 2 and
			// 3 open on the CORE window manager, the rest on the default one.
			switch (building.id) 
			{
				case 0:
					WindowManager2.GetInstance().OpenWindow <VillageHeadquartersMenu>(new VillageHeadquartersMenuParams());
					
				break;

				case 1:
					WindowManager2.GetInstance().OpenWindow<VillageGoldVaultMenu>(new VillageBuildingMenuParams());
					
				break;

				case 5:
					
					WindowManager2.GetInstance().OpenWindow<VillageStorehouseMenu>(new VillageStorehouseMenuParams());
				break;
				
				case 6:
					WindowManager2.GetInstance().OpenWindow <VillageArmouryMenu>(new VillageArmouryMenuParams());
				break;
				
				case 7:
					WindowManager2.GetInstance().OpenWindow <VillageMageTowerMenu>(new VillageMageTowerMenuParams());
				break;
				
				case 4:
					WindowManager2.GetInstance().OpenWindow <VillageArchitectMenu>(new VillageArchitectMenuParams());
				break;
				
				case 3:
					WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindow <VillageTrainingCampMenu>(new VillageTrainingCampMenuParams());
					
				break;
				
				case 2:
					WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindow <VillageBarracksMenu>(new VillageBarracksMenuParams());
					
				break;
				
				case 9:
					WindowManager2.GetInstance().OpenWindow <VillageApothecaryMenu>(new VillageApothecaryMenuParams());
					
				break;
			}
		}
	}
}
