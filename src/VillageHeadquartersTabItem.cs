/*
 * A tab that records which headquarters page it opens: info, equip or items.
 */
using UnityEngine;

public class VillageHeadquartersTabItem : TabItem {

	public Type				type;

	public enum Type {
		INFO,
		EQUIP,
		ITEMS
    }
}
