/*
 * Village building subtype whose model refresh just runs the base segment toggling.
 */
using UnityEngine;

public class Armoury : VillageBuilding
{
    protected override void RefreshModel()
    {
        base.RefreshModel();
    }
}
