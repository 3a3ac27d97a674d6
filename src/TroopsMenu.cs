/*
 * Shows the barracks' recruit list, its current work queue and the training camp's troops, and
 * lets the player pay crystals to finish the barracks' current job at once. Opening the window
 * fetches the barracks and camp, builds the recruit list once, then calls Refresh. A coroutine
 * calls Refresh again every second, and so does each barracks status change event. Each Refresh
 * rewrites the status, timer and cost labels, rebuilds the queue slots and recreates the camp
 * list. Closing the window stops the coroutine, and Refresh does nothing while the window is
 * closing or closed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Client.Data;
using Client.Data.Codex;

public class TroopsMenu : Window2
{
	public InputElement closeButton;
	public GameObject itemPrefab;

	public GameObject itemPrefabCamp;

	public ScrollArea scrollArea;
	public ScrollArea scrollAreaCamp;

	public GameObject itemContainer;
	public GameObject itemContainerCamp;
	public tk2dTextMesh emptyLabel;

	public tk2dTextMesh campTotalLabel;
	public IconSlotsGrid campSlotsGrid;

	public tk2dTextMesh queueLabel;
	public ItemSlotsHorizontal queueSlots;
	public tk2dTextMesh timeLabel;

	public tk2dTextMesh costLabel;
	public InputElement finishButton;

	/// <summary>
	/// Both are fetched in ProcessOpen; Refresh does nothing until barracks is set, and treats a
	/// null trainingCamp as an unbuilt camp.
	/// </summary>
	private Client.Data.BarracksDef barracks;
	private Client.Data.TrainingCampDef trainingCamp;
	/// <summary>
	/// These lists hold the row scripts created by DrawTroops and DrawCampTroops, so the next draw
	/// can destroy the old rows before adding new ones.
	/// </summary>
	private List<TroopsRecruitListItem> displayItemList = new List<TroopsRecruitListItem>();
	private List<TroopsCampListItem> displayCampItemList = new List<TroopsCampListItem>();
	protected override void Enable()
	{
		background.inputAction += HandleinputAction;
		closeButton.inputAction += HandleinputAction;
		finishButton.inputAction += HandleinputAction;
		// The barracks is looked up again here rather than read from the field, so the event can
		// be hooked before ProcessOpen has stored it.
		Client.ClientManager.client.userData.village.GetBarracks().OnStatusChange += HandleOnStatusChange;
	}
	
	protected override void Disable()
	{
		background.inputAction -= HandleinputAction;
		closeButton.inputAction -= HandleinputAction;
		finishButton.inputAction -= HandleinputAction;
		Client.ClientManager.client.userData.village.GetBarracks().OnStatusChange -= HandleOnStatusChange;
	}
	
	private void HandleOnStatusChange (Client.Data.VillageBuildingStatusChange obj)
	{
		Refresh();
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.TOUCHES_BEGAN)
		{
			if (element == closeButton)
			{
				CloseSelf();
			}
			else if (element == finishButton)
			{
				FinishActionNow();
			}
		}
	}

	/// <summary>
	/// The price comes from the barracks' remaining time, the same way Refresh prices the label. If
	/// the player can pay, the spend is tracked, submitted as a SpendCrystalCommand, and then the
	/// job is finished. Otherwise a shortfall window opens instead.
	/// </summary>
	protected virtual void FinishActionNow()
	{
		int crystal = Client.Data.Codex.CodexGeneral.instance.GetCrystalCostByTime (barracks.status.timeLeft);

		if (Client.ClientManager.client.userData.resources.crystal.CanSpend(crystal))
		{
			TrackingManager.Track("FinishNow", crystal, barracks.GetFinishNowText());
			TrackingManager.TrackCrystalSpend(crystal, barracks.GetFinishNowText());
			
			TrackingManager.TrackGAEvent("Crystal", "Spend", barracks.GetFinishNowText(), crystal);
			
			Dictionary<string, object> args = new Dictionary<string, object>();
			args.Add("cost", crystal);
			args.Add("reason", barracks.GetFinishNowText());
			TrackingManager.TrackUnity("FinishNow", args);
			
			Client.ClientManager.client.userData.SubmitCommand(new Client.Data.SpendCrystalCommand() {
				amount = crystal,
				log = "Spent " + crystal + " Crystal to " + barracks.GetFinishNowText()
			});
			
			ProcessFinishNow();
			GlobalSoundManager.instance.PlayOneShotById("crystal_finish_now", 0.6f);
		}
		else
		{
			// The reason text is only filled in for Building and Upgrading, so a Processing
			// barracks sends an empty reason.
			string reasonMessage = string.Empty;
			switch(barracks.status.type)
			{
				case VillageBuildingStatusDef.Type.Building:
					reasonMessage = "finish building your " + barracks.GetInfo().name;
					break;
				case VillageBuildingStatusDef.Type.Upgrading:
					reasonMessage = "finish upgrading your " + barracks.GetInfo().name;
					break;
			}
			
			WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughCrystal2Menu>(
				new NotEnoughCrystal2MenuParams()
				{
					crystalAction = reasonMessage,
					crystalNeeded = crystal - Client.ClientManager.client.userData.resources.crystal.GetAmount()
				}
			);
		}
	}
	
	/// <summary>
	/// Building, Upgrading and Processing all finish through the same village call. Idle and
	/// Unbuilt change nothing, but the window still refreshes.
	/// </summary>
	protected virtual void ProcessFinishNow()
	{
		switch(barracks.status.type)
		{
			case VillageBuildingStatusDef.Type.Building:
				Client.ClientManager.client.userData.village.FinishBuildingAction(barracks);
				break;
				
			case VillageBuildingStatusDef.Type.Upgrading:
				Client.ClientManager.client.userData.village.FinishBuildingAction(barracks);
				break;
				
			case VillageBuildingStatusDef.Type.Processing:
				Client.ClientManager.client.userData.village.FinishBuildingAction(barracks);
				break;
		}
		
		Refresh();
	}

	/// <summary>
	/// Rows are stacked downward from y 0, 17 units apart. Three units give rows at 0, -17 and -34,
	/// and curY ends at -51, which sets the scroll extent.
	/// </summary>
	private void DrawTroops()
	{
		List<Client.Data.UnitStateDef> unitStates = barracks.GetUnitStates();
		
		float gapY = 17;
		float startX = 0;
		float curY = 0;
		
		displayItemList.ForEach(
			delegate(TroopsRecruitListItem obj)
			{
				GameObject.Destroy(obj.gameObject);
		});
		displayItemList.Clear();
		
		itemContainer.layer = GetScrollingLayer();
		
		unitStates.ForEach(
			delegate(Client.Data.UnitStateDef unitStateDef)
			{
				GameObject go = Instantiate(itemPrefab) as GameObject;
				go.transform.parent = itemContainer.transform;
				go.transform.localPosition = new Vector3(startX, curY, 0);
				go.transform.localScale = Vector3.one;
				
				TroopsRecruitListItem script = go.GetComponent<TroopsRecruitListItem>();
				script.Init(unitStateDef);
				
				curY -= gapY;
				
				// The true argument also reaches inactive children, so every part of the row
				// renders on the scrolling layer.
				foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
				{
					trans.gameObject.layer = itemContainer.layer;
				}
				
				displayItemList.Add(script);
		});
		
		scrollArea.PostPopulateY(curY);
	}

	/// <summary>
	/// Refresh calls this, so the camp rows are destroyed and recreated once per second and on
	/// every status change. The rows are spaced the same way as in DrawTroops.
	/// </summary>
	private void DrawCampTroops()
	{
		float gapY = 17;
		float startX = 0;
		float curY = 0;
		
		displayCampItemList.ForEach(
			delegate(TroopsCampListItem obj)
			{
				GameObject.Destroy(obj.gameObject);
			});
		displayCampItemList.Clear();
		
		itemContainer.layer = GetScrollingLayer();
		
		trainingCamp.GetTroops().ForEach(
			delegate(UnitIndDef unitIndDef)
			{
				GameObject go = Instantiate(itemPrefabCamp) as GameObject;
				go.transform.parent = itemContainerCamp.transform;
				go.transform.localPosition = new Vector3(startX, curY, 0);
				go.transform.localScale = Vector3.one;
				
				TroopsCampListItem script = go.GetComponent<TroopsCampListItem>();
				script.Init(unitIndDef);
				
				curY -= gapY;
				
				foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
				{
					trans.gameObject.layer = itemContainer.layer;
				}
				
				displayCampItemList.Add(script);
		});
		
		scrollAreaCamp.PostPopulateY(curY);
	}
	
	protected override IEnumerator ProcessClose()
	{
		Debug.Log ("TroopsMenu.ProcessClose");
		
		// The coroutine was started by name, so it has to be stopped by the same name.
		StopCoroutine("CheckUpdates");
		return base.ProcessClose();
	}
	
	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		// OnOpenComplete is called before the barracks and camp are fetched, so any Refresh that
		// runs from this point on must cope with a null barracks.
		OnOpenComplete();
		
		barracks = Client.ClientManager.client.userData.village.GetBarracks();
		trainingCamp = Client.ClientManager.client.userData.village.GetTrainingCamp();
		
		DrawTroops();
		
		Refresh();
		
		TrackingManager.Track("TroopsWindow");
		TrackingManager.TrackGAEvent("UI", "View Troops");
		
		StartCoroutine("CheckUpdates");
		yield break;
	}

	private IEnumerator CheckUpdates()
	{
		while (true)
		{
			yield return new WaitForSeconds(1);

			Refresh();
		}
	}
	
	/// <summary>
	/// Both early exits keep a late timer tick or status event from touching a window that is being
	/// torn down.
	/// </summary>
	private void Refresh()
	{
		if (barracks == null)
		{
			return;
		}
		
		if ((state == WindowState.CLOSING) || (state == WindowState.CLOSED))
		{
			return;
		}

		// Every state starts with no timer and a hidden finish button. Only the timed states
		// (Building, Upgrading, Processing) turn them back on.
		timeLabel.text = string.Empty;
		finishButton.gameObject.SetActive(false);

		int crystal = Client.Data.Codex.CodexGeneral.instance.GetCrystalCostByTime (barracks.status.timeLeft);
		costLabel.text = crystal.ToString();
		costLabel.Commit();
		
		// This list stays empty for every state except Processing, so passing it to queueSlots
		// clears the slots when the barracks is not recruiting.
		List<ItemDef> itemList = new List<ItemDef>();
		
		switch(barracks.status.type)
		{
			case VillageBuildingStatusDef.Type.Idle:
				queueLabel.text = "Idle";
				break;
			
			case VillageBuildingStatusDef.Type.Building:
				queueLabel.text = "Building";
				timeLabel.text = barracks.status.timeLeft.FormatTimeLeft() + " remaining";
				finishButton.gameObject.SetActive(true);
				break;
				
			case VillageBuildingStatusDef.Type.Unbuilt:
				queueLabel.text = "Unbuilt";
				break;
				
			case VillageBuildingStatusDef.Type.Upgrading:
				queueLabel.text = "Upgrading";
				timeLabel.text = barracks.status.timeLeft.FormatTimeLeft() + " remaining";
				finishButton.gameObject.SetActive(true);
				break;
				
			case VillageBuildingStatusDef.Type.Processing:
				// Only recruit entries add slots, one per unit collection. The slot's damage field
				// carries the unit's display level.
				foreach(Client.Data.BarracksQueueItemDef barracksQueueItemDef in barracks.queue)
				{
					switch(barracksQueueItemDef.type)
					{
						case Client.Data.BarracksQueueItemDef.Type.RECRUIT_UNITS:
							Client.Data.BarracksQueueItemRecruitUnitsDef barracksQueueItemRecruitUnitsDef = barracksQueueItemDef as Client.Data.BarracksQueueItemRecruitUnitsDef;
							foreach(Client.Data.UnitCollectionDef unitCollectionDef in barracksQueueItemRecruitUnitsDef.unitCollectionDefs)
							{
								itemList.Add(new ItemDef() { itemId = UnitInfo.GetItemIdByType(unitCollectionDef.unitDef.type), amount = unitCollectionDef.amount, damage = unitCollectionDef.unitDef.displayLevel });
							}
							break;
					}
				}
				
				queueLabel.text = string.Empty;
				timeLabel.text = barracks.status.timeLeft.FormatTimeLeft() + " remaining";
				finishButton.gameObject.SetActive(true);
				break;
		}
		
		queueSlots.Init(itemList);
		
		queueLabel.Commit();
		timeLabel.Commit();
		
		// With no camp, the label is set and then hidden, and the method returns before any camp
		// rows are drawn.
		if (trainingCamp == null)
		{
			campTotalLabel.text = "Unbuilt";
			campTotalLabel.Commit();
			campTotalLabel.gameObject.SetActive(false);
			return;
		}
		
		DrawCampTroops ();
		
		// This reads, for example, "3/10 CAPACITY". The cast assumes the camp's level info is a
		// TrainingCampLevel.
		campTotalLabel.text = trainingCamp.GetTotalTroops() + "/" + ((TrainingCampLevel)trainingCamp.GetLevelInfo()).capacity + " CAPACITY";
		campTotalLabel.Commit();
	}

	/// <summary>
	/// For a DETACH action, the item's damage field is read as the troop id to remove from the
	/// camp.
	/// </summary>
	private void UpdateItem(ItemDefMenu.Action action, ItemDef itemDef)
	{
		if (action == ItemDefMenu.Action.DETACH)
		{
			trainingCamp.RemoveTroopById((int)itemDef.damage);
			Refresh();
		}
	}
}
