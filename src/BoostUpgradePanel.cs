/*
 * Shows the next level of a boost and, on confirm, asks the architect to upgrade it after a chain
 * of checks. Init must run before RefreshDisplay or any confirm, because both read the boostDef
 * and the next-level info cached there. The confirm button's input is subscribed only while the
 * panel is enabled. ConfirmUpgrade checks, in order, that the architect is idle, that requirements
 * are met, that gold suffices and that all costs are covered. Each failure opens an overlay; the
 * busy and gold paths pass a callback that re-runs the whole chain.
 */
using Client;
using Client.Data;
using Client.Data.Codex;
using System.Collections.Generic;
using UnityEngine;

public class BoostUpgradePanel : MonoBehaviour
{		
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh descriptionLabel;
	public tk2dTextMesh creditsLabel;
	public GoldCostButton confirmUpgradeButton;
	
	protected ArchitectDef architectDef;
	protected BoostDef boostDef;
	public ItemSlotsHorizontal conditionItemSlots;

	/// <summary>
	/// Captured once in Init; RefreshDisplay reads it without re-fetching, so it reflects the boost
	/// level at the time Init ran.
	/// </summary>
	private BoostLevel nextLevelInfo;	
	
	private BoostDefMenu parentMenu;
	
	public void Init (BoostDefMenu parentMenu, ArchitectDef architectDef, BoostDef boostDef)
	{
		this.parentMenu = parentMenu;
		this.architectDef = architectDef;
		this.boostDef = boostDef;
		nextLevelInfo = boostDef.GetNextLevelInfo ();
	}
	
	void OnEnable ()
	{
		// Subscribed here and removed in OnDisable, so a disabled panel gets no clicks and
		// re-enabling does not add the handler twice.
		confirmUpgradeButton.inputElement.inputAction += HandleinputAction;
	}
	
	void OnDisable ()
	{
		confirmUpgradeButton.inputElement.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.SELECT)
		{
			if (element == confirmUpgradeButton.inputElement)
			{
				ConfirmUpgrade ();
			}
		}
	}
	
	void ConfirmUpgrade ()
	{
		// Any other architect status goes to the final branch, which offers to finish the current
		// action before retrying.
		if (architectDef.status.type == VillageBuildingStatusDef.Type.Idle)
		{
			// Check requirements
			if (Requirement.HasRequirements(ClientManager.client.userData, nextLevelInfo.requirements))
			{
				// Takes the amount of the first Gold entry in the cost list.
				int goldCost = nextLevelInfo.costs.Find(delegate(Cost obj){ return obj.type == Cost.Type.Gold; }).amount;
				
				if (ClientManager.client.userData.resources.gold.CanSpend (goldCost))
				{
					// Gold is tested first so a gold shortfall leads to the buy-gold overlay; only
					// then are the remaining costs checked as a whole.
					if (Cost.HasCosts(ClientManager.client.userData, nextLevelInfo.costs))
					{
						architectDef.UpgradeBoost(boostDef);
						
						parentMenu.ManualClose ();
					}
					else
					{
						WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
							{
								title = "NOT YET",
								message = "You don't have all the components you need!",
								but1Text = "OK"
							}
						);
					}
				}
				else
				{
					// Shortfall shown to the player, e.g. a cost of 500 with 320 held gives 180.
					int diffGold = goldCost - ClientManager.client.userData.resources.gold.GetAmount();
					
					WindowManager2.GetInstance().OpenWindowOverlay<NotEnoughGoldMenu>(new NotEnoughGoldMenuParams()
						{
							goldNeeded = diffGold,
							goldMessage = "upgrade " + boostDef.GetInfo().name,
							confirmFunc = delegate() {
								// After the player resolves the shortfall, the full check chain
								// runs again rather than upgrading directly.
								ConfirmUpgrade();
							}
						}
					);
				}
			}
			else
			{

				// Only the first requirement's text goes into the message, even when several are
				// unmet.
				WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
					{
						title = "NOT YET",
						message = "You need a " + boostDef.GetNextLevelInfo().requirements[0].GetText() + " to upgrade " + boostDef.GetInfo().name,
						but1Text = "OK",
						but1Colour = Color.white,
					}
				);
			}
		}
		else
		{
			// The callback restarts ConfirmUpgrade, so the idle check is made again once the
			// current action is finished.
			architectDef.AskFinishCurrentAction(
				delegate() {
					ConfirmUpgrade ();
				}
			);
		}
	}
	
	public virtual void RefreshDisplay ()
	{
		
		Debug.Log("boostUpgradPanel.RefreshDisplay - boostDef:" + boostDef);
		
			// For example, displayLevel 3 gives "Level 3 -> Level 4".
			levelLabel.text = "Level " + boostDef.displayLevel + " -> " + "Level " + (boostDef.displayLevel+1);
			levelLabel.Commit ();

		int goldCost = boostDef.GetNextLevelInfo().costs.Find(delegate(Cost obj){ return obj.type == Cost.Type.Gold; }).amount;
		
		descriptionLabel.text = nextLevelInfo.description;
		descriptionLabel.Commit ();
		
		creditsLabel.text = nextLevelInfo.credits.ToString();
		creditsLabel.Commit ();
		
		List<ItemDef> itemList = new List<ItemDef> ();
		
		// Turns each cost into an ItemDef for the condition slots; gold is left out here because
		// the confirm button shows it.
		boostDef.GetNextLevelInfo().costs.ForEach (
		delegate(Cost cost) {
			switch (cost.type)
			{
				case Cost.Type.Item:
					itemList.Add(new ItemDef(){
						itemId = cost.targetId,
						amount = cost.amount
					});
					break;
				case Cost.Type.Unit:
					// A unit cost becomes the item for its unit type, with damage set to targetId
					// + 1, so targetId 0 gives 1.
					itemList.Add(new ItemDef(){
						itemId = UnitInfo.GetItem(cost.targetType),
						amount = cost.amount,
						damage = cost.targetId + 1,
					});
					break;
				case Cost.Type.Gold:
					// Not supported
					break;
				case Cost.Type.Crystal:
					// A crystal cost is shown as the fixed item id 101.
					itemList.Add(new ItemDef(){
						itemId = 101,
						amount = cost.amount
					});
					break;
			}

		});
		
		conditionItemSlots.Init(itemList, ItemDefMenu.Mode.INFO, null, true);
		
		// Tells the button whether every listed cost, not just gold, is currently covered.
		bool affordMaterials = Cost.HasCosts(ClientManager.client.userData, nextLevelInfo.costs);

		Debug.Log("---nextLevelInfo.time:" + nextLevelInfo.time);
		confirmUpgradeButton.Refresh ("Upgrade", goldCost,  nextLevelInfo.time.FormatTimeLeft().ToUpper(), affordMaterials);
	}
}
