/*
 * Draws icons for a list of definitions in rows of at most maxRowCount, each row centered on x.
 * DrawItems destroys earlier icons, reuses one container, wraps to a new row every maxRowCount
 * items, then raises the container to center the rows vertically.
 */
using Client.Data;
using Client.Data.Codex;
using System.Collections.Generic;
using System;

public class PlaceableIconSlotsGrid : UnityEngine.MonoBehaviour {
	public int maxRowCount = 10;

	public enum ViewAlignMode{
		LEFT,CENTER,RIGHT
	}

	public UnityEngine.GameObject itemPrefab;

	public ViewAlignMode viewAlignMode = ViewAlignMode.CENTER;

	public tk2dTextMesh titleLabel;

	List<PlaceableDef> itemList = new List<PlaceableDef>();

	List<PlaceableIcon> displayItemList = new List<PlaceableIcon>();

	UnityEngine.GameObject container;

	float gapX = 16f;

	float gapY = 16f;

	PlaceableIcon.Mode mode;

	public void Init(List<PlaceableDef> itemList){
		Init(itemList, PlaceableIcon.Mode.VIEW);
	}

	public void Init(List<PlaceableDef> itemList, PlaceableIcon.Mode mode){
		this.itemList = itemList;
		this.mode = mode;
		DrawItems();
	}

	public void DrawItems(){
		displayItemList.ForEach((obj)=>{
			UnityEngine.GameObject.Destroy(obj.gameObject);
		});
		displayItemList.Clear();

		if(itemList.Count == 0 && titleLabel != null){
			titleLabel.gameObject.SetActive(false);
		}

		if(container == null){
			container = new UnityEngine.GameObject("Container");
		}
		container.layer = this.gameObject.layer;
		container.transform.parent = this.transform;

		UnityEngine.Vector3 containerCenter = new UnityEngine.Vector3();

		container.transform.localPosition = UnityEngine.Vector3.zero;
		container.transform.localRotation = UnityEngine.Quaternion.identity;
		container.transform.localScale = UnityEngine.Vector3.one;

		UnityEngine.Vector3 curPos = UnityEngine.Vector3.zero;
		// The first row starts left of zero by half its span: 10 items at gap 16 start at -72 and
		// end at +72.
		curPos.x = -(((UnityEngine.Mathf.Min(itemList.Count,maxRowCount) - 1) * gapX)/2);

		int count = 0;
		itemList.ForEach(
			(PlaceableDef item)=>{
				count++;
				UnityEngine.GameObject itemGO = UnityEngine.GameObject.Instantiate(itemPrefab) as UnityEngine.GameObject;
				itemGO.transform.parent = container.transform;
				itemGO.transform.localPosition = curPos;
				itemGO.transform.localScale = UnityEngine.Vector3.one;

				PlaceableIcon placeableIcon = itemGO.GetComponent<PlaceableIcon>();
				// Ids here are 1-based because count is incremented before Init.
				placeableIcon.Init(count,mode,item);

				foreach (UnityEngine.Transform trans in itemGO.GetComponentsInChildren<UnityEngine.Transform>(true)) {
					trans.gameObject.layer = container.layer;
				}

				curPos.x += gapX;

				if(count % maxRowCount == 0){
					curPos.y -= gapY;
					// After each full row the next row is recentered on the items left; e.g. 13
					// items with rows of 10 put the last 3 at -16, 0 and 16.
					curPos.x =  -(((UnityEngine.Mathf.Min(itemList.Count - count,maxRowCount) - 1) * gapX)/2);
				}

				displayItemList.Add(placeableIcon);
			}
		);

		// The container moves up half a gap per extra row: 25 items give (24/10) = 2 extra rows,
		// so y is +16.
		containerCenter.y += (gapY/2) * UnityEngine.Mathf.FloorToInt((count-1)/(maxRowCount));


		container.transform.localPosition = containerCenter;
		
	}
}
