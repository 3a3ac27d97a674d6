/*
 * Shows a row of boost slots for one placeable. Init stores the placeable, its boost list, the
 * slot count, the display mode and the scale, then Refresh rebuilds one icon per slot. Each icon
 * reports back when it is selected and when it is updated. An update swaps the selected slot's
 * boost in the shared list, rebuilds the row and tells the placeable to update.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Client.Data;
using Client.Data.Codex;

public class BoostIconSlots : MonoBehaviour {
	public Transform iconStartLocation;
	public GameObject iconPrefab;

	private List<BoostDef> boostList = new List<BoostDef>();

	private int totalSlots;
	private List<BoostIcon> boostIconList = new List<BoostIcon>();

	private BoostIcon.Mode mode;

	public event Action<List<BoostDef>> onChanged;
	private PlaceableDef placeableDef;
	private float scale;
	private GenericStat.Type placeableStatType;

	/// <summary>
	/// Same as the five-argument Init with a scale of 1.
	/// </summary>
	public void Init(PlaceableDef placeableDef, List<BoostDef> boostList, int totalSlots, BoostIcon.Mode mode) {
		Init(placeableDef, boostList, totalSlots, mode, 1f);
	}

	public void Init(PlaceableDef placeableDef, List<BoostDef> boostList, int totalSlots, BoostIcon.Mode mode, float scale) {
		this.placeableDef = placeableDef;
		this.boostList = boostList;
		this.totalSlots  = totalSlots;
		this.mode = mode;
		this.scale = scale;
		Refresh();
	}

	private void Refresh() {
		boostIconList.ForEach(obj => Destroy(obj.gameObject));
		boostIconList.Clear();

		Vector3 offset = Vector3.zero;
		// Icons sit 15 local units apart along x, so three slots land at 0, 15 and 30. Slots past
		// the end of boostList get a null boost and show as empty.
		for(int i = 0; i < totalSlots; i++) {
			GameObject go = Instantiate(iconPrefab) as GameObject;
			go.transform.parent = transform;
			go.transform.localPosition = offset;
			go.transform.localScale = Vector3.one;
			offset.x += 15;
			BoostIcon boostIcon = go.GetComponent<BoostIcon>();
			boostIcon.OnSelected += HandleOnSelected;
			boostIcon.OnUpdated += HandleOnUpdated;
			if(i < boostList.Count) {
				boostIcon.Init(i, boostList[i], mode, placeableDef, scale);
			} else {
				boostIcon.Init(i, null, mode, placeableDef, scale);
			}
			foreach(Transform t in go.GetComponentsInChildren<Transform>(true))
			{	
				t.gameObject.layer = gameObject.layer;
			}
			boostIconList.Add(boostIcon);
		}
	}
	BoostIcon currentBoostIcon;
	private void HandleOnSelected (BoostIcon boostIcon) {
		currentBoostIcon = boostIcon;
	}

	private void HandleOnUpdated (BoostDef newBoostDef) {
		// The old boost is removed by the icon's id, which is its slot index and so its position
		// in boostList. Any new boost is then appended, so replacing slot 0 of [A, B] with C gives
		// [B, C].
		if(currentBoostIcon.boostDef != null) {
			boostList.RemoveAt(currentBoostIcon.id); //remove the original boostdef
		}
		if(newBoostDef != null) {
			boostList.Add(newBoostDef); //add the other one boostdef
		}
		Refresh();
		placeableDef.TriggerUpdate();
	}
}
