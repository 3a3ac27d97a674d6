/*
 * A tab that records which equip category it stands for: weapons or one of five armour slots.
 */
using UnityEngine;

public class VillageHeadquartersEquipTabItem : TabItem {

	public Type				type;

	public enum Type {
		WEAPON,
		ARMOUR_HELMET,
		ARMOUR_TORSO,
		ARMOUR_ARMS,
		ARMOUR_HANDS,
		ARMOUR_LEGS
    }
}
