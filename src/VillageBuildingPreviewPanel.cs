/*
 * Shows a buildable village building's name, first-level requirements and icon, and keeps a
 * preview camera's viewport lined up with the panel. SetVillageBuildingInfo fills the labels and
 * icon. InitPreviewSmall keeps the preview and its first light. SetItemCam supplies the camera
 * that Update moves every frame.
 */
using System;

using UnityEngine;

using Client.Data.Codex;

public class VillageBuildingPreviewPanel : MonoBehaviour
{
	public tk2dTextMesh nameLabel;
	public tk2dTextMesh reqLabel;
	public Transform modelHolder;
	
	[HideInInspector]
	public PlaceablePreviewSmall placeablePreviewSmall;
	
	public VillageBuildingInfo villageBuildingInfo;
	
	public Light light { get; private set; }
	
	public float startFoV;
	
	private Camera itemCam;
	
	private Camera panelCam;
	
	private float startAsp = 0.5625f;
	
	private VillageSelectBuildingMenu parentMenu;
	
	public GeekSprite icon;
	
	public virtual void SetVillageBuildingInfo(VillageBuildingInfo villageBuildingInfo)
	{
		this.villageBuildingInfo = villageBuildingInfo;
		
		nameLabel.text = villageBuildingInfo.name.ToUpper();
		nameLabel.Commit();
		
		// A building with no levels shows Coming soon instead of requirements.
		if(villageBuildingInfo.levels.Count > 0)
		{
			reqLabel.text = Requirement.GetDebugText(villageBuildingInfo.levels[0].requirements);
		}
		else
		{
			reqLabel.text = "Coming soon";
		}
		
		reqLabel.Commit();
		
		icon.SwapSprite(new GeekSpriteReference("_UISpritesManager", "icon_village_" + villageBuildingInfo.GetIcon()));
		
		// The alliance tower and menagerie hide the icon after it has been swapped.
		if(villageBuildingInfo.id == VillageBuildingIDs.ALLIANCE_TOWER)
		{
			icon.gameObject.SetActive(false);
		}
		else if(villageBuildingInfo.id == VillageBuildingIDs.MENAGERIE)
		{
			icon.gameObject.SetActive(false);
		}
	}
	
	public void InitPreviewSmall(Camera panelCam, PlaceablePreviewSmall placeablePreviewSmall)
	{
		this.panelCam = panelCam;
		this.placeablePreviewSmall = placeablePreviewSmall;
		
		Light[] lights = placeablePreviewSmall.GetComponentsInChildren<Light>(true);
		
		if(lights.Length > 0)
		{
			light = lights[0];
		}
	}
	
	public void SetItemCam(VillageSelectBuildingMenu parentMenu, Camera itemCam)
	{
		this.parentMenu = parentMenu;
		this.itemCam = itemCam;
	}
	
	public void Update()
	{
		// Update does nothing until SetItemCam has given it a camera.
		if(itemCam == null)
		{
			return;
		}
		
		float asp = (float)Screen.height / (float)Screen.width;
		
		Rect rect = itemCam.rect;
		// The viewport x is the panel's and its parent's local x added and divided by 102, so a
		// sum of 51 gives 0.5.
		rect.x = (transform.localPosition.x + transform.parent.localPosition.x) * (1.0f / 102.0f);
		itemCam.rect = rect;
	}
}
