/*
 * Village building subtype whose model refresh just runs the base segment toggling.
 */
using UnityEngine;

public class Laboratory : VillageBuilding
{
    protected override void RefreshModel()
    {
        base.RefreshModel();
    }
}
