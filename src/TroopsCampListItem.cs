/*
 * Shows a troop in the camp list with its upper-cased name and a view-only unit icon built from
 * its type and level.
 */
using UnityEngine;

using Client.Data;
using Client.Data.Codex;

public class TroopsCampListItem : MonoBehaviour {
	public InputElement inputElement;
	public UnitIcon unitIcon;
	
	public UnitIndDef unitIndDef;
	
	public tk2dTextMesh nameLabel;
	
	void OnEnable(){
		inputElement.inputAction += HandleinputAction;
	}
	
	void OnDisable(){
		inputElement.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.LEFT_UP && input.IsConsideredClick() && this.inputElement == element){
		}
	}
	
	public void Init(UnitIndDef unitIndDef)
	{
		this.unitIndDef = unitIndDef;
		Refresh();
	}
	
	public void Refresh()
	{
		nameLabel.text = unitIndDef.name.ToUpper();
		nameLabel.Commit();
		
		// A one-unit collection is built only to feed the icon, using the troop's type and level.
		this.unitIcon.Init(new UnitCollectionDef(){unitDef = new UnitDef(){type = unitIndDef.type, level = unitIndDef.level}, amount = 1}, UnitIcon.Mode.VIEW);
	}
}
