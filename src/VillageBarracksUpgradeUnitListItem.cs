/*
 * Shows one unit as a barracks list row, with its gold cost, time or unlock requirement, and
 * starts the unit's upgrade when its upgrade button is clicked. Init stores the unit state and
 * calls Refresh, and both Refresh and UpgradeUnit read that state. Clicks reach HandleinputAction
 * only while the row is enabled. UpgradeUnit checks for a next level, requirements and gold, then
 * either upgrades through the barracks or opens a gold or alert overlay.
 */
using Client;
using Client.Data;
using Client.Data.Codex;
using UnityEngine;

public class VillageBarracksUpgradeUnitListItem : MonoBehaviour
{
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh costLabel;
	public tk2dTextMesh timeLabel;
	public tk2dTextMesh reqLabel;
	public tk2dTextMesh infoLabel;
	public GeekSprite bgLeft;
	public GeekSprite bgMid;
	public GeekSprite bgRight;

	public GeekSprite icon;
	public InputElement iconButton;
	
	public BarracksUpgradeUnitButton upgradeUnitButton;
	public tk2dTextMesh recruitButtonLabel;
	public UnitStateDef unitStateDef;

	/// <summary>
	/// Subscribes to both the icon and the upgrade button; OnDisable removes the same handler, so a
	/// disabled row ignores input and re-enabling does not add it twice.
	/// </summary>
	void OnEnable()
	{
		iconButton.inputAction += HandleinputAction;
		upgradeUnitButton.inputElement.inputAction += HandleinputAction;
	}

	void OnDisable ()
	{
		iconButton.inputAction -= HandleinputAction;
		upgradeUnitButton.inputElement.inputAction -= HandleinputAction;
	}

	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.SELECT)
		{
			if (input.IsConsideredClick())
			{
				if (element == iconButton)
				{
				}
				else if (element == upgradeUnitButton.inputElement)
				{
					UpgradeUnit();
				}
			}
		}
	}
	
	void UpgradeUnit ()
	{
		UnitInfo info = CodexUnits.instance.Get(unitStateDef.unitType);
		
		// At the last level there is nothing to upgrade, so the click does nothing.
		if (!unitStateDef.HasNextLevel())
		{
			return;
		}
		
		// Requirements are read from the current level's info, not the next level's.
		if (Requirement.HasRequirements(ClientManager.client.userData, unitStateDef.GetLevelInfo().requirements))
		{
			
			// Takes the amount of the gold-type entry in the next level's costs.
			int goldCost = unitStateDef.GetNextLevelInfo().costs.Find(delegate(Cost obj){ return obj.type == Cost.Type.Gold; }).amount;
			
			if (ClientManager.client.userData.resources.gold.CanSpend(goldCost))
			{
				ClientManager.client.userData.village.GetBarracks().UpgradeUnit(unitStateDef);
			}
			else
			{
				// The shortfall shown in the overlay, e.g. a cost of 500 with 320 held gives 180.
				int diffGold = goldCost - ClientManager.client.userData.resources.gold.GetAmount();

				WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughGoldMenu>(new NotEnoughGoldMenuParams()
					{
						goldNeeded = diffGold,
						goldMessage = "recruit a " + info.name,
						confirmFunc = delegate() {
							// Confirming reruns the whole method, so the level, requirement and
							// gold checks run again.
							UpgradeUnit ();
						}
					}
				);
			}
		}
		else
		{
			WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
				{
					title = "NOT YET!",
					message = "You need a " + unitStateDef.GetLevelInfo().requirements[0].GetText() + " to recruit a " + info.name,
					but1Text = "OK",
					but1Colour = Color.white,
				}
			);
		}
	}
	
	public void Init (UnitStateDef unitStateDef)
	{
		this.unitStateDef = unitStateDef;
		Refresh();
	}
	
	public void Refresh ()
	{
		
		UnitInfo info = CodexUnits.instance.Get (unitStateDef.unitType);
		
		titleLabel.text = info.name.ToUpper ();
		titleLabel.Commit ();
		
		bool unlocked = unitStateDef.IsUnlocked ();
		
		upgradeUnitButton.Refresh (unlocked);
		
		if (unlocked)
		{
			reqLabel.gameObject.SetActive(false);
			recruitButtonLabel.gameObject.SetActive(true);
			
			// Uses the next level's cost when one exists, otherwise the current level's, so a
			// maxed unit still shows a price.
			int goldCost = (unitStateDef.HasNextLevel() ? unitStateDef.GetNextLevelInfo() : unitStateDef.GetLevelInfo()).costs.Find(delegate(Cost obj){ return obj.type == Cost.Type.Gold; }).amount;

			costLabel.text = goldCost + " G";
			// Gray marks a cost the player cannot currently afford.
			costLabel.color = ClientManager.client.userData.resources.gold.CanSpend(goldCost) ? Color.white : Color.gray;
			costLabel.Commit();
			costLabel.gameObject.SetActive(true);
			
			timeLabel.text = (unitStateDef.HasNextLevel() ? unitStateDef.GetNextLevelInfo() : unitStateDef.GetLevelInfo()).time.FormatTimeLeft().ToUpper();
			timeLabel.Commit();
			timeLabel.gameObject.SetActive(true);
			
			bgLeft.config.color = GameColours.UI_ITEM_UNLOCKED;
			bgMid.config.color = GameColours.UI_ITEM_UNLOCKED;
			bgRight.config.color = GameColours.UI_ITEM_UNLOCKED;
		}
		else
		{
			upgradeUnitButton.gameObject.SetActive(true);
			
			
			reqLabel.text = unitStateDef.GetLevelInfo().requirements[0].GetText().ToUpper();
			reqLabel.Commit();
			reqLabel.gameObject.SetActive(true);
			
			
			costLabel.gameObject.SetActive(false);
			timeLabel.gameObject.SetActive(false);
			
			recruitButtonLabel.gameObject.SetActive(false);
			
			bgLeft.config.color = GameColours.UI_ITEM_LOCKED;
			bgMid.config.color = GameColours.UI_ITEM_LOCKED;
			bgRight.config.color = GameColours.UI_ITEM_LOCKED;
		}
		
		// Meshes are rebuilt so the new background colours appear.
		bgLeft.RegenerateMesh();
		bgMid.RegenerateMesh();
		bgRight.RegenerateMesh();
	}
}
