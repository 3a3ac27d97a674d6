/*
 * Draws scouted placeables as one row of view-only icons. DrawItems destroys the previous icons,
 * reuses one container, builds a fresh definition holding type and amount for each scouted entry,
 * and places icons 16 apart starting from zero; in CENTER mode the container is then shifted left
 * by half the row's span.
 */
using Client.Data;
using Client.Data.Codex;
using System.Collections.Generic;

public class PlaceableSlotsHorizontal : UnityEngine.MonoBehaviour {

	public enum ViewAlignMode{
		LEFT,CENTER,RIGHT
	}

	public UnityEngine.GameObject itemPrefab;

	public ViewAlignMode viewAlignMode = ViewAlignMode.CENTER;

	public tk2dTextMesh titleLabel;

	List<ScoutedPlaceableInfo> itemList = new List<ScoutedPlaceableInfo>();

	List<PlaceableIcon> displayItemList = new List<PlaceableIcon>();

	UnityEngine.GameObject container;

	float gapX = 16f;

	public void Init(List<ScoutedPlaceableInfo> itemList){
		this.itemList = itemList;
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
		container.transform.localPosition = UnityEngine.Vector3.zero;
		container.transform.localRotation = UnityEngine.Quaternion.identity;
		container.transform.localScale = UnityEngine.Vector3.one;

		UnityEngine.Vector3 curPos = UnityEngine.Vector3.zero;

		int count = 0;
		itemList.ForEach(
			(ScoutedPlaceableInfo item)=>{
				UnityEngine.GameObject itemGO = UnityEngine.GameObject.Instantiate(itemPrefab) as UnityEngine.GameObject;
				itemGO.transform.parent = container.transform;
				itemGO.transform.localPosition = curPos;
				itemGO.transform.localScale = UnityEngine.Vector3.one;
				
				PlaceableIcon placeableIcon = itemGO.GetComponent<PlaceableIcon>();
				// Ids are 0-based here since count increments after Init.
				placeableIcon.Init(count, PlaceableIcon.Mode.VIEW, new PlaceableDef() { type = item.type, amount = item.amount });
				
				foreach (UnityEngine.Transform trans in itemGO.GetComponentsInChildren<UnityEngine.Transform>(true)) {
					trans.gameObject.layer = container.layer;
				}
				
				curPos.x += gapX;
				
				displayItemList.Add(placeableIcon);
				count++;
			}
		);

		// LEFT and RIGHT both leave the container at zero, so the row starts at the origin.
		if(viewAlignMode == ViewAlignMode.CENTER){
			UnityEngine.Vector3 containerCenter = UnityEngine.Vector3.zero;
			// curPos.x ends at n times the gap, so the span is (n-1) gaps; 4 items span 48 and the
			// container moves to -24, while no items give +8.
			containerCenter.x = -((curPos.x - gapX)/2);
			
			
			container.transform.localPosition = containerCenter;
		}
		
	}
}
