/*
 * Builds a vertical column of unit icons under this object from a list of available units, and
 * reports the unit whose icon is pressed down through onSelectUnit. Refresh removes the previous
 * icons and their handlers before rebuilding, so it can be called again.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class UnitAddMenu : MonoBehaviour
{		
    public System.Action<UnitDef> onSelectUnit;
	public GameObject iconPrefab;
	
	List<GameAddUnitIcon> addIcons = new List<GameAddUnitIcon>();
	
	public void Refresh(List<UnitIndDef> availableUnits)
	{
		// Unsubscribing before destroying keeps this menu's handler off icons being removed.
		addIcons.ForEach((obj) => {
			obj.inputElement.inputAction -= HandleinputAction;
			Destroy(obj.gameObject);
		});
		
		addIcons.Clear();
		
		Vector3 pos = Vector3.zero;
		
		float gapY = 16;
		
		availableUnits.ForEach((obj) => {
			
			GameObject iconGO = Instantiate(iconPrefab) as GameObject;
			GameAddUnitIcon icon = iconGO.GetComponent<GameAddUnitIcon>(); 
			
			iconGO.transform.parent = transform;
			iconGO.transform.localPosition = pos;
			iconGO.transform.localScale = Vector3.one;
			icon.Init(new UnitDef() { type = obj.type, level = obj.level }, 1);
			
			icon.inputElement.inputAction += HandleinputAction;
			
			// Icons stack downward from the parent origin: y = 0, -16, -32, and so on.
			pos.y -= gapY;
			
			addIcons.Add(icon);
		});
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// Camera inputs are cancelled for every action on an icon, not only DOWN.
		GlobalCameraInputHandler.CancelAllInputs();
		
		if(action == InputElement.InputAction.DOWN)
		{
			addIcons.ForEach((obj) => {
				
				if(obj.inputElement == element)
				{
					if(onSelectUnit != null)
					{
						onSelectUnit(obj.unitDef);
					}
					
					// This return leaves only the lambda; ForEach still visits the remaining
					// icons.
					return;
				}
			});
		}
	}
	
}
