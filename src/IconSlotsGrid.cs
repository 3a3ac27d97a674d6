/*
 * Lays out a list of items as a grid of InventoryItemIcon prefab instances, with rows that wrap
 * after maxRowCount entries. Every Init overload leads to the five-argument Init, which stores the
 * list, mode, callback and scale and then calls DrawItems. DrawItems destroys the previous icons,
 * reuses or creates a child container, and places one icon per item. It steps right by gapX times
 * scale and starts a new row when a row is full.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data.Codex;
using Client.Data;

public class IconSlotsGrid : MonoBehaviour {

	public enum ViewAlignMode {
		LEFT = 0,
		CENTER = 1,
		RIGHT = 2
	}

	public enum VerticalAlignMode
	{
		TOP = 0,
		BOTTOM = 1,
	}
	
	public GameObject itemPrefab;
	public int maxRowCount = 10;

	public tk2dTextMesh titleLabel;

	public VerticalAlignMode verticalAlignMode;
	public ViewAlignMode viewAlignMode = ViewAlignMode.CENTER;

	private List<ItemDef> itemList = new List<ItemDef>();
	private List<InventoryItemIcon> displayItemList = new List<InventoryItemIcon>();

	/// <summary>
	/// gapY is negative so that new rows go downward by default.
	/// </summary>
	private float gapX = 16f;
	private float gapY = -16f;

	private float scale = 1f;
	
	private ItemDefMenu.Mode itemMode;
	private System.Action<ItemDefMenu.Action, ItemDef> onDo;
	private GameObject container;
	private bool isShowCurrentAmount = false;

	public void Init (List<ItemDef> itemList) {
		Init(itemList, ItemDefMenu.Mode.DEFAULT);
	}

	public void Init (List<ItemDef> itemList, ItemDefMenu.Mode itemMode) {
		Init(itemList, itemMode, null, false, 1f);
	}
	
	public void Init (List<ItemDef> itemList, ItemDefMenu.Mode itemMode, System.Action<ItemDefMenu.Action, ItemDef> onDo) {
		Init(itemList, itemMode, onDo, false);
	}

	public void Init (List<ItemDef> itemList, ItemDefMenu.Mode itemMode, System.Action<ItemDefMenu.Action, ItemDef> onDo, bool isShowCurrentAmount) {
		Init(itemList, itemMode, onDo, isShowCurrentAmount, 1f);
	}

	public void Init (List<ItemDef> itemList, ItemDefMenu.Mode itemMode, System.Action<ItemDefMenu.Action, ItemDef> onDo, bool isShowCurrentAmount, float scale) {
		this.itemList 					= itemList;
		this.itemMode 					= itemMode;
		this.onDo 						= onDo;
		this.isShowCurrentAmount		= isShowCurrentAmount;
		this.scale						= scale;
		DrawItems();
	}

	public void Clear () {
		itemList.Clear();
		DrawItems();
	}

	public void DrawItems() {
		// Redraws start by destroying every icon created earlier, so repeated Init calls do not
		// stack copies.
		displayItemList.ForEach(obj => Destroy(obj.gameObject));
		displayItemList.Clear();

		if (itemList.Count == 0 && titleLabel != null) {
			titleLabel.gameObject.SetActive(false);
		}

		// The container is created once and then reused, and its transform is reset to match this
		// object on every draw.
		if (container == null) {
			container = new GameObject ("Container");
		}
		container.layer = gameObject.layer;
		container.transform.parent = transform;
		container.transform.localPosition = Vector3.zero;
		container.transform.localRotation = Quaternion.identity;
		container.transform.localScale = Vector3.one;

		Vector3 curPos = Vector3.zero;
		if (viewAlignMode == ViewAlignMode.CENTER) {
			// Centring example: 5 items, maxRowCount 10, gapX 16 gives a start x of -(4×16)/2 =
			// -32, so the row spans -32 to 32.
			curPos.x = -((Mathf.Min(itemList.Count, maxRowCount) - 1) * gapX) / 2;
		}

		int count = 0;
		float instGapY = gapY;
		if (verticalAlignMode == VerticalAlignMode.BOTTOM) {
			// BOTTOM flips the row step to +16 so that rows stack upward.
			instGapY = -gapY;
		}
		itemList.ForEach(item => {
			count++;
			GameObject instItemObj			= Instantiate(itemPrefab) as GameObject;
			instItemObj.transform.parent 	= container.transform;
			instItemObj.transform.localPosition = curPos;
			instItemObj.transform.localScale = Vector3.one * scale;
			InventoryItemIcon icon			= instItemObj.GetComponent<InventoryItemIcon>();
			// In ATTACH mode, real items get ATTACH_QUANTITY while null entries keep ATTACH, which
			// InventoryItemIcon.Refresh draws as an add slot.
			icon.Init(InventoryItemIcon.Mode.DEFAULT, item, itemMode == ItemDefMenu.Mode.ATTACH ? (item != null ? ItemDefMenu.Mode.ATTACH_QUANTITY : ItemDefMenu.Mode.ATTACH) : itemMode, onDo, null, isShowCurrentAmount, null, InventoryItemIcon.ClickMode.INFO, scale);
			// Every child, inactive ones included, is moved to the container's layer so the whole
			// icon renders on the same layer.
			foreach (Transform t in instItemObj.GetComponentsInChildren<Transform>(true)) {
				t.gameObject.layer			= container.layer;
			}

			curPos.x += gapX * scale;
			// Wrap example with CENTER: with 13 items and maxRowCount 10, after the 10th item 3
			// remain, so the next row starts at x = -(2×16)/2 = -16.
			if (count % maxRowCount == 0) {
				curPos.y += instGapY;
				if (viewAlignMode == ViewAlignMode.CENTER) {
					curPos.x = -((Mathf.Min(itemList.Count - count, maxRowCount) - 1) * gapX) / 2;	
				} else if (viewAlignMode == ViewAlignMode.LEFT) {
					curPos.x = 0;
				}
			}

			displayItemList.Add(icon);
		});
	}

	public List<InventoryItemIcon> GetItemIcons () {
		// Returns the live list field, which the next DrawItems empties and refills.
		return displayItemList;
	}
}
