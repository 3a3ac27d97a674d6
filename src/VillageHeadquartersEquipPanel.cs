/*
 * Lists the hero's weapons, or one kind of armour, as rows in a scroll area chosen by a tab strip,
 * and shows hero stats alongside. The first RefreshDisplay after enabling selects the Weapon tab
 * and builds the list; later calls only refresh the existing rows. Tab changes and inventory
 * updates rebuild the rows for the current category, while hero updates refresh them in place.
 * hasDrawn is reset on disable, so the next showing starts again from the Weapon tab.
 */
using UnityEngine;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class VillageHeadquartersEquipPanel : VillageBuildingPanel {

	public VillageHeadquartersEquipTabManager 		tabManager;
	public GameObject								itemPrefab;
	public ScrollArea								scrollArea;
	public GameObject								itemContainer;
	public HeroStatSlotsHorizontal					heroSlots;
	public tk2dTextMesh								emptyLabel;

	private bool									hasDrawn = false;
	
	private PlaceableDef placeableDef;
	private List<VillageHeadquartersEquipListItem> displayItemList = new List<VillageHeadquartersEquipListItem>();
	/// <summary>
	/// The category drawn last, reused to rebuild the list when the inventory changes.
	/// </summary>
	private VillageHeadquartersEquipTabItem.Type	currentCategory = VillageHeadquartersEquipTabItem.Type.ARMOUR_HELMET;
	
	void OnEnable () {
		tabManager.onSelectTab += OnSelectTab;
		// These are shared user-data events, so every subscription made here is removed in
		// OnDisable.
		ClientManager.client.userData.profile.hero.onUpdated += HandleOnHeroUpdated;
		ClientManager.client.userData.inventory.onUpdated += HandleOnInventoryUpdated;
	}
	
	void OnDisable () {
		tabManager.onSelectTab -= OnSelectTab;
		ClientManager.client.userData.profile.hero.onUpdated -= HandleOnHeroUpdated;
		ClientManager.client.userData.inventory.onUpdated -= HandleOnInventoryUpdated;
		hasDrawn = false;
	}

	void OnSelectTab (VillageHeadquartersEquipTabItem.Type type) {
		Redraw(type);
	}

	void HandleOnInventoryUpdated () {
		Redraw(currentCategory);
	}

	void HandleOnHeroUpdated () {
		RefreshDisplay();
	}

	public override void RefreshDisplay () {
		if (!hasDrawn) {
			tabManager.SelectTabByType(VillageHeadquartersEquipTabItem.Type.WEAPON);
			// Selecting the tab also raises onSelectTab, which this panel handles with Redraw
			// while enabled. The direct call that follows then draws the Weapon list.
			OnSelectTab(VillageHeadquartersEquipTabItem.Type.WEAPON);
		}
		else {
			RefreshItems();
		}
	}


	/// <summary>
	/// Destroys the old rows and creates one row per matching item, stacked downward 17 units
	/// apart. It then resizes the scroll content and updates the stats.
	/// </summary>
	public void Redraw (VillageHeadquartersEquipTabItem.Type category) {
		hasDrawn = true;
		currentCategory = category;
		
		string itemTitle = "";

		List<ItemDef> itemList = new List<ItemDef>();
		
		if (category == VillageHeadquartersEquipTabItem.Type.WEAPON) {
			itemList = ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Weapon);
		}
		else {
			
			// Helmet is used if the category matches none of the armour cases.
			ArmourItemInfo.Type armourType = ArmourItemInfo.Type.Helmet;	// Default
			switch (category){
			case VillageHeadquartersEquipTabItem.Type.ARMOUR_ARMS:
				armourType = ArmourItemInfo.Type.Arms;
				break;
			case VillageHeadquartersEquipTabItem.Type.ARMOUR_HANDS:
				armourType = ArmourItemInfo.Type.Hands;
				break;
			case VillageHeadquartersEquipTabItem.Type.ARMOUR_HELMET:
				armourType = ArmourItemInfo.Type.Helmet;
				break;
			case VillageHeadquartersEquipTabItem.Type.ARMOUR_LEGS:
				armourType = ArmourItemInfo.Type.Legs;
				break;
			case VillageHeadquartersEquipTabItem.Type.ARMOUR_TORSO:
				armourType = ArmourItemInfo.Type.Torso;
				break;
			}
			
			itemTitle = armourType.ToString();
			// Armour items are narrowed to the chosen slot by casting each item's info to
			// ArmourItemInfo.
			itemList = ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Armour).FindAll(obj => (obj.GetInfo() as ArmourItemInfo).armourType == armourType);
		}

		// The empty message is hidden first and shown again only when no item matches.
		emptyLabel.gameObject.SetActive(false);
		if (itemList.Count == 0) {
			emptyLabel.gameObject.SetActive(true);
			emptyLabel.text = "You don't currently have any " + itemTitle + " armor";
			emptyLabel.Commit();
		}
		
		float gapY = 17f;
		float startX = 0f;
		float curY = 0f;
		int itemIndex = 0;
		int rowCount = 0;
		displayItemList.ForEach(obj => Destroy(obj.gameObject));
		displayItemList.Clear();
		// The container and every child of each clone are moved to the window's scrolling layer,
		// so the rows render with the scroll area.
		itemContainer.layer = parentWindow.GetScrollingLayer();
		itemList.ForEach(item => {
			GameObject clone = Instantiate(itemPrefab) as GameObject;
			clone.transform.parent = itemContainer.transform;
			clone.transform.localPosition = new Vector3(startX, curY, 0f);
			clone.transform.localScale = Vector3.one;
			VillageHeadquartersEquipListItem itemObj = clone.GetComponent<VillageHeadquartersEquipListItem>();
			itemObj.Init(item);
			curY -= gapY;
			
			Transform[] transforms = clone.GetComponentsInChildren<Transform>(true);
			foreach (Transform trns in transforms) {
				trns.gameObject.layer = itemContainer.layer;
			}

            // First time sword equip, do blinker on first item
            if (ClientManager.client.userData.profile.tutorialESDone == 0 && item.itemId == 400) {
                GlobalAssetManager.GetInstance().ShowHintArrow(itemObj.equipButton.inputElement, itemObj.equipButton.transform, HintArrow.Rotation.RIGHT);
            }
			
			displayItemList.Add(itemObj);
		});

		scrollArea.LateUpdate();	// Forece update to get readjusted bounds
		scrollArea.contentExtents.width = scrollArea.boundExtents.width;
		// Content height is the total height of the rows scaled by the world y scale. For example,
		// 4 rows leave curY at -68, giving 68 times the scale. It is never less than the visible
		// height and is anchored downward from the top.
		scrollArea.contentExtents.height = -curY * scrollArea.transform.lossyScale.y;
		if (scrollArea.contentExtents.height < scrollArea.boundExtents.height) {
			scrollArea.contentExtents.height = scrollArea.boundExtents.height;
		}
		scrollArea.contentExtents.y = -scrollArea.contentExtents.height;
		scrollArea.ScrollToTop();
		// Stats are redrawn after every rebuild as well as after RefreshItems.
		UpdateStats();
	}

	void RefreshItems () {
		displayItemList.ForEach(obj => obj.Refresh());
		UpdateStats();
	}

	void UpdateStats () { 
		heroSlots.Init(GlobalAssetManager.GetInstance().hero, HeroStatIcon.Mode.VIEW);
	}
}
