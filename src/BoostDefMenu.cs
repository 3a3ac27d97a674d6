/*
 * Shows a boost's name, level, credit cost, description and the defence types it applies to, and
 * in INSTANCE mode lets the player open an upgrade panel. ProcessOpen caches the current and next
 * level info, initialises the upgrade panel when an upgrade is possible and draws through
 * ToggleUpgradeDetails. RefreshDisplay redraws from param and isUpgradePanelVisible. It then shows
 * one of the upgrade panel, an upgrading notice, the upgrade button or a requirement notice, or
 * none of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Codex = Client.Data.Codex;
using Client.Data.Codex;

public class BoostDefMenuParams : Window2Params 
{
	public BoostDefMenu.Mode mode;
	public BoostDef boostDef;
}

public class BoostDefMenu : Window2 
{
	/// <summary>
	/// RECIPE only shows information; INSTANCE also enables the upgrade controls.
	/// </summary>
	public enum Mode
	{
		RECIPE,
		INSTANCE
	}

	public BoostIcon icon;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh descriptionLabel;
	public tk2dTextMesh typesLabel;
	public tk2dTextMesh levelLabel;
	public tk2dTextMesh creditsLabel;
	public InputElement closeButton;

	public InputElement upgradeButton;
	public InputElement cancelUpgradeButton;
	public GameObject upgradeReq;
	public tk2dTextMesh upgradeReqLabel1;
	public tk2dTextMesh upgradeReqLabel2;

	private bool isUpgradePanelVisible;
	public BoostUpgradePanel upgradePanel;

	private BoostDefMenuParams param;
	private BoostLevel nextLevelInfo;
	private BoostLevel currentLevelInfo;
	
	private bool isUpgradeEnabled;

	protected override void Enable() 
	{
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
		upgradeButton.inputAction += HandleinputAction;
		cancelUpgradeButton.inputAction += HandleinputAction;
	}

	protected override void Disable() 
	{
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
		upgradeButton.inputAction -= HandleinputAction;
		cancelUpgradeButton.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.DOWN)
		{
			if (element == closeButton)
			{				
				CloseSelf();
			}
			else if (element == upgradeButton)
			{				
				ToggleUpgradeDetails(true);
			}
			else if (element == cancelUpgradeButton)
			{				
				ToggleUpgradeDetails(false);
			}
			
		}
	}
	
	public virtual void ToggleUpgradeDetails(bool isVis)
	{
		isUpgradePanelVisible = isVis;
		RefreshDisplay();
	}

	public void ManualClose()
	{
		CloseSelf();
	}

	private void RefreshDisplay()
	{
		Codex.BoostInfo boostInfo = this.param.boostDef.GetInfo();

		titleLabel.text = boostInfo.name.ToUpper();
		titleLabel.Commit();

		levelLabel.text = "Level " + this.param.boostDef.displayLevel;
		levelLabel.Commit();

		creditsLabel.text = this.currentLevelInfo.credits.ToString();
		creditsLabel.Commit();

		descriptionLabel.text = this.currentLevelInfo.description;
		descriptionLabel.Commit();

		string typesText = string.Empty;
		// Categories are listed first, then defence types, joined by ", ".
		boostInfo.placeableCategories.ForEach(delegate(PlaceableInfo.Category cat)
		{
			if (typesText.Length > 0)
			{
				typesText += ", ";
			}
			typesText += PlaceableInfo.GetCategoryText(cat);
			typesText += string.Empty;
		});

		boostInfo.placeableTypes.ForEach(delegate(PlaceableInfo.Type type)
        {
			if (typesText.Length > 0)
			{
				typesText += ", ";
			}
			typesText += CodexDefences.instance.Get(type).name;
			// Type names get an "s" unless they already end in s. "Tower" becomes "Towers" and
			// "Walls" stays as it is, giving for example "For Towers, Walls".
			if (!typesText.EndsWith("s")) typesText += "s";
		});		

		typesLabel.text = "For " + typesText;
		typesLabel.Commit();

		typesLabel.gameObject.SetActive(!isUpgradePanelVisible);
		upgradePanel.gameObject.SetActive(isUpgradePanelVisible);

		// Both controls are reset to hidden on every refresh, so only the branch below that
		// applies turns one back on.
		upgradeButton.gameObject.SetActive(false);
		upgradeReq.gameObject.SetActive(false);

		if (isUpgradePanelVisible)
		{
			upgradePanel.RefreshDisplay();
		}
		else if (isUpgradeEnabled && this.nextLevelInfo != null)
		{
			bool isApply = false;
			ArchitectDef architectDef = ClientManager.client.userData.village.GetArchitect();
			// Only the head of the architect queue is checked. An upgrade of this boost further
			// back in the queue is not shown as in progress.
			if (architectDef.queue.Count > 0 && 
			    architectDef.queue[0].type == ArchitectQueueItemDef.Type.UpgradeBoost &&
			    (architectDef.queue[0] as ArchitectQueueItemUpgradeBoostDef).boostId == this.param.boostDef.boostId)
			{
				isApply = true;
			}

			if (isApply)
			{
				upgradeReq.gameObject.SetActive(true);
				upgradeReqLabel1.text = "Currently";
				upgradeReqLabel2.text = "UPGRADING!";
			}
			else
			{
				bool isMeetReqs = Requirement.HasRequirements(ClientManager.client.userData, nextLevelInfo.requirements);

				if (isMeetReqs)
				{
					upgradeButton.gameObject.SetActive(true);
				}
				else
				{
					upgradeReq.gameObject.SetActive(true);
					upgradeReqLabel1.text = "Upgrade at";
					// This reads the first requirement, so a requirement list that fails must have
					// at least one entry.
					upgradeReqLabel2.text = nextLevelInfo.requirements[0].GetText2().ToUpper();
					upgradeReqLabel1.Commit();
					upgradeReqLabel2.Commit();
				}				
			}
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as BoostDefMenuParams;
		nextLevelInfo = param.boostDef.GetNextLevelInfo();
		currentLevelInfo = param.boostDef.GetLevelInfo();

		isUpgradeEnabled = param.mode == Mode.INSTANCE;
		// The panel is initialised only when it can be used: INSTANCE mode with a next level to
		// reach.
		if (isUpgradeEnabled && nextLevelInfo != null)
		{
			upgradePanel.Init(this, ClientManager.client.userData.village.GetArchitect(), param.boostDef);
		}

		icon.Init(0, param.boostDef, BoostIcon.Mode.HEADER);
		// This also performs the first RefreshDisplay, with the upgrade panel hidden.
		ToggleUpgradeDetails(false);
		OnOpenComplete();
		yield break;
	}
}
