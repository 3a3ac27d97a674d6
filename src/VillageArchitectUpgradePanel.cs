/*
 * Architect upgrade panel that adds nothing to the base panel's display refresh.
 */
using UnityEngine;

public class VillageArchitectUpgradePanel : VillageBuildingUpgradePanel
{
    public override void RefreshDisplay()
    {
        base.RefreshDisplay();
    }
}
