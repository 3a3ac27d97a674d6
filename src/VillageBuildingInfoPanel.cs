/*
 * A building info panel that switches between a description view and an upgrade view. Pressing the
 * upgrade or cancel button calls ToggleUpgradeDetails, which swaps which widgets are active and
 * then calls RefreshDisplay. RefreshDisplay refreshes only the visible view and raises OnUpdated.
 * Init writes the title and description, initialises the upgrade panel with the building and
 * starts in the description view.
 */
using UnityEngine;

public class VillageBuildingInfoPanel : VillageBuildingPanel 
{
	public InputElement upgradeButton;
	public InputElement cancelUpgradeButton;
	
	public bool isUpgradePanelVisible
	{
		get;
		private set;
	}

	public event System.Action OnUpdated;
	
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh levelLabel;
	
	public tk2dTextMesh descriptionLabel;

    public VillageBuildingUpgradePanel upgradePanel;

    private void OnEnable()
	{
		upgradeButton.inputAction += HandleinputAction;		
		cancelUpgradeButton.inputAction += HandleinputAction;
	}
	
	private void OnDisable()
	{
		upgradeButton.inputAction -= HandleinputAction;
		cancelUpgradeButton.inputAction -= HandleinputAction;
	}
		
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
        // While the hint arrow targets an input, presses on any other element are ignored.
        if (GlobalAssetManager.GetInstance().hintArrow.targetInput != null 
            && GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
            return;

		if (action == InputElement.InputAction.UP)
		{
			if (element == upgradeButton)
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
        GlobalAssetManager.GetInstance().HideHintArrow();

		isUpgradePanelVisible = isVis;
        
		descriptionLabel.gameObject.SetActive(!isUpgradePanelVisible);
		upgradeButton.gameObject.SetActive(!isUpgradePanelVisible);
		upgradePanel.gameObject.SetActive(isUpgradePanelVisible);

        // For the headquarters, opening the upgrade view points the hint arrow at the confirm
        // button when the building is at level 0 or the panel was opened with the
        // UPGRADE_HEADQUARTERS hint; the arrow was hidden just above, so other cases show none.
        if (isVis && buildingDef.id == (int)Client.Data.VillageBuildingDef.Type.HEADQUARTERS)
        {
            if (buildingDef.level == 0 || hintType == HintArrow.Type.UPGRADE_HEADQUARTERS)
                GlobalAssetManager.GetInstance().ShowHintArrow(upgradePanel.confirmUpgradeButton.inputElement, upgradePanel.confirmUpgradeButton.transform, 
                        HintArrow.Rotation.RIGHT);
        }

        // In the description view RefreshInfoDisplay runs after this, so its conditions can hide
        // the upgrade button again even though it was just activated.
        RefreshDisplay();
	}
	
	protected virtual void RefreshInfoDisplay()
	{
		// A negative level is shown as "Building" and never offers an upgrade.
		if (buildingDef.level < 0)
        levelLabel.text = "Building";
	    else
        levelLabel.text = "Level " + buildingDef.displayLevel;
	    levelLabel.Commit();
		
		upgradeButton.gameObject.SetActive(buildingDef.level >= 0 &&
										   buildingDef.HasNextLevel() &&
										   buildingDef.status.type != Client.Data.VillageBuildingStatusDef.Type.Upgrading && 
										   buildingDef.status.type != Client.Data.VillageBuildingStatusDef.Type.Building);	
	}
	
	public override void RefreshDisplay()
	{	

		if (isUpgradePanelVisible)
			upgradePanel.RefreshDisplay();
		else RefreshInfoDisplay();
        
        if (OnUpdated != null)
            OnUpdated();
	}	
	
	public override void Init(Client.Data.VillageBuildingDef buildingDef, Window2 parentWindow, HintArrow.Type hintType)
	{
		// Base initialisation runs first because ToggleUpgradeDetails below reads the inherited
		// buildingDef and hintType fields.
		base.Init(buildingDef, parentWindow, hintType);
		
		titleLabel.text = buildingDef.GetInfo().name.ToUpper();
		titleLabel.Commit();
		
		descriptionLabel.text = buildingDef.GetInfo().description;
		descriptionLabel.Commit();
		
		upgradePanel.Init(buildingDef);
	    ToggleUpgradeDetails(false);
	}
}
