/*
 * Lists the attacking and defending troops of one camp raid report side by side, one row per
 * index, with each troop flagged if it was killed. ProcessOpen stores the report and calls
 * Refresh. Refresh sets the two side labels, destroys the rows from any earlier refresh, builds
 * the new rows and sizes the scroll area to fit them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Codex = Client.Data.Codex;
using Client.Data.Codex;
using Callback = System.Action<Client.FreezerRequest>;

public class CampRaidReportTroopSummaryMenuParams : Window2Params 
{
	public Codex.CampRaidReport report;
}

public class CampRaidReportTroopSummaryMenu : Window2 
{
	public InputElement closeButton;
	public GameObject itemContainer;
	public GameObject itemPrefab;
	public ScrollArea scrollArea;
	public tk2dTextMesh attackerLabel;
	public tk2dTextMesh defenderLabel;

	private CampRaidReportTroopSummaryMenuParams param;
	private List<CampRaidReportTroopSummaryTroopListItem> displayItemList = new List<CampRaidReportTroopSummaryTroopListItem>();

	protected override void Enable() 
	{
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
	}

	protected override void Disable() 
	{
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.DOWN)
		{
			if (element == closeButton)
			{	
				CloseSelf();
			}
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as CampRaidReportTroopSummaryMenuParams;

		Refresh();

		OnOpenComplete();
		yield break;
	}

	private void Refresh()
	{	
		attackerLabel.text = param.report.attacker;
		attackerLabel.Commit();
		
		defenderLabel.text = param.report.defender;
		defenderLabel.Commit();

		// Rows from a previous Refresh are destroyed first, so calling it again does not stack
		// duplicates.
		foreach (CampRaidReportTroopSummaryTroopListItem item in displayItemList)
		{
			Destroy(item.gameObject);
		}
		displayItemList.Clear();

		float ROW_HEIGHT = 13;
		float x = 0;
		float y = 0;
		int minSize = 0;
		int defaultRow = 0;
		itemContainer.layer = GetScrollingLayer();
		
		List<UnitIndDef> attList = new List<UnitIndDef>();
		List<UnitIndDef> defList = new List<UnitIndDef>();
		// A troop is marked killed when any entry in the killed list has the same id. The flag is
		// set on the report's own troop objects and is not cleared here.
		foreach (UnitIndDef troop in param.report.attTroops)
		{
			if (param.report.attTroopsKilled.Exists(obj => obj.id == troop.id))
			{
				troop.isKilled = true;
			}
			attList.Add(troop);
		}
		foreach (UnitIndDef troop in param.report.defTroops)
		{
			if (param.report.defTroopsKilled.Exists(obj => obj.id == troop.id))
			{
				troop.isKilled = true;
			}
			defList.Add(troop);
		}

		// The row count is that of the longer side, and the shorter side passes null for its
		// missing rows. For example, 3 attackers and 5 defenders give 5 rows, with no attacker in
		// the last two.
		int rows = Mathf.Max(attList.Count, defList.Count);
		
		int count = 0;
		for (int rowIndex = 0; rowIndex < rows; rowIndex++)
		{
			GameObject instance = Instantiate(itemPrefab) as GameObject;
			instance.transform.parent = this.itemContainer.transform;
			
			instance.transform.localPosition = new Vector3(x, y, 0);
			instance.transform.localScale = Vector3.one;
			
			CampRaidReportTroopSummaryTroopListItem itemUI = instance.GetComponent<CampRaidReportTroopSummaryTroopListItem>();

			UnitIndDef attackerTroop = null;
			UnitIndDef defenderTroop = null;
			if (rowIndex < attList.Count) attackerTroop = attList[rowIndex];
			if (rowIndex < defList.Count) defenderTroop = defList[rowIndex];

			itemUI.Init(attackerTroop, defenderTroop);
			
			// Rows are 13 units apart going down. After 5 rows y is -65, which becomes the scroll
			// content extent.
			y -= ROW_HEIGHT;
			
			// Force layer of children over.
			foreach (Transform child in instance.gameObject.GetComponentsInChildren<Transform>(true))
			{
				// Passing true to GetComponentsInChildren includes inactive children, so they also
				// get the layer.
				child.gameObject.layer = itemContainer.layer;
			}
			
			this.displayItemList.Add(itemUI);
			count += 1;
		}
		
		scrollArea.PostPopulateY(y);
	}
}
