/*
 * Lays out a horizontal row of UnitIndIcon prefabs, one per UnitIndDef, under a reusable child
 * container. Init stores the list, icon mode and callback, then calls DrawItems. DrawItems
 * destroys the previous icons, places new ones 16 units apart, and shifts the container to center
 * the row when alignment is CENTER.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class UnitIndSlotsHorizontal : MonoBehaviour
{
	public GameObject itemPrefab;
	public ScaleAlignment alignment = ScaleAlignment.CENTER;
	
	List<UnitIndDef> unitList = new List<UnitIndDef>();
	List<UnitIndIcon> displayUnitList = new List<UnitIndIcon>();
	
	float gapX = 16.0f;
	
	UnitIndIcon.Mode iconMode;
	
	System.Action<UnitIndDefSmallMenu.Action, UnitIndDef> onDo;
		
	public void Init(List<UnitIndDef> unitList, UnitIndIcon.Mode iconMode)
	{
		Init(unitList, iconMode, null);
	}
	
	public void Init(List<UnitIndDef> unitList, UnitIndIcon.Mode iconMode, System.Action<UnitIndDefSmallMenu.Action, UnitIndDef> onDo)
	{
		this.unitList = unitList;
		this.iconMode = iconMode;
		this.onDo = onDo;
		
		DrawItems();
	}
	
	public void Clear()
	{
		displayUnitList.ForEach((obj) => {
			Destroy(obj.gameObject);
		});
		
		displayUnitList.Clear();
	}
	
	GameObject container;
	
	public void DrawItems()
	{
		Clear();
		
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
		
		unitList.ForEach((UnitIndDef unit) => {
			GameObject unitGO = Instantiate(itemPrefab) as GameObject;
			
			unitGO.transform.parent = container.transform;
			unitGO.transform.localPosition = curPos;
			unitGO.transform.localScale = Vector3.one;
			
			UnitIndIcon unitIcon = unitGO.GetComponent<UnitIndIcon>();
			unitIcon.Init(unit, iconMode, 1.0f, onDo);
			
			// Every child of the new icon takes the container's layer, which was copied from this
			// object, so cameras and raycasts filter the row the same way as its parent.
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
			// After n icons curPos.x is 16n, so three icons give an offset of -16 and sit at -16,
			// 0 and 16.
			offSet.x = -(curPos.x - gapX) / 2.0f;
		}
		
		container.transform.localPosition = offSet;
		
	}
}
