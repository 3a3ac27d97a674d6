/*
 * Inclusive level range within which VillageBuilding.RefreshModel keeps this segment active.
 */
using UnityEngine;

public class VillageBuildingSegment : MonoBehaviour
{
    public int minLevel;
    public int maxLevel;
}
