/*
 * A list row for one individual unit: Init stores the unit, the callback and the button caption,
 * then Refresh fills the labels and the icon. Releasing the assign button calls the stored
 * callback with the CARRY action and this row's unit, so Init must run before the button can be
 * pressed.
 */
using UnityEngine;

public class TroopIndListItem : MonoBehaviour 
{
	private string buttonText = string.Empty;
	
	public UnitIcon unitIcon;
	public UnitIndDef unitIndDef;
	public tk2dTextMesh buttonLabel;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh numberLabel;
	public InputElement assignButton;
	
	private System.Action<ItemDefMenu.Action, UnitIndDef> onDo;
	
	private void OnEnable()
	{
		assignButton.inputAction += HandleinputAction;
	}
	
	private void OnDisable()
	{
		assignButton.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.UP)
		{
			if (element == assignButton)
			{
				onDo(ItemDefMenu.Action.CARRY, unitIndDef);
			}
		}
	}
	
	public void Init(UnitIndDef unitIndDef, System.Action<ItemDefMenu.Action, UnitIndDef> onDo)
	{
		Init(unitIndDef, onDo, "ASSIGN");
	}
	
	public void Init(UnitIndDef unitIndDef, System.Action<ItemDefMenu.Action, UnitIndDef> onDo, string buttonText)
	{
		this.unitIndDef = unitIndDef;
		this.onDo = onDo;
		this.buttonText = buttonText;
		
		Refresh();
	}
	
	public void Refresh()
	{
		buttonLabel.text = buttonText;	
		buttonLabel.Commit();
		
		titleLabel.text = unitIndDef.name.ToUpper();
		titleLabel.Commit();
		
		levelLabel.text = "Level " + unitIndDef.displayLevel + " " + Client.Data.Codex.CodexUnits.instance.Get(unitIndDef.type).name;
		levelLabel.Commit();
		
		// UnitIcon takes a unit collection, so a one-unit collection is built from the unit's type
		// and display level just to draw the icon.
		Client.Data.UnitCollectionDef uc = new Client.Data.UnitCollectionDef
		{
			unitDef = new UnitDef{
				type = unitIndDef.type,
				level = unitIndDef.displayLevel
			},
			amount = 1
		};
		unitIcon.Init(uc, UnitIcon.Mode.VIEW);
	}
}
