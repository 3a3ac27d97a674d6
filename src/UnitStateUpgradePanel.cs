/*
 * Shows and confirms the next-level upgrade of one unit type in a barracks. RefreshDisplay fills
 * the level label, the requirement rows and the gold cost button, and hides the button while that
 * unit's upgrade is first in the barracks queue. Pressing the button runs ConfirmUpgrade, which
 * checks barracks status, requirements and gold in that order. After a busy barracks or a gold
 * shortfall it hands itself on as the callback so the attempt can run again. Init only stores its
 * arguments, so it must run before either path is used.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitStateUpgradePanel : MonoBehaviour 
{
	private UnitStateDefMenu parentMenu;
	
	public tk2dTextMesh levelLabel;
	
	public GoldCostButton confirmUpgradeButton;
	
	protected Client.Data.BarracksDef barracksDef;
	protected Client.Data.UnitStateDef unitStateDef;
	
	public List<RequirementStatusPanel> requirementStatuses;
	
	private bool isUpgrading;
	
	public void Init(UnitStateDefMenu parentMenu, Client.Data.BarracksDef barracksDef, Client.Data.UnitStateDef unitStateDef)
	{	
		this.parentMenu = parentMenu;
		this.barracksDef = barracksDef;
		this.unitStateDef = unitStateDef;
	}
	
	private void OnEnable()
	{
		confirmUpgradeButton.inputElement.inputAction += HandleinputAction;	
	}
	
	private void OnDisable()
	{
		confirmUpgradeButton.inputElement.inputAction -= HandleinputAction;
	}
		
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.UP)
		{
			if (element == confirmUpgradeButton.inputElement)
			{
				ConfirmUpgrade();
			}
		}
	}

	private void ConfirmUpgrade()
	{	
		// Any status other than Idle goes to AskFinishCurrentAction with ConfirmUpgrade as its
		// callback, so the whole chain of checks can run again from the top.
		if (barracksDef.status.type == Client.Data.VillageBuildingStatusDef.Type.Idle)
		{
			if (Client.Data.Codex.Requirement.HasRequirements(Client.ClientManager.client.userData, unitStateDef.GetNextLevelInfo().requirements))
	        {
				int goldCost = unitStateDef.GetNextLevelInfo().costs.Find(obj => obj.type == Client.Data.Codex.Cost.Type.Gold).amount;
				
				if (Client.ClientManager.client.userData.resources.gold.CanSpend(goldCost))
				{
					barracksDef.UpgradeUnit(unitStateDef);
					parentMenu.ConfirmUpgrade();
				}
	            else
	            {
	                // The shortfall is the cost minus the gold held, e.g. a cost of 500 with 320
	                // held gives 180; the overlay receives ConfirmUpgrade as confirmFunc to retry.
	                int goldNeeded = goldCost - Client.ClientManager.client.userData.resources.gold.GetAmount();
	                WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughGoldMenu>(new NotEnoughGoldMenuParams { goldNeeded = goldNeeded, goldMessage = "upgrade your " + unitStateDef.GetInfo().name, confirmFunc = ConfirmUpgrade});
	            }
			}
			else WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams{
						title = "NOT YET",
	                	message = "You need a " + unitStateDef.GetNextLevelInfo().requirements[0].GetText() + " to upgrade your " + unitStateDef.GetInfo().name,
	                	but1Text = "OK",
						but1Colour = Color.white});
		}
		else barracksDef.AskFinishCurrentAction(ConfirmUpgrade);
	}

	public virtual void RefreshDisplay()
	{
	    levelLabel.text = "Level " + unitStateDef.displayLevel + " -> " + "Level " + (unitStateDef.displayLevel + 1);
	    levelLabel.Commit();
		
		isUpgrading = false;
		
		// The upgrade counts as running only when the head of the queue is an UpgradeUnit item for
		// this same unit type.
		if (barracksDef.queue.Count > 0 && barracksDef.queue[0].type == Client.Data.BarracksQueueItemDef.Type.UpgradeUnit 
			&& (barracksDef.queue[0] as Client.Data.BarracksQueueItemUpgradeUnitDef).unitType == unitStateDef.unitType)
			isUpgrading = true;

		int goldCost = unitStateDef.GetNextLevelInfo().costs.Find(obj => obj.type == Client.Data.Codex.Cost.Type.Gold).amount;

		requirementStatuses.ForEach(obj => { obj.gameObject.SetActive(false); });
	
		int count = 0;
		
		bool hasMetRequirements = true;
		
		if (!isUpgrading)
		{
			unitStateDef.GetNextLevelInfo().requirements.ForEach(req => 
			{
				// Requirements beyond the number of status rows are not shown and do not affect
				// hasMetRequirements.
				if (count < requirementStatuses.Count)
				{
					requirementStatuses[count].gameObject.SetActive(true);
					
					bool met = Client.Data.Codex.Requirement.CheckRequirement(Client.ClientManager.client.userData, req);
					requirementStatuses[count].UpdateStatus(req.GetText1(), req.GetText2(), met);
					if (!met)
						hasMetRequirements = false;
				}
				
				count++;
			});
		}
		
		confirmUpgradeButton.gameObject.SetActive(!isUpgrading);
		// While upgrading, no requirements are checked, so hasMetRequirements stays true, and the
		// hidden button still gets its cost and time.
		confirmUpgradeButton.Refresh("Upgrade", goldCost,
								unitStateDef.GetNextLevelInfo().time.FormatTimeLeft().ToUpper(),
								hasMetRequirements);	
	}
}
