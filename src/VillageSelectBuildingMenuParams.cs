/*
 * Parameters for VillageSelectBuildingMenu, holding a single integer id.
 */
using UnityEngine;

public class VillageSelectBuildingMenuParams : Window2Params {
	public int id;
}
