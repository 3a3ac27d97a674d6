/*
 * Parameters for VillageBuildingUpgradedMenu, carrying the upgraded building's data.
 */
using Client.Data;

public class VillageBuildingUpgradedMenuParams : Window2Params {
	public VillageBuildingDef building;
}
