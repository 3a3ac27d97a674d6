/*
 * One row in the architect's placeable list, showing a placeable's name, level and upgrade status,
 * and sending upgrade presses to the architect. Init stores the placeable state, sets up the icon
 * and calls Refresh. Refresh can also be reached through the base class and picks labels and
 * colours for the unlocked or locked case. A click runs UpgradePlaceable, which first returns
 * early for locked, upgrading or maxed placeables. It then checks the next level's requirements
 * and gold before queueing the upgrade with the architect, or opens a gold or alert overlay.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data.Codex;
using Client.Data;
using Client;

public class VillageArchitectPlaceablesListItem : VillageArchitectPlaceablesListItemBase
{
	public GeekSprite								bgLeft;												// our nice background
	public GeekSprite								bgMid;												// our nice background
	public GeekSprite								bgRight;											// our nice background
	
	public ArchitectUpgradePlaceableButton			upgradeButton;										// the upgrade button
	public tk2dTextMesh								upgradeButtonLabel;
	public tk2dTextMesh								nextLevelReqLabel;

	public PlaceableStateDef						placeableStateDef;									// our nice placeable ID
	public tk2dTextMesh								titleLabel;											// the title label	
	public tk2dTextMesh								levelLabel;
	public tk2dTextMesh								costLabel;											// the amount of gold label
	public UITimeText								timeLabel;											// the amount of time to upgrade
	public tk2dTextMesh								reqLabel;
	public tk2dTextMesh								reqLabel1;
	public tk2dTextMesh								reqLabel2;
	public PlaceableStateIcon   					placeableStateIcon;
	
	/// <summary>
	/// Reset to false at the start of every Refresh.
	/// </summary>
	private bool 									isUpgrading = false;
	
	/// <summary>
	/// The handler is added here and removed in OnDisable, so it is attached only while the row is
	/// active.
	/// </summary>
	void OnEnable()
	{
		upgradeButton.inputElement.inputAction += HandleinputAction;
	}
	
	void OnDisable()
	{
		upgradeButton.inputElement.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput by)
	{
		// Reacts only to a full click on this row's upgrade button.
		if (action == InputElement.InputAction.DOWN_AND_UP && by.IsConsideredClick() && element == upgradeButton.inputElement)
		{
			UpgradePlaceable();
		}
	}	
	
	private void UpgradePlaceable ()
	{
		// The three early returns run in order: not unlocked, already upgrading, no next level.
		if (!placeableStateDef.IsUnlocked())	//shouldn't happen
		{
			return;
		}
		
		if (isUpgrading) //can't queue the same thing
		{
			return;
		}
		
		if (!placeableStateDef.HasNextLevel()) //fully upgraded
		{
			return;
		}

		//var
		PlaceableLevel nextLevelInfo = placeableStateDef.GetNextLevelInfo();
		
		if (Requirement.HasRequirements(ClientManager.client.userData, nextLevelInfo.requirements))  
		{
			//find our costs
			Cost goldCost = nextLevelInfo.costs.Find(obj => obj.type == Cost.Type.Gold);
			
			if (goldCost != null)
			{
				if (ClientManager.client.userData.resources.gold.CanSpend(goldCost.amount))
				{
					ClientManager.client.userData.village.GetArchitect().UpgradePlaceable(placeableStateDef);
				}
				else
				{
					// The shortfall is the cost minus the gold held, e.g. 1200 - 1000 = 200;
					// confirmFunc re-runs UpgradePlaceable with all its checks.
					WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughGoldMenu>(new NotEnoughGoldMenuParams()
						{
							goldNeeded = goldCost.amount - ClientManager.client.userData.resources.gold.GetAmount(),
							goldMessage = "upgrade your " + placeableStateDef.GetInfo().name + "s",
							confirmFunc = UpgradePlaceable
							}
						);
				}	
			}
		}
		else
		{	
			WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
			{
				title = "NOT YET",
				message = "You need a " + nextLevelInfo.requirements[0].GetText() + " to upgrade your " + placeableStateDef.GetInfo().name + "s",
				but1Text = "OK",
				but1Colour = Color.white
			});

			return;			
		}
	}

	public void Init(PlaceableStateDef placeableStateDef)
	{
		this.placeableStateDef = placeableStateDef;
		placeableStateIcon.Init(placeableStateDef, PlaceableStateIcon.Mode.VIEW);

		Refresh();
	}

	public override void Refresh ()
	{
		// The title is set here and committed once at the end, after its colour may have changed.
		titleLabel.text = placeableStateDef.GetInfo().name.ToUpper();
						
		bool isVisible = false;
		bool isUnlocked = placeableStateDef.IsUnlocked();
		
		ArchitectDef architect = ClientManager.client.userData.village.GetArchitect();
	
		isUpgrading = false;		
		if (isUnlocked)
		{
			if (placeableStateDef.HasNextLevel())
			{
				List <Requirement> requirements = placeableStateDef.GetNextLevelInfo().requirements;
				
				// Shows the first requirement of the next level, or "-" when that level has none.
				if (requirements.Count > 0)
				{
					reqLabel1.text = "Upgrades at";
					reqLabel2.text = requirements[0].GetText2().ToUpper();
				}
				else
				{
					reqLabel1.text = "-";
					reqLabel2.text = string.Empty;
				}
				
				nextLevelReqLabel.text = string.Empty;
			}
			else	//fully upgraded
			{
				// At the last level both status lines are blank and the separate label says fully
				// upgraded.
				reqLabel1.text = string.Empty;
				reqLabel2.text = string.Empty;
				
				nextLevelReqLabel.text = "Fully Upgraded!";
			}

			reqLabel1.Commit();
			reqLabel2.Commit();
			nextLevelReqLabel.Commit();

			levelLabel.text = "LEVEL " + placeableStateDef.displayLevel;

		
			//colours
			bgLeft.config.color = GameColours.UI_ARCHITECT_DEFENCE_DEFAULT;
			bgMid.config.color = GameColours.UI_ARCHITECT_DEFENCE_DEFAULT;
			bgRight.config.color = GameColours.UI_ARCHITECT_DEFENCE_DEFAULT;

		}
		else	//locked (not even bought yet)
		{
			//var
			List <Requirement> requirements = placeableStateDef.GetNextLevelInfo().requirements;
				
			if (requirements.Count > 0)
			{
				reqLabel1.text = "Unlocks at";
				reqLabel2.text = requirements[0].GetText2().ToUpper();
			}
			else
			{
				reqLabel1.text = "-";
				reqLabel2.text = string.Empty;
			}
			
			// The locked look greys the text labels as well as switching the background colour.
			reqLabel1.color = Color.gray;
			reqLabel2.color = Color.gray;
			levelLabel.color = Color.gray;			
			titleLabel.color = Color.gray;
			
			nextLevelReqLabel.text = string.Empty;
			levelLabel.text = "LOCKED";
			reqLabel1.Commit();
			reqLabel2.Commit();
			nextLevelReqLabel.Commit();

			//colours
			bgLeft.config.color = GameColours.UI_ARCHITECT_DEFENCE_LOCKED;
			bgMid.config.color = GameColours.UI_ARCHITECT_DEFENCE_LOCKED;
			bgRight.config.color = GameColours.UI_ARCHITECT_DEFENCE_LOCKED;

		}	
		
		titleLabel.Commit();
		levelLabel.Commit();
		
		// Regenerated so the background colours set in either branch are applied.
		bgLeft.RegenerateMesh();
		bgMid.RegenerateMesh();
		bgRight.RegenerateMesh();
	}	
}
