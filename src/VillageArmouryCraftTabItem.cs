/*
 * A tab tagged with the weapon or armour-slot group it lists.
 */
using UnityEngine;

public class VillageArmouryCraftTabItem : TabItem 
{
	public enum Type
	{
		WEAPON,
		ARMOUR_HELMET,
		ARMOUR_TORSO,
		ARMOUR_ARMS,
		ARMOUR_HANDS,
		ARMOUR_LEGS,
	}
	
	public Type type;
}
