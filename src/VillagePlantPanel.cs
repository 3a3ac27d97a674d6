/*
 * Fills one village building entry. It shows the upper-cased name, then the first level's
 * requirement text, or "Coming soon" when the building has no levels. It also sets an icon sprite
 * chosen by the building's icon name, and hides that icon for the alliance tower and menagerie
 * ids.
 */
using System;
using UnityEngine;
using Client.Data.Codex;

public class VillagePlantPanel : MonoBehaviour
{
	public tk2dTextMesh nameLabel;
	public tk2dTextMesh reqLabel;
	public Light light {
		get;
		private set;
	}
	public VillageBuildingInfo villageBuildingInfo;
	private Camera panelCam;
	public virtual void SetVillageBuildingInfo(VillageBuildingInfo villageBuildingInfo)
	{
		this.villageBuildingInfo = villageBuildingInfo;
		// Commit is called after each text change so that the tk2d label rebuilds with the new
		// text.
		nameLabel.text = villageBuildingInfo.name.ToUpper();
		nameLabel.Commit();
		if (villageBuildingInfo.levels.Count > 0) {
			reqLabel.text = Requirement.GetDebugText(villageBuildingInfo.levels[0].requirements);
		} else {
			reqLabel.text = "Coming soon";
		}
		reqLabel.Commit();
		
		// The sprite name is "icon_village_" followed by GetIcon(), taken from the
		// "_UISpritesManager" collection.
		icon.SwapSprite(new GeekSpriteReference("_UISpritesManager", "icon_village_" + villageBuildingInfo.GetIcon()));
		
		if (villageBuildingInfo.id == VillageBuildingIDs.ALLIANCE_TOWER) 
		{
			icon.gameObject.SetActive(false);
		}
		else if (villageBuildingInfo.id == VillageBuildingIDs.MENAGERIE)
		{
			icon.gameObject.SetActive(false);
		}
		
	}

	//--------------
	
	public void SetItemCam(VillageSelectBuildingMenu parentMenu, Camera itemCam)
	{
		this.parentMenu= parentMenu;
	}
	
	VillageSelectBuildingMenu parentMenu;
	public GeekSprite icon;
}
