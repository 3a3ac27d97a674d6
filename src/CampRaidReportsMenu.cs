/*
 * Lists up to the twenty newest camp raid reports held in the cache, newest first, as rows in a
 * scroll area. DrawReports runs on open. It clears old rows, walks sequence ids down from the
 * user's current id and draws each cached report. It then shows the empty label if no report was
 * drawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;
using Callback = System.Action<Client.FreezerRequest>;

public class CampRaidReportsMenuParams : Window2Params 
{
}

public class CampRaidReportsMenu : Window2 
{
	public InputElement closeButton;
	public GameObject lootedItemPrefab;
	public GameObject defeatedItemPrefab;
	public ScrollArea scrollArea;
	public GameObject itemContainer;
	public tk2dTextMesh emptyLabel;
	private List<GameObject> campRaidReportItemList = new List<GameObject>();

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

	private void DrawReports()
	{		
		float ROW_HEIGHT = 31;
		float x = 0;
		float y = 0;
		campRaidReportItemList.ForEach(delegate(GameObject obj)
   		{
			UnityEngine.Object.Destroy(obj);		
		});		
		campRaidReportItemList.Clear();
		
		// Ids are visited from this value down to 0. Ids with no cached report, or with a report
		// whose sequenceId is -1, are skipped without using up the limit of 20. For example, with
		// a current id of 25 and ids 20 to 25 missing, rows are drawn for ids 19 down to 0.
		int curSeqId = ClientManager.client.User.campRaidReports.sequenceId;
		Debug.Log("START----curSeqId:" + curSeqId);
		
		int reportCount = 20;
		itemContainer.layer = GetScrollingLayer();
		
		int alertCount = 0;
		List<string> alerts = new List<string>();
		int alertIndex = 0;
		string alertText = string.Empty;
		
		while (curSeqId >= 0 && reportCount > 0)
		{			
			CampRaidReport report = CacheManager.GetCampRaidReport(curSeqId);

			if (report != null && report.sequenceId > -1)
			{
				GameObject instance = Instantiate(lootedItemPrefab) as GameObject;
				campRaidReportItemList.Add(instance);
				instance.transform.parent = this.itemContainer.transform;
				
				instance.transform.localPosition = new Vector3(x, y, 0);
				instance.transform.localScale = Vector3.one;			
				
				CampRaidReportLootedMenuItem itemUI = instance.GetComponent<CampRaidReportLootedMenuItem>();			

				itemUI.Init(report);
				
				// Rows are 31 units apart. y ends at -31 times the number of rows drawn and sets
				// the scroll extent.
				y -= ROW_HEIGHT;
				
				// Force layer of children over.
				foreach (Transform child in instance.gameObject.GetComponentsInChildren<Transform>(true))
				{
					child.gameObject.layer = itemContainer.layer;
				}
				
				reportCount -= 1;
				alertCount++;
			}
			
			curSeqId -= 1;
		}

		// alertCount counts the rows drawn, so the label shows only when no cached report was
		// found.
		emptyLabel.gameObject.SetActive(alertCount == 0);
		
		scrollArea.PostPopulateY(y);
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{		
		DrawReports();
		OnOpenComplete();
		yield break;
	}
}
