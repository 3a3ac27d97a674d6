/*
 * Shows an enchantment's details and, for an owned recipe with a further level, its upgrade state.
 * ProcessOpen caches the current and next level info and decides whether upgrades are enabled. It
 * initialises the upgrade panel and icon, then draws through ToggleUpgradeDetails(false).
 * RefreshDisplay redraws everything from the cached fields and from isUpgradePanelVisible, which
 * the upgrade and cancel buttons flip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class EnchantmentDefMenuParams : Window2Params
{
	public EnchantmentDefMenu.Mode mode;
    public EnchantmentDef enchantmentDef;
}
 
public class EnchantmentDefMenu : Window2 
{	
	/// <summary>
	/// Only OWNED_RECIPE enables upgrading. RECIPE and INSTANCE show the details alone.
	/// </summary>
	public enum Mode
	{
		RECIPE,
		OWNED_RECIPE,
		INSTANCE
	}
	
	public EnchantmentIcon icon;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh descriptionLabel;
	
	public tk2dTextMesh typesLabel;
	public tk2dTextMesh levelLabel;
	
	public InputElement closeButton;
	public InputElement upgradeButton;
	public InputElement cancelUpgradeButton;

	public GameObject upgradeReq;
	public tk2dTextMesh upgradeReqLabel1;
	public tk2dTextMesh upgradeReqLabel2;

	/// <summary>
	/// True while the upgrade panel replaces the item types label. It is set only through
	/// ToggleUpgradeDetails.
	/// </summary>
	private bool isUpgradePanelVisible;
	
	public EnchantmentUpgradePanel upgradePanel;
	
	private EnchantmentLevel nextLevelInfo;
    private EnchantmentLevel currentLevelInfo;
    
    private EnchantmentDefMenuParams param;

    private bool isUpgradeEnabled = true;
	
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
    
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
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
	
	/// <summary>
	/// Every call redraws the whole window through RefreshDisplay, even when the flag does not
	/// change.
	/// </summary>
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
		EnchantmentInfo enchantmentInfo = param.enchantmentDef.GetInfo();
		
		titleLabel.text = enchantmentInfo.name.ToUpper();
		titleLabel.Commit();
		levelLabel.text = "Level "+param.enchantmentDef.displayLevel;
		levelLabel.Commit();
		
		descriptionLabel.text = currentLevelInfo.description;
		descriptionLabel.Commit();
		
		string typesText = string.Empty;
		// Type names are joined with commas, and Weapon and None get a plural s, so a list holding
		// only Weapon reads "For Weapons".
		param.enchantmentDef.GetInfo().itemTypes.ForEach(delegate ( ItemInfo.Type obj)
		{
			if(typesText.Length > 0) { 
				typesText = typesText + ", ";
			}
			typesText = typesText + obj.ToString();
			if(obj == ItemInfo.Type.Weapon || obj == ItemInfo.Type.None)
			{
				typesText = typesText + "s";
			}
		});
		typesLabel.text = "For "+typesText;
		typesLabel.Commit();
		
		typesLabel.gameObject.SetActive(!isUpgradePanelVisible);
		
		upgradePanel.gameObject.SetActive(isUpgradePanelVisible);
		
		// The upgrade button and requirement box are hidden at the start of every redraw. Only the
		// branches below show them again, so a previous state cannot linger.
		upgradeButton.gameObject.SetActive(false);
		upgradeReq.gameObject.SetActive(false);
		
		if(isUpgradePanelVisible)
		{
			upgradePanel.RefreshDisplay();
		}
		else
		{		
			if(isUpgradeEnabled && nextLevelInfo != null)
			{   
				// check for an upgrade in progress, we dont want to trigger it twice
				bool upgradeInProgress = false;
				MageTowerDef mageTower = ClientManager.client.userData.village.GetMageTower();
				// Only the first queue entry is checked. When it upgrades this same enchantment,
				// the box shows that state instead of the button, so the upgrade cannot be started
				// again.
				if(mageTower.queue.Count > 0 && mageTower.queue[0].type == MageTowerQueueItemDef.Type.UpgradeEnchantment)
				{
					MageTowerQueueItemUpgradeEnchantmentDef upgradeEnchantmentDef = mageTower.queue[0] as MageTowerQueueItemUpgradeEnchantmentDef;
					if(upgradeEnchantmentDef.enchantmentId == param.enchantmentDef.enchantmentId)
					{
						upgradeInProgress = true;
					}
				}
				
				if(upgradeInProgress == true)
				{
					// upgrading!
					upgradeReq.gameObject.SetActive(true);
					upgradeReqLabel1.text = "Currently";
					upgradeReqLabel2.text = "UPGRADING!";
				}
				else
				{
					// make sure requirements are met
					bool meetsReqs = Requirement.HasRequirements(ClientManager.client.userData, nextLevelInfo.requirements);
					
					// When requirements are missing, the box shows the text of only the first
					// requirement of the next level.
					if(meetsReqs)
					{
						upgradeButton.gameObject.SetActive(true);
					}
					else
					{
						// add upgrade reqs
						upgradeReq.gameObject.SetActive(true);
						upgradeReqLabel1.text = "Upgrade at";
						upgradeReqLabel2.text =  nextLevelInfo.requirements[0].GetText2().ToUpper();
						upgradeReqLabel1.Commit();
						upgradeReqLabel2.Commit();
					}
				}
			}
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as EnchantmentDefMenuParams;

        nextLevelInfo = param.enchantmentDef.GetNextLevelInfo();
		currentLevelInfo = param.enchantmentDef.GetLevelInfo();
		
        // should it be active?
        isUpgradeEnabled = (param.mode == Mode.OWNED_RECIPE);
		
		if(isUpgradeEnabled && nextLevelInfo != null)
		{
			// The panel is initialised only when an upgrade is possible, which is also the only
			// case where the upgrade button can be shown.
			upgradePanel.Init(this, ClientManager.client.userData.village.GetMageTower(), param.enchantmentDef);
		}
		
		icon.Init(param.enchantmentDef, EnchantmentIcon.Mode.STATIC);
		
		ToggleUpgradeDetails(false);
        OnOpenComplete();

        yield break;
	}
}
