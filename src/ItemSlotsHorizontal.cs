/*
 * Lays out a horizontal row of inventory item icons from a list of item definitions. Each Init
 * overload fills in defaults and passes down to the widest one, which stores the list, menu mode,
 * callbacks and amount flag and then calls DrawItems. DrawItems rebuilds the row: it destroys the
 * previous icons, reuses or creates a child container, instantiates one prefab per item spaced
 * gapX apart, and in CENTER mode shifts the container so the row is centred. GetItemIcons returns
 * the live list of icons from the last draw.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Client;
using Client.Data;

public class ItemSlotsHorizontal : MonoBehaviour
{
	/// <summary>
	/// Init stores the caller's list by reference, so Clear empties that same list.
	/// </summary>
	private List<ItemDef> itemList = new List<ItemDef>();
	private List<InventoryItemIcon> displayItemList = new List<InventoryItemIcon>();
	public GameObject itemPrefab;
    public tk2dTextMesh titleLabel;

    private ItemDefMenu.Mode itemMode;
    private Action<ItemDefMenu.Action, ItemDef> onDo;
    private GameObject container;
    private Action<List<ItemDef>> onAddItems;
    private bool isShowCurrentAmount;
	/// <summary>
	/// Horizontal distance between neighbouring slots, in the container's local units.
	/// </summary>
	private float gapX = 16;
    public ViewAlignMode viewAlignMode = ViewAlignMode.CENTER;

	public void Init(List<ItemDef> itemList)
	{
        Init(itemList, ItemDefMenu.Mode.DEFAULT);
	}
    public void Init(List<ItemDef> itemList, ItemDefMenu.Mode itemMode)
    {
         Init(itemList, itemMode, null, false);
    }
    public void Init(List<ItemDef> itemList, ItemDefMenu.Mode itemMode, Action<ItemDefMenu.Action, ItemDef> onDo)
    {
        Init(itemList, itemMode, onDo, false);
    }
    public void Init(List<ItemDef> itemList, ItemDefMenu.Mode itemMode, Action<ItemDefMenu.Action, ItemDef> onDo, bool isShowCurrentAmount)
    {
        Init(itemList, itemMode, onDo, isShowCurrentAmount, null);
    }
    public void Init(List<ItemDef> itemList, ItemDefMenu.Mode itemMode, Action<ItemDefMenu.Action, ItemDef> onDo, bool isShowCurrentAmount, Action<List<ItemDef>> onAddItems)
    {
		this.itemList = itemList;
        this.itemMode = itemMode;
        this.onDo = onDo;
        this.isShowCurrentAmount = isShowCurrentAmount;
        this.onAddItems = onAddItems;
		DrawItems();
	}

	/// <summary>
	/// Empties the data only; icons already drawn stay until the next DrawItems.
	/// </summary>
	public void Clear()
	{
		itemList.Clear();
	}

    public void DrawItems()
    {
        displayItemList.ForEach( obj => { Destroy( obj.gameObject ); } );
        displayItemList.Clear();

        if( itemList.Count == 0 && titleLabel != null )
        {
            titleLabel.gameObject.SetActive( false );
        }

        // The container is created once and reused across draws. Its transform is reset every
        // time, so the row starts at this object's origin.
        if( container == null )
        {
            container = new GameObject( "Container" );
        }

        container.layer = gameObject.layer;
        container.transform.parent = gameObject.transform;
        container.transform.localPosition = Vector3.zero;
        container.transform.localRotation = Quaternion.identity;
        container.transform.localScale = Vector3.one;

        Vector3 curPos = Vector3.zero;
        itemList.ForEach( ( ItemDef item ) =>
        {
            GameObject itemContainer = GameObject.Instantiate( itemPrefab) as GameObject;
            itemContainer.transform.parent = container.transform;
            itemContainer.transform.localPosition = curPos;
            itemContainer.transform.localScale = Vector3.one;
            InventoryItemIcon icon = itemContainer.GetComponent<InventoryItemIcon>();
            // In ATTACH mode, null slots get BUTTONS and real items get ITEMMENUATTACH; every
            // other mode is passed through unchanged.
            icon.Init(InventoryItemIcon.Mode.DEFAULT, item, itemMode == ItemDefMenu.Mode.ATTACH ? ( item == null ? ItemDefMenu.Mode.BUTTONS : ItemDefMenu.Mode.ITEMMENUATTACH) : itemMode, onDo, null, isShowCurrentAmount, onAddItems); 
            // Copies the container's layer to every child, including inactive ones, so the whole
            // icon shares this object's layer.
            foreach(Transform t in itemContainer.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = container.layer;
            }

            // After the loop, curPos.x sits one gap past the last slot, which the centring step
            // subtracts.
            curPos.x += gapX;
            displayItemList.Add(icon);
        } );

        // LEFT and RIGHT take no branch, so the row starts at the origin and extends to the right.
        if (viewAlignMode == ViewAlignMode.CENTER)
        {
            //make it neat
            Vector3 containerPos = Vector3.zero;
            // Shifts left by half the span from the first slot to the last. For example, 3 items
            // give curPos.x 48, a span of 32 and an offset of -16, so the slots land at -16, 0 and
            // 16.
            containerPos.x = -(curPos.x - gapX) / 2;
            container.transform.localPosition = containerPos;
        }
    }

    public List<InventoryItemIcon> GetItemIcons()
    {
        return displayItemList;
    }

    public enum ViewAlignMode
    {
        LEFT,
        CENTER,
        RIGHT
    }
}
