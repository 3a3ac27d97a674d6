/*
 * Shows a building's upper-case name and its village icon. Init sets both from the given info.
 */
using UnityEngine;
using Client.Data.Codex;

public class VillageHeadquartersUpgradedItem : MonoBehaviour
{
	public GeekSprite icon;
	public tk2dTextMesh titleLabel;

	VillageBuildingInfo buildingInfo;
	
	public void Init(VillageBuildingInfo buildingInfo)
	{
		titleLabel.text = buildingInfo.name.ToUpper();
		titleLabel.Commit();
		
		icon.SwapSprite(new GeekSpriteReference("_UISpritesManager", "icon_village_" + buildingInfo.GetIcon()));
	}
}
