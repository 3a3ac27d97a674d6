/*
 * Builds a row of slot icons for one stat type and keeps the unit list in step with edits. Refresh
 * destroys and rebuilds every icon, filling slot i from unitList[i] or leaving it empty.
 * OnSelected marks the current icon; its OnUpdated result replaces that slot's entry, then the row
 * is rebuilt and onChanged raised.
 */
using Client.Data;
using Client.Data.Codex;
using System.Collections.Generic;
using System;

public class PlaceableIconSlots : UnityEngine.MonoBehaviour {
	public tk2dTextMesh titleLabel;

	public UnityEngine.Transform iconStartLocation;

	public UnityEngine.GameObject iconPrefab;

	List<PlaceableIcon> placeableIcons = new List<PlaceableIcon>();

	List<PlaceableDef> unitList = new List<PlaceableDef>();

	List<PlaceableDef> potentialUnitsList = new List<PlaceableDef>();

	public event Action<List<PlaceableDef>, Client.Data.Codex.GenericStat.Type> onChanged;

	int totalSlots;

	PlaceableIcon currentPlaceableIcon;

	Client.Data.Codex.GenericStat.Type placeableStatType;

	PlaceableIcon.Mode mode;

	public void Init(Client.Data.Codex.GenericStat.Type placeableStatType, int totalSlots, List<PlaceableDef> unitList, List<PlaceableDef> potentialUnitsList, PlaceableIcon.Mode mode){
		this.placeableStatType = placeableStatType;
		titleLabel.text = CodexLexicon.instance.GetGenericStat(placeableStatType).name;
		titleLabel.Commit();

		this.totalSlots = totalSlots;
		// The list is stored by reference, so the edits in HandleOnUpdated change the caller's
		// list too.
		this.unitList = unitList;
		this.potentialUnitsList = potentialUnitsList;
		this.mode = mode;

		Refresh();
	}

	void Refresh(){
		placeableIcons.ForEach((obj)=>{
			UnityEngine.GameObject.Destroy(obj.gameObject);
		});
		placeableIcons.Clear();

		UnityEngine.Vector3 iconLocation = iconStartLocation.localPosition;

		for(int i = 0; i < totalSlots; i++){
			UnityEngine.GameObject icon = UnityEngine.GameObject.Instantiate(iconPrefab) as UnityEngine.GameObject;
			icon.transform.parent = this.transform;
			icon.transform.localPosition = iconLocation;
			icon.transform.localScale = UnityEngine.Vector3.one;

			// Slots step 15 along x: slots 0, 1, 2 sit at start, start+15, start+30.
			iconLocation.x += 15;

			PlaceableIcon placeableIcon = icon.GetComponent<PlaceableIcon>();
			placeableIcon.Init(i, mode, (i < unitList.Count)? unitList[i] : null, potentialUnitsList);
			placeableIcon.OnSelected += this.HandleOnSelected;
			placeableIcon.OnUpdated += this.HandleOnUpdated;
            placeableIcons.Add(placeableIcon);

			// Every child, inactive ones included, takes this object's layer.
			foreach (UnityEngine.Transform trans in icon.GetComponentsInChildren<UnityEngine.Transform>(true)) {
				trans.gameObject.layer = this.gameObject.layer;
			}
		}
	}

	void HandleOnSelected(PlaceableIcon placeableIcon){
		currentPlaceableIcon = placeableIcon;
	}

	/// <summary>
	/// Removing the old entry and then appending the new one moves the edited unit to the end:
	/// editing slot 0 of [A, B] to C gives [B, C]. A null result just clears the slot.
	/// </summary>
	void HandleOnUpdated(PlaceableDef newPlaceableDef){
		if(currentPlaceableIcon.placeableDef != null){
			unitList.RemoveAt(currentPlaceableIcon.id);
		}

		if(newPlaceableDef != null){
			unitList.Add(newPlaceableDef);
		}
		Refresh();

		if(onChanged != null){
			onChanged(unitList, placeableStatType);
		}
	}
}
