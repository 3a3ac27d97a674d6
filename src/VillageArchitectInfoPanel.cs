/*
 * Architect info panel whose refresh method takes a building and a mode but has an empty body.
 */
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class VillageArchitectInfoPanel : MonoBehaviour
{	
	public void RefreshInfoDisplay(VillageBuildingDef buildingDef, bool isUpgradeDisplay)
	{	

	}	
}
