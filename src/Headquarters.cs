/*
 * Village building with an assignable heroLocation transform and no model-refresh override.
 */
using UnityEngine;

public class Headquarters : VillageBuilding 
{
	public Transform heroLocation;
}
