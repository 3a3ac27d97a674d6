/*
 * Shows one unit stack from a UnitCollectionDef as an icon texture, an amount badge and a level
 * badge, and opens a unit info overlay when tapped. Init stores the data and mode, then calls
 * Refresh. Refresh dereferences unitCollectionDef, so it needs a non-null one. Input is subscribed
 * only while the object is enabled.
 */
using UnityEngine;

using Client;
using Client.Data;
using Client.Data.Codex;

public class UnitIcon : MonoBehaviour
{
	public InputElement inputElement;
	public GeekSprite background;
	public MeshRenderer itemIcon;
	
	public tk2dTextMesh amountLabel;
	public GameObject amountInfo;
	
	public tk2dTextMesh levelLabel;
	public GameObject levelInfo;
	
	public int id { get; private set; }
	
	public UnitCollectionDef unitCollectionDef { get; private set; }
	
	public UnitIcon.Mode mode { get; private set; }

	private void OnEnable()
	{
		inputElement.inputAction += HandleinputAction;
	}

	private void OnDisable()
	{
		inputElement.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// Only a press that counts as a click on this icon's own element reacts. The overlay's
		// type comes from the barracks' state for the stack's unit type.
		if(action == InputElement.InputAction.DOWN && input.IsConsideredClick() && element == inputElement)
		{
			if(unitCollectionDef != null)
			{
				UnitStateDef unitStateDef = ClientManager.client.userData.village.GetBarracks().GetUnitState(unitCollectionDef.unitDef.type);
				WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<UnitInfoMenu>(new UnitInfoMenuParams() {
					type = unitStateDef.unitType
				});
			}
		}
	}
	
	public void Init(UnitCollectionDef unitCollectionDef, UnitIcon.Mode mode)
	{
		Init(unitCollectionDef, mode, 1.0f);
	}
	
	public void Init(UnitCollectionDef unitCollectionDef, UnitIcon.Mode mode, float scale)
	{
		this.unitCollectionDef = unitCollectionDef;
		this.mode = mode;
		
		// The scale multiplies the current one, so two Init calls with 0.5 leave the icon at 0.25.
		itemIcon.transform.localScale *= scale;
		
		if(mode == UnitIcon.Mode.ICON)
		{
			// ICON mode turns off the collider, so the icon gets no input.
			inputElement.collider.enabled = false;
		}
		
		Refresh();
	}
	
	public void Refresh()
	{
		if(amountInfo != null)
		{
			amountInfo.SetActive(false);
			
			// The amount badge shows only for a positive amount; zero hides it.
			if(unitCollectionDef.amount > 0)
			{
				amountInfo.SetActive(true);
				amountLabel.text = unitCollectionDef.amount.ToString();
				amountLabel.Commit();
			}
		}
		
		if(levelInfo != null)
		{
			levelInfo.SetActive(false);
			
			if(unitCollectionDef.unitDef.level >= 0)
			{
				levelInfo.SetActive(true);
				
				levelLabel.text = unitCollectionDef.unitDef.displayLevel.ToString();
				levelLabel.Commit();
			}
		}
		
		itemIcon.material.mainTexture = Resources.Load(UnitInfo.GetIconSprite(unitCollectionDef.unitDef.type)) as Texture2D;
	}
	
	public enum Mode : int
	{
		VIEW,
		ADD,
		EDIT,
		ICON,
		INFO
	}
}
