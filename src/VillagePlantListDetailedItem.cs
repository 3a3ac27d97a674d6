/*
 * Draws one village plant as a list row with its name, a countdown or ready message, and a harvest
 * button. Init stores the definition, caches its info and calls Refresh, which shows the button
 * only when no time is left. A click on the harvest button builds a harvest request for the
 * plant's id, opens a small message overlay with that request, and then logs tracking events.
 * Handlers are attached in OnEnable and removed in OnDisable, and SetEnabled can mute them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client;
using Client.Data.Codex;

public class VillagePlantListDetailedItem : MonoBehaviour
{
	public InputElement inputElement;

	public GeekSprite icon;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh descriptionLabel;
	public tk2dTextMesh timeLabel;
	public InputElement harvestButton;
	
	Client.Data.VillageBuildingDef buildingDef;
	Client.Data.Codex.VillageBuildingInfo buildingInfo;
	
	bool isEnabled = true;
	
	#region Core
	
	void OnEnable()
	{
		inputElement.inputAction += HandleinputAction;
		harvestButton.inputAction += HandleinputAction;
	}
	
	void OnDisable()
	{
		inputElement.inputAction -= HandleinputAction;
		harvestButton.inputAction -= HandleinputAction;
	}
	
	/// <summary>
	/// A click on the row itself does nothing here. Only a click on the harvest button acts.
	/// </summary>
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (!isEnabled) return;
		
		if (action == InputElement.InputAction.RELEASE)
		{
			if (input.IsConsideredClick())
			{
				if (element == harvestButton)
				{
					HarvestNow();
				}
			}
		}
	}
	
	/// <summary>
	/// The request is placed in the overlay's params rather than submitted here. The tracking calls
	/// run right after the overlay is opened.
	/// </summary>
	protected virtual void HarvestNow()
	{
		List<FreezerRequest> requests = new List<FreezerRequest>();
		requests.Add(new HarvestVillagePlantRequest(buildingInfo.id));

		WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams() { requests = requests });
		
		TrackingManager.Track("Harvest", buildingInfo.id);
		TrackingManager.TrackGAEvent("Village", "Harvest", buildingInfo.id.ToString());
		TrackingManager.TrackUnity("Harvest", new Dictionary<string, object>() { { "plant", buildingInfo.id } });
	}
	
	/// <summary>
	/// The three in-progress states call FinishBuildingAction, and any other status only redraws
	/// the row.
	/// </summary>
	protected virtual void ProcessFinishNow()
	{
		
		switch (buildingDef.status.type)
		{
		case Client.Data.VillageBuildingStatusDef.Type.Building:
			ClientManager.client.userData.village.FinishBuildingAction(buildingDef);
			break;
		case Client.Data.VillageBuildingStatusDef.Type.Upgrading:
			ClientManager.client.userData.village.FinishBuildingAction(buildingDef);
			break;
		case Client.Data.VillageBuildingStatusDef.Type.Processing:
			ClientManager.client.userData.village.FinishBuildingAction(buildingDef);
			break;
		}
		
		Refresh();
	}


	public void SetEnabled(bool isEnabled)
	{
		this.isEnabled = isEnabled;
	}
	
	#endregion
	
	#region Public Interface
	
	/// <summary>
	/// A null definition hides the row, and Refresh then returns at once.
	/// </summary>
	public void Init(Client.Data.VillageBuildingDef buildingDef)
	{
		this.buildingDef = buildingDef;
		
		if (buildingDef != null)
		{
			buildingInfo = buildingDef.GetInfo();
		}
		else
		{
			gameObject.SetActive(false);
		}
		
		Refresh();
	}
	
	public void Refresh()
	{
		if (buildingDef == null) return;
		
		titleLabel.text = buildingInfo.name.ToUpper();
		titleLabel.Commit();
		
		timeLabel.text = string.Empty;
		harvestButton.gameObject.SetActive(false);
		
		// Zero or negative time left counts as ready. For example, 0 shows "Ready to harvest!"
		// with the button visible.
		if (buildingDef.status.timeLeft <= 0)
		{
			timeLabel.text = "Ready to harvest!";
			harvestButton.gameObject.SetActive(true);
		}
		else
		{
			timeLabel.text = buildingDef.status.timeLeft.FormatTimeLeft() + " left";
			harvestButton.gameObject.SetActive(false);
		}
		
		timeLabel.Commit();

		// The icon name is the fixed prefix plus the info's icon key, as in the building rows.
		icon.SwapSprite(new GeekSpriteReference("_UISpritesManager", "icon_village_" + buildingInfo.GetIcon()));
	}
	
	#endregion
}
