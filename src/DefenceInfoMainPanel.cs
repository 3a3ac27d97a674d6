/*
 * Shows a placed defence's boosted stats, level and credit value, and offers upgrade and downgrade
 * buttons. Init caches the definition, its codex info and the Attackable child, then calls
 * Refresh, so Init must run before any click arrives. Refresh decides which buttons show and sets
 * canAfford. The click handler reads canAfford, changes the level between DeactivateForEditor and
 * ActivateForEditor, redraws, and posts OnPlaceableLevelChanged.
 */
using UnityEngine;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class DefenceInfoMainPanel : MonoBehaviour 
{
	public GenericStatIconList statIconList;
	public BoostIconSlots boostIconSlots;
	public InputElement upgradeButton;
	public tk2dTextMesh upgradeButtonCreditLabel;
	public InputElement downgradeButton;
	public tk2dTextMesh downgradeButtonCreditLabel;
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh creditsLabel;
	public tk2dTextMesh upgradeRequirementsLabel;

	private Placeable placeable;
	private PlaceableDef placeableDef;
	private PlaceableInfo placeableInfo;
	private ArchitectDef architect;
	private Attackable attackable;
	/// <summary>
	/// Set by Refresh: true in the location editor, otherwise whether the remaining credits cover
	/// the cost difference to the next level.
	/// </summary>
	private bool canAfford;
	
	void OnEnable()
	{
		upgradeButton.inputAction += HandleinputAction;
		downgradeButton.inputAction += HandleinputAction;
	}
	
	void OnDisable()
	{
		upgradeButton.inputAction -= HandleinputAction;
		downgradeButton.inputAction -= HandleinputAction;
	}
	
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.RELEASE)
		{
			if(element == upgradeButton)
			{
				// CanUpgrade is checked before canAfford, so at the top level the max-level alert
				// shows even when credits are short.
				if(placeableDef.CanUpgrade())
				{
					if(canAfford)
					{
						attackable.DeactivateForEditor();
						placeableDef.Upgrade();
						Refresh();
						attackable.ActivateForEditor();
						
						Messenger.postMessage(GameMessageType.OnPlaceableLevelChanged);
					}
					else
					{
						WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
						{ 
							title = "OOPS", 
							message = "You don't have enough credits left to upgrade this " + placeableInfo.name, 
							but1Text = "OK", 
						});
					}
				}
				else
				{
					WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams()
					{ 
						title = "OOPS", 
						message = "This is the maximum level of this defence!", 
						but1Text = "OK", 
					});
				}
			}
			else if(element == downgradeButton)
			{
				// Downgrade has no credit check; Refresh only shows this button when the level is
				// above 0.
				attackable.DeactivateForEditor();
				placeableDef.Downgrade();
				Refresh();
				attackable.ActivateForEditor();
				
				Messenger.postMessage(GameMessageType.OnPlaceableLevelChanged);
			}
		}
	}
	
	public void Init(Placeable placeable)
	{
		this.placeable = placeable;
		placeableDef = placeable.definition as PlaceableDef;
		placeableInfo = CodexDefences.instance.Get(placeableDef.type);
		architect = ClientManager.client.userData.village.GetArchitect();
		attackable = placeable.GetComponentInChildren<Attackable>();

		Refresh();
	}
	
	private void HandleonUpdated ()
	{
		Refresh();
	}
	
	public void Refresh()
	{
		PlaceableInfo info = placeableDef.GetInfo();
		PlaceableLevel currentPlaceableLevel = placeableDef.GetLevel();
		PlaceableLevel nextPlaceableLevel = placeableDef.GetNextLevel();
		// Stats of the current level with the placeable's boosts and proximity bonus applied, then
		// moved to this panel's layer.
		List<GenericStat> genericStatList = GenericStat.DuplicateAndApplyBoosts(currentPlaceableLevel.stats, placeable.myPlaceableDef.boosts, placeable.myPlaceableDef.proximityBonus);
		statIconList.Init(genericStatList, null);
		foreach(Transform child in statIconList.gameObject.GetComponentsInChildren<Transform>(true))
		{
			child.gameObject.layer = gameObject.layer;
		}

		levelLabel.text = "LEVEL " + placeableDef.displayLevel;
		levelLabel.Commit();

		creditsLabel.text = currentPlaceableLevel.credits + "";
		creditsLabel.Commit();

		// All three controls start hidden, and each branch below turns back on only what applies.
		// A defence that is neither in the location editor nor user-upgradable shows none of them.
		upgradeButton.gameObject.SetActive(false);
		downgradeButton.gameObject.SetActive(false);
		upgradeRequirementsLabel.gameObject.SetActive(false);

		if(GameSceneManager.instance.IsLocationEditor())
		{
			canAfford = true;
			// The editor limits only by level range: with maxLevel 4, level 4 hides upgrade and
			// level 0 hides downgrade.
			upgradeButton.gameObject.SetActive( placeableDef.level < placeableDef.GetInfo().maxLevel );
			downgradeButton.gameObject.SetActive( placeableDef.level > 0 );
		}
		else if(info.isUserUpgradable)
		{
			bool canBuy = false;
			canAfford = false;

			if(nextPlaceableLevel != null)
			{
				canBuy = Requirement.HasRequirements(ClientManager.client.userData, nextPlaceableLevel.requirements);
				// The button shows the credit difference, not the full price. Current 100 and next
				// 150 show "+50", which is affordable when at least 50 credits remain.
				upgradeButtonCreditLabel.text = "+" + (nextPlaceableLevel.credits - currentPlaceableLevel.credits);
				upgradeButtonCreditLabel.Commit();
				canAfford = nextPlaceableLevel.credits - currentPlaceableLevel.credits <= GameSceneManager.instance.credits.GetRemainingAmount();
			}

			upgradeButton.gameObject.SetActive(canBuy);
			upgradeButtonCreditLabel.color = canAfford ? Color.black : Color.grey;
			upgradeButtonCreditLabel.Commit();
			upgradeRequirementsLabel.gameObject.SetActive(true);
			// With no next level, canBuy stays false, so the label stays visible and reads "MAX
			// LEVEL". Otherwise it lists the next level's requirements and hides once they are
			// met.
			upgradeRequirementsLabel.text = nextPlaceableLevel == null ? "MAX LEVEL" : "Upgrades at\n" + Requirement.GetDebugText(nextPlaceableLevel.requirements);
			upgradeRequirementsLabel.Commit();
			upgradeRequirementsLabel.gameObject.SetActive(!canBuy);

			if(placeableDef.level > 0)
			{
				PlaceableLevel prevPlaceableLevel = placeableDef.GetPreviousLevel();
				downgradeButton.gameObject.SetActive(true);
				// The refund label is the drop in credits: current 150 and previous 100 show
				// "-50".
				downgradeButtonCreditLabel.text = "-" + (currentPlaceableLevel.credits - prevPlaceableLevel.credits);
				downgradeButtonCreditLabel.Commit();
			}
			else
			{
				downgradeButton.gameObject.SetActive(false);
			}
		}
	}
}
