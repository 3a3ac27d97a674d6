/*
 * Lists the player's defences destroyed in one attack report and lets the player archive that
 * report. RefreshItems turns each DestroyedPlaceableDef into a PlaceableDef carrying just its type
 * and amount, and shows them in a grid in DESTROYED mode. With no destroyed defences the grid is
 * hidden and the empty label stays visible. Archiving removes the report from the cache and sends
 * an archive request. It then makes the open DefensiveAttackReportsMenu redraw its list and closes
 * this window.
 */
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class DefensiveAttackReportsDestroyedMenuParams : Window2Params
{
	public AttackReport attackReport;
}

public class DefensiveAttackReportsDestroyedMenu : Window2
{
	public tk2dTextMesh titleLabel;
	public InputElement closeButton;
	public InputElement archiveButton;
	public PlaceableIconSlotsGrid itemGrid;
	public tk2dTextMesh emptyLabel;
	
	private DefensiveAttackReportsDestroyedMenuParams param;

	public DefensiveAttackReportsDestroyedMenu()
	{
	
	}

    protected override void Enable()
	{		
		closeButton.inputAction += HandleinputAction;
		archiveButton.inputAction += HandleinputAction;
        background.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		archiveButton.inputAction -= HandleinputAction;
        background.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.DOWN)
		{	
			if (element == closeButton)
			{				
				CloseSelf();
			}
			else if (element == archiveButton)
			{
				// The report is deleted from the cache before DrawReports runs, and that list is
				// read back from the cache, so the archived report stays out of the redrawn list.
				// This step relies on a DefensiveAttackReportsMenu window being open to be found.
				CacheManager.DeleteDefensiveAttackReport(param.attackReport);
				ClientManager.client.Send(new ArchiveDefensiveAttackReportRequest(param.attackReport.id));
				WindowManager2.GetInstance().FindWindow<DefensiveAttackReportsMenu>().DrawReports();
				CloseSelf();
			}
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as DefensiveAttackReportsDestroyedMenuParams;

		if(param.attackReport.defencesDestroyed.Count > 0)
		{
			RefreshItems();
			emptyLabel.gameObject.SetActive(false);
		} 
		else 
		{
			itemGrid.gameObject.SetActive(false);
		}
        
        OnOpenComplete();

        yield break;
	}
	
	private void RefreshItems()
	{
		List<PlaceableDef> placeableDefs = new List<PlaceableDef>();
		foreach(DestroyedPlaceableDef destroyedPlaceableDef in param.attackReport.defencesDestroyed)
		{
			placeableDefs.Add(new PlaceableDef {
				type = destroyedPlaceableDef.type,
				amount = destroyedPlaceableDef.amount
			});
		}
		itemGrid.Init(placeableDefs, PlaceableIcon.Mode.DESTROYED);
	}
}
