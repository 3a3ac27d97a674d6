/*
 * Shows the hero's weapons, or the armour for one slot, as a vertical list of equip rows beside
 * the hero's stat slots. OnEnable subscribes to tab selection, hero equipment changes and
 * inventory changes, and OnDisable removes those handlers and clears hasDrawn. Tab selection and
 * inventory changes rebuild the list through Redraw, while equipment changes only refresh the
 * existing rows. Redraw destroys the old rows, creates one row per matching ItemDef on the
 * window's scrolling layer, sizes the scroll area to fit, and updates the stat slots. During the
 * tutorial it also raises map prompts and hint arrows on rows for particular item ids.
 */
using Client;
using Client.Data;
using Client.Data.Codex;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MyProfileEquipPanel : TabPanel
{
    public MyProfileEquipTabManager tabManager;
    public GameObject itemPrefab;
    public ScrollArea scrollArea;
    public GameObject itemContainer;
    public HeroStatSlotsHorizontal heroSlots;
    public tk2dTextMesh emptyLabel;

    /// <summary>
    /// False until Redraw runs. It decides whether RefreshDisplay builds the list from scratch or
    /// only refreshes the rows already there.
    /// </summary>
    bool hasDrawn = false;
    List<MyProfileEquipListItem> displayItemList = new List<MyProfileEquipListItem>();
    PlaceableDef placeableDef;
    Hero3 hero;
    /// <summary>
    /// Remembered so that an inventory update redraws the tab that is currently shown.
    /// </summary>
    MyProfileEquipTabItem.Type currentCategory = MyProfileEquipTabItem.Type.ARMOUR_HELMET;
    /// <summary>
    /// Set by InitHint. While it holds the chainmail hint, selecting any tab hides the hint arrow.
    /// </summary>
    HintArrow.Type hintType = HintArrow.Type.NONE;
    public void CustomInit(Hero3 hero)
    {
        this.hero = hero;

        // When the profile hero's torsoId is -1, a hint arrow is pointed at the tab at index 2,
        // offset 7 units to its left.
        if (ClientManager.client.userData.profile.hero.torsoId == -1)
        {
            GlobalAssetManager.GetInstance().ShowHintArrow(tabManager.tabs[2].inputElement, 0.1f, tabManager.tabs[2].transform, HintArrow.Rotation.RIGHT, new Vector3(-7f, 0, 0), Vector3.one, Vector3.one);
        }
    }
    /// <summary>
    /// Each subscription made here is removed in OnDisable, so a disabled panel gets no redraws.
    /// </summary>
    void OnEnable()
    {
        tabManager.onSelectTab += OnSelectTab;
        ClientManager.client.userData.profile.hero.onHeroEquipmentUpdated += HandleOnHeroUpdated;
        ClientManager.client.userData.inventory.onUpdated += HandleOnInventoryUpdated;
    }

    void OnDisable()
    {
        tabManager.onSelectTab -= OnSelectTab;
        ClientManager.client.userData.profile.hero.onHeroEquipmentUpdated -= HandleOnHeroUpdated;
        ClientManager.client.userData.inventory.onUpdated -= HandleOnInventoryUpdated;
        // Clearing this makes the next RefreshDisplay after re-enabling start again from the
        // WEAPON tab.
        hasDrawn = false;
    }

    void OnSelectTab(MyProfileEquipTabItem.Type type)
    {
        if (hintType == HintArrow.Type.HERO_EQUIP_COMMON_CHAINMAIL)
        {
            GlobalAssetManager.GetInstance().HideHintArrow();
        }

        Redraw(type);
    }

    void HandleOnInventoryUpdated()
    {
        Redraw(currentCategory);
    }

    void HandleOnHeroUpdated(bool isDoRender)
    {
        RefreshDisplay();
    }

    public override void RefreshDisplay()
    {
        // On the first display, the WEAPON tab is selected and drawn. After that, only the
        // existing rows and the stats are refreshed, with no rebuild.
        if (!hasDrawn)
        {
            tabManager.SelectTabByType(MyProfileEquipTabItem.Type.WEAPON);
            OnSelectTab(MyProfileEquipTabItem.Type.WEAPON);
        }
        else
        {
            RefreshItems();
        }
    }
    public void Redraw(MyProfileEquipTabItem.Type category)
    {
        hasDrawn = true;

        currentCategory = category;

        // Stays empty for the weapon tab and takes the armour slot name otherwise. It is used only
        // in the empty-list message.
        string categoryString = string.Empty;

        List<ItemDef> itemDefs = new List<ItemDef>();

        if (category == MyProfileEquipTabItem.Type.WEAPON)
        {
            itemDefs = ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Weapon);
        }
        else
        {
            // Maps the tab to an armour slot, with Helmet as the default.
            ArmourItemInfo.Type armourType = ArmourItemInfo.Type.Helmet;
            switch (category)
            {
                case MyProfileEquipTabItem.Type.ARMOUR_ARMS: armourType = ArmourItemInfo.Type.Arms; break;
                case MyProfileEquipTabItem.Type.ARMOUR_HANDS: armourType = ArmourItemInfo.Type.Hands; break;
                case MyProfileEquipTabItem.Type.ARMOUR_HELMET: armourType = ArmourItemInfo.Type.Helmet; break;
                case MyProfileEquipTabItem.Type.ARMOUR_LEGS: armourType = ArmourItemInfo.Type.Legs; break;
                case MyProfileEquipTabItem.Type.ARMOUR_TORSO: armourType = ArmourItemInfo.Type.Torso; break;
            }

            categoryString = armourType.ToString();
            // Takes all Armour items and keeps those whose ArmourItemInfo slot matches, so each
            // armour tab shows one slot only.
            itemDefs = ClientManager.client.userData.inventory.FindItemsByCategory(ItemInfo.Type.Armour).FindAll(obj => (obj.GetInfo() as ArmourItemInfo).armourType == armourType);
        }


        // The label is hidden first and shown again only when nothing matched, so a stale message
        // never stays up.
        emptyLabel.gameObject.SetActive(false);
        if (itemDefs.Count == 0)
        {
            emptyLabel.gameObject.SetActive(true);
            emptyLabel.text = "You don't currently have any " + categoryString + " armor";
            emptyLabel.Commit();
        }

        // Rows stack downward from y = 0 in steps of 17. For example, three items are placed at 0,
        // -17 and -34, leaving curY at -51.
        float gapY = 17;
        float startX = 0;
        float curY = 0;

        int rowCount = 0;
        int itemCount = 0;

        // The previous rows are destroyed before the new ones are built, so the list never holds
        // rows from two redraws.
        displayItemList.ForEach(obj => Destroy(obj.gameObject));
        displayItemList.Clear();

        itemContainer.layer = parentWindow.GetScrollingLayer();
        itemDefs.ForEach((item) =>
        {
            GameObject go = Instantiate(itemPrefab) as GameObject;

            go.transform.parent = itemContainer.transform;
            go.transform.localPosition = new Vector3(startX, curY, 0);
            go.transform.localScale = Vector3.one;

            MyProfileEquipListItem displayItem = go.GetComponent<MyProfileEquipListItem>();
            displayItem.Init(item);
            curY -= gapY;

            // Passing true includes inactive children, so every part of the row renders on the
            // scrolling layer.
            foreach (Transform child in go.GetComponentsInChildren<Transform>(true))
            {
                child.gameObject.layer = itemContainer.layer;
            }

            // Tutorial cues. Item 1002 triggers the armoury prompt while torsoId is -1. Otherwise
            // item 400 triggers the second-mission prompt while tutorialESDone is 0.
            if (ClientManager.client.userData.profile.hero.torsoId == -1)
            {
                if (item.itemId == 1002)
                {
                    Map.instance.PromptBuildArmoury();
                    GlobalAssetManager.GetInstance().ShowHintArrow(displayItem.equipButton.inputElement, displayItem.equipButton.transform, HintArrow.Rotation.RIGHT);
                }
            }
            else if (ClientManager.client.userData.profile.tutorialESDone == 0 && item.itemId == 400)
            {
                Map.instance.PromptSecondMission();
                GlobalAssetManager.GetInstance().ShowHintArrow(displayItem.equipButton.inputElement, displayItem.equipButton.transform, HintArrow.Rotation.RIGHT);
            }

            displayItemList.Add(displayItem);
        });

        scrollArea.LateUpdate();
        scrollArea.contentExtents.width = scrollArea.boundExtents.width;
        // Content height is the stacked list height in world units. For example, curY = -51 at
        // lossyScale.y 0.5 gives 25.5, which is then raised to the visible bound height if
        // smaller.
        scrollArea.contentExtents.height = -curY * scrollArea.transform.lossyScale.y;
        if (scrollArea.contentExtents.height < scrollArea.boundExtents.height)
        {
            scrollArea.contentExtents.height = scrollArea.boundExtents.height;
        }
        // The negative y makes the content extend downward from the top edge, which matches the
        // rows' negative local positions.
        scrollArea.contentExtents.y = -scrollArea.contentExtents.height;
        scrollArea.ScrollToTop();
        UpdateStats();
    }

    void RefreshItems()
    {
        displayItemList.ForEach(obj => obj.Refresh());
        UpdateStats();
    }

    void UpdateStats()
    {
        // hero is set only by CustomInit, so until then the stat slots are not drawn.
        if (hero != null) heroSlots.Init(hero, HeroStatIcon.Mode.VIEW);
    }

    /// <summary>
    /// Stores the hint so OnSelectTab can hide it. For the chainmail hint, it points an arrow at
    /// the tab at index 3 after the standard delay.
    /// </summary>
    public void InitHint(HintArrow.Type hintType)
    {
        this.hintType = hintType;
        if (hintType == HintArrow.Type.HERO_EQUIP_COMMON_CHAINMAIL)
        {
            GlobalAssetManager.GetInstance().ShowHintArrow(tabManager.tabs[3].inputElement, HintArrow.DELAY, tabManager.tabs[3].transform, HintArrow.Rotation.RIGHT, new Vector3(-10f, 0, 0), Vector3.zero, Vector3.one);
        }
    }
}
