/*
 * Barracks info panel whose refresh accepts a building and a mode but changes nothing.
 */
using UnityEngine;

public class VillageBarracksInfoPanel : MonoBehaviour
{
    public void RefreshInfoDisplay(Client.Data.VillageBuildingDef buildingDef, bool isUpgradeDisplay)
    {
    }
}
