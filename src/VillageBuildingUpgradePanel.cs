/*
 * Shows a building's upgrade to its next level: the level change, gold cost, build time and one
 * status row per requirement. Its button starts the upgrade. Init must set the building before
 * RefreshDisplay or a tap, since both read it. ConfirmUpgrade checks, in order, that the village
 * can build, that the building is idle, that requirements are met, and that gold suffices. Each
 * failed check opens a dialog whose callback calls ConfirmUpgrade again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Client;
using Client.Data.Codex;

public class VillageBuildingUpgradePanel : MonoBehaviour
{
	#region Core

	public tk2dTextMesh levelLabel;
	public GoldCostButton confirmUpgradeButton;
	public GeekSprite9Slice confirmUpgradeButton9Slice;

	protected Client.Data.VillageBuildingDef buildingDef;

	/// <summary>
	/// A fixed pool of rows. Requirements beyond the pool size are neither shown nor counted in
	/// hasMetRequirements.
	/// </summary>
	public List<RequirementStatusPanel> requirementStatuses;

	public void Init(Client.Data.VillageBuildingDef buildingDef)
	{
		this.buildingDef = buildingDef;
	}

	void OnEnable()
	{
		confirmUpgradeButton.inputElement.inputAction += HandleinputAction;
	}

	void OnDisable()
	{
		confirmUpgradeButton.inputElement.inputAction -= HandleinputAction;
	}
	
	/// <summary>
	/// Any release on the button confirms. Unlike the list rows, there is no click check.
	/// </summary>
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.RELEASE)
		{
			if (element == confirmUpgradeButton.inputElement)
			{
				ConfirmUpgrade();
			}
		}
	}

	void ConfirmUpgrade()
	{
		GlobalAssetManager.GetInstance().HideHintArrow();

		// Only one building can be built/upgraded at one time
		if (ClientManager.client.userData.village.CanBuildOrUpgradeBuilding())
		{
			if (buildingDef.status.type == Client.Data.VillageBuildingStatusDef.Type.Idle)	// building is idle, we can build/upgrade
			{
				// The requirements are checked again here, because the button can be pressed while
				// showing the locked state.
				if (Client.Data.Codex.Requirement.HasRequirements(ClientManager.client.userData, buildingDef.GetNextLevelInfo().requirements))
				{
					int costToUpgrade = buildingDef.GetNextLevelInfo().costs.Find(obj => obj.type == Cost.Type.Gold).amount;

					if (ClientManager.client.userData.resources.gold.CanSpend(costToUpgrade))
					{
						GlobalAssetManager.GetInstance().HideHintArrow();

						ClientManager.client.userData.village.UpgradeBuilding(buildingDef);
					}
					else
					{
						// Gold still missing. For example, an upgrade costing 500 with 320 held
						// gives 180.
						int amountNeeded = costToUpgrade - ClientManager.client.userData.resources.gold.GetAmount();
						
						WindowManager2.GetInstance(WindowManagerType.CORE ).OpenWindowOverlay<NotEnoughGoldMenu>(new NotEnoughGoldMenuParams()
						                                                                                         {
							goldNeeded = amountNeeded,
							goldMessage = "upgrade your " + buildingDef.GetInfo().name + " to Level " + (buildingDef.displayLevel + 1),
							confirmFunc = () => { ConfirmUpgrade();}
						});
					}
				}
				else
				{
					WindowManager2.GetInstance(WindowManagerType.CORE ).OpenWindowOverlay<AlertMenu>(new AlertMenuParams() {
						title = "NOT YET!",
						message = "You need a " + buildingDef.GetNextLevelInfo().requirements[0].GetText() + " to upgrade your " + buildingDef.GetInfo().name,
						but1Text = "OK",
						but1Colour = Color.white
					});
				}
			}
			else
			{
				// The building is busy. The callback retries once the current action has been
				// handled.
				buildingDef.AskFinishCurrentAction(() => { ConfirmUpgrade();});
			}
		}
		else
		{
			// Another building's action blocks this one. The callback retries after that is
			// resolved.
			ClientManager.client.userData.village.FailCanBuildUpgrade(() => { ConfirmUpgrade();});
		}
	}

	#endregion

	#region Public Interface


	public virtual void RefreshDisplay()
	{
		// For example, a displayLevel of 3 reads "Level 3 -> Level 4".
		levelLabel.text = "Level " + buildingDef.displayLevel + " -> Level " + (buildingDef.displayLevel + 1);
		levelLabel.Commit();

		int costToUpgrade = buildingDef.GetNextLevelInfo().costs.Find(obj => obj.type == Cost.Type.Gold).amount;

		// All rows are hidden first, then one is shown per requirement in order, so rows left over
		// from an earlier refresh disappear.
		requirementStatuses.ForEach(obj => obj.gameObject.SetActive(false));
		int count = 0;
		bool hasMetRequirements = true;

		buildingDef.GetNextLevelInfo().requirements.ForEach(req =>
		                                                    {
				                                                if (count < requirementStatuses.Count)
				                                                {
					                                             	requirementStatuses[count].gameObject.SetActive(true);
				
				                                                	bool isComplete = Client.Data.Codex.Requirement.CheckRequirement(ClientManager.client.userData, req);
						                                            requirementStatuses[count].UpdateStatus("REQUIRES", req.GetText2(), isComplete);
					
					
						                                            if (!isComplete)
						                                            {
							                                            hasMetRequirements = false;
						                                            }
					                                            }
					
					
				                                               	count++;
			                                               	});

		// The requirement result both configures the button and picks its gold or locked skin
		// below.
		confirmUpgradeButton.Refresh("Upgrade", costToUpgrade, buildingDef.GetNextLevelInfo().time.FormatTimeLeftShort(), hasMetRequirements);

		if (hasMetRequirements)
		{
			confirmUpgradeButton9Slice.ChangeToGold();
		}
		else
		{
			confirmUpgradeButton9Slice.ChangeToLocked();
		}
	}
	#endregion
}
