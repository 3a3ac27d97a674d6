/*
 * Builds a scrolling log of defensive attack reports for one region. DrawReports destroys the rows
 * from any earlier draw and walks cached reports from the current sequence id downward. It
 * instantiates a looted-row or defeated-row prefab for each report in the region, stacks the rows
 * downward, and finally tells the scroll area how tall the content is. ProcessOpen draws once and
 * records tracking events. DrawReports is public, so other windows can call it again to refresh
 * the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class DefensiveAttackReportsMenuParams : Window2Params
{
	public string region;
}

public class DefensiveAttackReportsMenu : Window2
{
	public InputElement closeButton;
	public GameObject lootedItemPrefab;
	public GameObject defeatedItemPrefab;
	public ScrollArea scrollArea;
	public GameObject itemContainer;
	public tk2dTextMesh emptyLabel;
	
	private DefensiveAttackReportsMenuParams param;
	
	private List<GameObject> defensiveAttackReportItemList = new List<GameObject>();
	
	public DefensiveAttackReportsMenu()
	{
	
	}

    protected override void Enable()
	{		
		background.inputAction += HandleinputAction;
		closeButton.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		background.inputAction -= HandleinputAction;
		closeButton.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.DOWN)
		{			
			if (element == closeButton)
			{
				CloseSelf();
			}
		}
	}
	
	public void DrawReports()
	{
		// Row heights: each looted row moves the next row down 31 units, and each defeated row
		// moves it down 20.
		float residualAtMessageHeight = 31.0f;
        float residualAtResultHeight = 20.0f;
		float initialX = 0.0f;
		float initialY = 0.0f;
		int itemCount = 0;
		
		defensiveAttackReportItemList.ForEach(delegate(GameObject obj)
		{
			GameObject.Destroy(obj);
		});
		defensiveAttackReportItemList.Clear();
		
		// Cycle over each stored attack report
		int sequenceId  = ClientManager.client.User.defensiveAttackReports.sequenceId;
		// At most 20 reports from the requested region are shown. Reports from other regions, or
		// ones missing from the cache, do not count against the limit.
		int limit = 20;

		// Every row and all of its children, including inactive ones, are given this same layer
		// below, so they match the container.
		itemContainer.layer = GetScrollingLayer();

		// record all enemies found
		List<string> enemyNames = new List<string>();
		DefensiveAttackReportDefeatedMenuItem defenceReportDefeatedItem = null;
		int defeatedCount = 0;
		string lastDefeatedEnemyName = string.Empty;

		for( ; sequenceId >= 0 && limit > 0; sequenceId--)
		{	
			AttackReport attackReport = CacheManager.GetDefensiveAttackReport(sequenceId);

			if(attackReport != null && attackReport.sequenceId > -1 && attackReport.region == param.region)
			{
				// clone prefab as appropriate
				GameObject item = (GameObject) GameObject.Instantiate(attackReport.wasLooted == true ? lootedItemPrefab : defeatedItemPrefab);
				
				item.transform.parent = itemContainer.transform;
				item.transform.localPosition = new Vector3(initialX, initialY, 0.0f);
				item.transform.localScale = Vector3.one;

                if(attackReport.wasLooted == true)
                {
                    DefensiveAttackReportLootedMenuItem defensiveAttackReportItem = item.GetComponent<DefensiveAttackReportLootedMenuItem>();
                    // The flag tells the row whether this attacker also appears in a report
                    // already drawn at a higher sequence id in this pass.
                    defensiveAttackReportItem.Init(attackReport, enemyNames.Contains(attackReport.attacker));

                    initialY -= residualAtMessageHeight;

					// A looted report breaks any run of defeats, so a later defeat by the same
					// attacker starts a new row.
					lastDefeatedEnemyName = string.Empty;
					defeatedCount = 0;

					foreach(Transform transform in item.GetComponentsInChildren<Transform>(true)) {
						transform.gameObject.layer = itemContainer.layer;
					}

					// add fight to list
					defensiveAttackReportItemList.Add(item);					
				} 
				else 
				{					
					// Consecutive defeats by the same attacker share one row. For two defeats by A
					// in a row, the first creates a row and sets defeatedCount to 1. The second
					// destroys its clone and calls UpdateInfo with its rating change and 2.
					// Bundled reports do not move initialY.
					if(defeatedCount > 0 && lastDefeatedEnemyName == attackReport.attacker)
					{
						// this is to be bundled with the previous one
						GameObject.Destroy(item);
						defenceReportDefeatedItem.UpdateInfo(attackReport.ratingChange, defeatedCount  + 1);
					}
					else
					{
						lastDefeatedEnemyName = attackReport.attacker;
						defenceReportDefeatedItem = item.GetComponent<DefensiveAttackReportDefeatedMenuItem>();
						defenceReportDefeatedItem.Init(attackReport);

						initialY -= residualAtResultHeight;

						foreach(Transform transform in item.GetComponentsInChildren<Transform>(true)) {
							transform.gameObject.layer = itemContainer.layer;
						}

						// add defeat to list
						defensiveAttackReportItemList.Add(item);
					}

					defeatedCount++;
				}
				
				limit--;
				itemCount++;

				if(enemyNames.Contains(attackReport.attacker) == false)
				{
					enemyNames.Add(attackReport.attacker);
				}
			}
		}
		
		// show no history label?
		emptyLabel.gameObject.SetActive(itemCount == 0);
		
		// init the scroll area
		scrollArea.PostPopulateY(initialY);
	}

	
	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as DefensiveAttackReportsMenuParams;

		DrawReports();

        TrackingManager.Track("OpenLogWindow");
        TrackingManager.TrackGAEvent("Map", "View Log");

        OnOpenComplete();

        yield break;
	}
}
