/*
 * Writes the headquarters' gold capacity and item storage into two labels. They show either the
 * current values or, in an upgrade view, the next level's values with the increase. Both labels
 * are visible only when the building level is 0 or more.
 */
using UnityEngine;
using Client.Data.Codex;
using Client.Data;

public class VillageHeadquartersInfoPanel : MonoBehaviour {

	public tk2dTextMesh		goldCapacityLabel;
	public tk2dTextMesh		itemCapacityLabel;

    private int prevLevel;

	public void RefreshInfoDisplay (VillageBuildingDef buildingDef, bool isUpgradeDisplay) {
        goldCapacityLabel.gameObject.SetActive(buildingDef.level >= 0);
        itemCapacityLabel.gameObject.SetActive(buildingDef.level >= 0);

        HeadquartersLevel hqLevel = buildingDef.GetLevelInfo() as HeadquartersLevel;

		if (!isUpgradeDisplay) {
            // In the plain view, the text is written only for level 0 or above. The upgrade branch
            // below writes it whatever the level.
            if (buildingDef.level >= 0) {
                goldCapacityLabel.text = "GOLD CAPACITY: " + hqLevel.goldCapacity.ToString();
                goldCapacityLabel.Commit();

                itemCapacityLabel.text = "ITEM STORAGE: " + hqLevel.itemCapacity.ToString() + " ITEMS";
                itemCapacityLabel.Commit();
            }
        } else {
            HeadquartersLevel nextHQLevel = buildingDef.GetNextLevelInfo() as HeadquartersLevel;
            int capacity = hqLevel.goldCapacity;
            int nextCapacity = nextHQLevel.goldCapacity;
            goldCapacityLabel.text = "GOLD CAPACITY: " + nextCapacity + " (+" + (nextCapacity - capacity) + ")";
            goldCapacityLabel.Commit();

            int itemCapacity = hqLevel.itemCapacity;
            int nextItemCapacity = nextHQLevel.itemCapacity;
            // For example, item capacities of 40 now and 60 next give "ITEM STORAGE: 60 ITEMS
            // (+20)".
            itemCapacityLabel.text = "ITEM STORAGE: " + nextItemCapacity + " ITEMS (+" + (nextItemCapacity - itemCapacity) + ")";
            itemCapacityLabel.Commit();
        }
    }
}
