/*
 * Shows one placeable with its title, level and upgrade cost, and lets the player step its level
 * up or down with two buttons. Init stores the id and definition, sets the title and icon texture,
 * and calls Refresh. Each button press changes the level and then calls Refresh, so the labels and
 * buttons follow the new level.
 */
using System;

using UnityEngine;

using Client.Data.Codex;

public class UnitIconFull : MonoBehaviour
{
	public InputElement inputElement;
	public InputElement upgradeButton;
	public InputElement downgradeButton;
	public MeshRenderer itemIcon;
	
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh costLabel;
	
	public int id { get; private set; }

	public PlaceableDef placeableDef { get; private set; }
	
	private void OnEnable()
	{
		upgradeButton.inputAction += HandleinputAction;
		downgradeButton.inputAction += HandleinputAction;
	}

	private void OnDisable()
	{
		upgradeButton.inputAction -= HandleinputAction;
		downgradeButton.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// Only the upgrade and downgrade buttons are subscribed, so presses on inputElement never
		// reach this handler.
		if(action == InputElement.InputAction.DOWN && input.IsConsideredClick())
		{
			if(element == upgradeButton)
			{
				placeableDef.Upgrade();
				Refresh();
			}
			else if(element == downgradeButton)
			{
				placeableDef.Downgrade();
				Refresh();
			}
		}
	}
	
	public void Init(int id, PlaceableDef placeableDef)
	{
		this.id = id;
		this.placeableDef = placeableDef;
		
		PlaceableInfo info = placeableDef.GetInfo();
		
		string iconName = "icon_info";
		
		if(placeableDef != null)
		{
			iconName = PlaceableDef.GetIconSprite(placeableDef.type);
			titleLabel.text = info.name.ToUpper();
			titleLabel.Commit();
		}
		
		itemIcon.material.mainTexture = Resources.Load(PlaceableInfo.GetIconSprite(placeableDef.type)) as Texture2D;
		
		Refresh();
	}
	
	void Refresh()
	{
		if(placeableDef.level < 0)
		{
			levelLabel.text = "LOCKED";
			costLabel.text = string.Empty;
		}
		else
		{
			levelLabel.text = "L" + placeableDef.displayLevel.ToString();
			int levelCost = placeableDef.GetLevel().credits;
			costLabel.text = levelCost.ToString();
			
			// The cost turns gray when it is more than the credits left, for example a cost of 300
			// with 200 remaining.
			if(levelCost > GameSceneManager.instance.credits.GetRemainingAmount())
			{
				costLabel.color = Color.gray;
			}
			else
			{
				costLabel.color = Color.white;
			}
		}
	
		levelLabel.Commit();
		costLabel.Commit();
		
		// Downgrade shows only above level 0, and upgrade only below the info's highest available
		// level.
		downgradeButton.gameObject.SetActive(placeableDef.level > 0);
		upgradeButton.gameObject.SetActive(placeableDef.level < placeableDef.GetInfo().GetMaxAvailableLevel());
	}
}
