/*
 * Shows one individual unit, or an empty add slot when its unitIndDef is null, and turns taps into
 * menus or callbacks. Init stores the unit, mode and optional action callback, then calls Refresh.
 * Refresh draws the name, level, upgraded marker and icon, and it dims and marks killed units. A
 * tap on an empty slot sends ATTACH straight to the callback. On a live unit, a tap opens a detail
 * overlay in INFO mode or a small action menu, whose result comes back through OnDo to the same
 * callback.
 */
using System;

using UnityEngine;

using Client.Data.Codex;

public class UnitIndIcon : MonoBehaviour
{
	public InputElement inputElement;
	public GeekSprite background;
	public MeshRenderer itemIcon;
	
	public tk2dTextMesh levelLabel;
	
	public GameObject nameInfo;
	public GeekSprite nameBG;
	public tk2dTextMesh nameLabel;
	
	public GeekSprite levelBG;
	public GameObject levelInfo;
	
	public GameObject upgradedInfo;
	
	public int id { get; private set; }
	
	public UnitIndDef unitIndDef { get; private set; }
	
	public UnitIndIcon.Mode mode { get; private set; }
	
    System.Action<UnitIndDefSmallMenu.Action, UnitIndDef> onAction;
	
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
		if(action == InputElement.InputAction.DOWN && input.IsConsideredClick() && element == inputElement)
		{
			// With no unit, ATTACH is sent with a null unitIndDef; a killed unit ignores taps.
			if(unitIndDef == null)
			{
				if(onAction != null)
				{
					onAction(UnitIndDefSmallMenu.Action.ATTACH, unitIndDef);
				}
			}
			else if(!unitIndDef.isKilled)
			{
				if(mode == UnitIndIcon.Mode.INFO)
				{
					WindowManager2.GetInstance().OpenWindowOverlay<UnitIndDefMenu>(new UnitIndDefMenuParams() {
						unitIndDef = unitIndDef
					});
				}
				else
				{
					// NEW and DETACH choose their own small-menu modes; every other mode uses
					// DEFAULT.
					UnitIndDefSmallMenu.Mode unitIndMode = UnitIndDefSmallMenu.Mode.DEFAULT;
					
					if(mode == UnitIndIcon.Mode.NEW)
					{
						unitIndMode = UnitIndDefSmallMenu.Mode.NEW_USE;
					}
					
					if(mode == UnitIndIcon.Mode.DETACH)
					{
						unitIndMode = UnitIndDefSmallMenu.Mode.DETACH;
					}
					
					WindowManager2.GetInstance().OpenWindowOverlay<UnitIndDefSmallMenu>(new UnitIndDefSmallMenuParams() {
						unitIndDef = unitIndDef,
						mode = unitIndMode,
						doFunc = OnDo
					});
				}
			}		
		}
	}
	
	public void Init(UnitIndDef unitIndDef, UnitIndIcon.Mode mode)
	{
		Init(unitIndDef, mode, 1.0f);
	}
	
	public void Init(UnitIndDef unitIndDef, UnitIndIcon.Mode mode, float scale)
	{
		Init(unitIndDef, mode, scale, null);
	}
	
	public void Init(UnitIndDef unitIndDef, UnitIndIcon.Mode mode, float scale, System.Action<UnitIndDefSmallMenu.Action, UnitIndDef> onAction)
	{
		this.unitIndDef = unitIndDef;
		this.mode = mode;
		this.onAction = onAction;
			
		// Scale multiplies the existing scale, so repeated Init calls compound it.
		itemIcon.transform.localScale *= scale;
			
		if(mode == UnitIndIcon.Mode.ICON)
		{
			inputElement.collider.enabled = false;
		}
		
		Refresh();
	}
	
	public void Refresh()
	{
		if(unitIndDef != null)
		{
			if(nameInfo != null)
			{
				if(unitIndDef.isKilled)
				{
					nameLabel.color = Color.red;
				}
				
				nameLabel.text = unitIndDef.name.ToUpper();
				nameLabel.Commit();
				
				// The name background width follows the name length; a 5-letter name gives a
				// scaleX of 55.
				nameBG.config.scaleX = unitIndDef.name.Length * 11;
				nameBG.RegenerateMesh();
			}
			
			if(upgradedInfo != null)
			{
				upgradedInfo.gameObject.SetActive(unitIndDef.isUpgraded);
			}
			
			if(levelInfo != null)
			{
				if(unitIndDef.isKilled)
				{
					levelBG.config.color = Color.red;
					levelBG.RegenerateMesh();
					levelLabel.color = Color.white;
					levelLabel.text = "X";
				}
				else
				{
					levelLabel.text = unitIndDef.displayLevel.ToString();
				}
				
				levelLabel.Commit();
			}
			
			if(unitIndDef.isKilled)
			{
				// Killed units are drawn at 40% alpha through the material's _Alpha property.
				itemIcon.material.SetFloat("_Alpha", 0.4f);
			}
			
			itemIcon.material.mainTexture = Resources.Load(UnitInfo.GetIconSprite(unitIndDef.type)) as Texture2D;
		}
		else
		{
			if(nameInfo != null)
			{
				nameInfo.gameObject.SetActive(false);
			}
			
			if(levelInfo != null)
			{
				levelInfo.gameObject.SetActive(false);
			}
			
			if(upgradedInfo != null)
			{
				upgradedInfo.gameObject.SetActive(false);
			}
			
			// The empty slot swaps the background to the add-unit sprite and hides the unit icon.
			background.SwapSprite(new GeekSpriteReference("_IconSpritesManager", "icon_add_unit"));
			
			itemIcon.gameObject.SetActive(false);
		}
	}
	
	private void OnDo(UnitIndDefSmallMenu.Action action, UnitIndDef item)
	{
		// The callback gets this icon's own unitIndDef, not the item argument passed in by the
		// menu.
		if(onAction != null)
		{
			onAction(action, unitIndDef);
		}
	}
	
	public enum Mode : int
	{
		VIEW,
		ADD,
		EDIT,
		ICON,
		INFO,
		NEW,
		DETACH
	}
}
