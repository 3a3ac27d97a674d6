/*
 * Builds one row of unit icon slots for each UnitGen or UnitNest stat of a defence's current
 * level. Each row's edits are written back to the defence under that stat's type. Rows are rebuilt
 * from scratch on each DrawRows call.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data.Codex;

public class DefenceInfoUnitsPanel : MonoBehaviour 
{
	public GameObject slotsPrefab;
	public Transform slotsLocation;
	
	private PlaceableDef placeableDef;
	private List<PlaceableIconSlots> unitIconSlotsList = new List<PlaceableIconSlots>();
	
	public void DrawRows(PlaceableDef placeableDef)
	{
		// Rows from an earlier call are destroyed and forgotten, so a redraw does not stack new
		// rows over old ones.
		foreach(PlaceableIconSlots unitIconSlots in unitIconSlotsList)
		{
			GameObject.Destroy(unitIconSlots.gameObject);
		}
		unitIconSlotsList.Clear();
		
		this.placeableDef = placeableDef;
		PlaceableLevel placeableLevel = placeableDef.GetLevel();
        List<GenericStat> genericStatList = placeableLevel.stats.FindAll(new System.Predicate<GenericStat>((GenericStat obj) => {
			return obj.type == GenericStat.Type.UnitGen || obj.type == GenericStat.Type.UnitNest;
		}));
		
		Vector3 curPos = slotsLocation.localPosition;
		genericStatList.ForEach(new System.Action<GenericStat>(delegate(GenericStat placeableStat) {
			GameObject unitIconSlotsGameObject = GameObject.Instantiate(slotsPrefab) as GameObject;
			unitIconSlotsGameObject.transform.parent = transform;
			unitIconSlotsGameObject.transform.localPosition = curPos;
			unitIconSlotsGameObject.transform.localScale = Vector3.one;
			// Rows step down 22 units from slotsLocation: the first sits at its y, the second at y
			// minus 22, and so on.
			curPos.y -= 22f;
			
			PlaceableIconSlots unitIconSlots = unitIconSlotsGameObject.GetComponent<PlaceableIconSlots>();
			unitIconSlots.onChanged += HandleUnitsChanged;
			
			List<PlaceableDef> possibleUnits = new List<PlaceableDef>();
			// Each unit type the stat allows is offered at its highest available level.
			placeableStat.placeables.ForEach(delegate(PlaceableInfo.Type obj) {
				PlaceableInfo placeableInfo = CodexDefences.instance.Get(obj);
				possibleUnits.Add(new PlaceableDef() { type = obj, level = placeableInfo.GetMaxAvailableLevel() });
			});
			
			unitIconSlotsList.Add(unitIconSlots);
            // The slot count is amount1 truncated to int, so 3.7 gives 3 slots; the current units
            // come from the defence's list for this stat type.
            unitIconSlots.Init(placeableStat.type, (int)placeableStat.amount1, placeableDef.GetInternalPlaceableListByStatType(placeableStat.type), possibleUnits, PlaceableIcon.Mode.EDIT);
			foreach(Transform child in unitIconSlotsGameObject.GetComponentsInChildren<Transform>(true))
			{
				child.gameObject.layer = gameObject.layer;
			}
		}));
	}
	
	void OnDestroy()
	{
		// Unsubscribes from the rows still in the list, so a destroyed panel gets no more change
		// calls.
		unitIconSlotsList.ForEach(new System.Action<PlaceableIconSlots>(delegate(PlaceableIconSlots obj) {
			obj.onChanged -= HandleUnitsChanged;
		}));
	}
	
    private void HandleUnitsChanged(List<PlaceableDef> unitList, GenericStat.Type statType)
    {
        Debug.Log("HandleUnitsChanged");
        placeableDef.SetInternalPlaceableListByStatType(statType, unitList);
    }
}
