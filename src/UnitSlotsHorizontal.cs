/*
 * Lays out a horizontal row of UnitIcon prefabs, one per UnitCollectionDef. Init stores the list
 * and mode, then calls DrawItems. DrawItems clears the old icons, reuses or creates the child
 * container, places icons 16 units apart and centers the row for CENTER alignment.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Client.Data;

public class UnitSlotsHorizontal : MonoBehaviour
{
	public GameObject itemPrefab;
	public ScaleAlignment alignment = ScaleAlignment.CENTER;
	
	List<UnitCollectionDef> unitList = new List<UnitCollectionDef>();
	List<UnitIcon> displayUnitList = new List<UnitIcon>();
	
	float gapX = 16.0f;
	
	UnitIcon.Mode iconMode;
	
	System.Action<ItemDefMenu.Action, ItemDef> onDo;
	
	GameObject container;
	
	bool isShowCurrentAmount = false;
		
	public void Init(List<UnitCollectionDef> unitList, UnitIcon.Mode iconMode)
	{
		Init(unitList, iconMode, false);
	}
	
	public void Init(List<UnitCollectionDef> unitList, UnitIcon.Mode iconMode, bool isShowCurrentAmount)
	{
		this.unitList = unitList;
		this.iconMode = iconMode;
		this.isShowCurrentAmount = isShowCurrentAmount;
		
		DrawItems();
	}
	
	public void Clear()
	{
		displayUnitList.ForEach((obj) => {
			Destroy(obj.gameObject);
		});
		
		displayUnitList.Clear();
	}
	
	public void DrawItems()
	{
		Clear();
		
		// The container is created once and kept; Clear destroys only the icons inside it.
		if(container == null)
		{
			container = new GameObject("Container");
		}
		
		container.layer = gameObject.layer;
		
		container.transform.parent = transform;
		container.transform.localPosition = Vector3.zero;
		container.transform.localRotation = Quaternion.identity;
		container.transform.localScale = Vector3.one;
		
		Vector3 curPos = Vector3.zero;
		
		unitList.ForEach((UnitCollectionDef unit) => {
			GameObject unitGO = Instantiate(itemPrefab) as GameObject;
			
			unitGO.transform.parent = container.transform;
			unitGO.transform.localPosition = curPos;
			unitGO.transform.localScale = Vector3.one;
			
			UnitIcon unitIcon = unitGO.GetComponent<UnitIcon>();
			unitIcon.Init(unit, iconMode);
			
			// Children take the container's layer, so cameras and raycasts filter the icons the
			// same way as this object.
			foreach(Transform child in unitGO.GetComponentsInChildren<Transform>(true))
			{
				child.gameObject.layer = container.layer;
			}
			
			curPos.x += gapX;
			
			displayUnitList.Add(unitIcon);
		});
		
		Vector3 offSet = Vector3.zero;
		
		if(alignment == ScaleAlignment.CENTER)
		{			
			// With one icon the offset is 0; with an empty list it is +8, since curPos.x stays 0.
			offSet.x = -(curPos.x - gapX) / 2.0f;
		}
		
		container.transform.localPosition = offSet;
		
	}
}
