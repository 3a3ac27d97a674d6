/*
 * Lists the user's active missions as rows in a scrolling area. DrawMissions rebuilds all rows on
 * open and whenever the missions data raises onMissionsUpdated, while CheckUpdates refreshes the
 * existing rows every second until close. Enable and Disable pair the event and button
 * subscriptions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;

public class MissionsMenu : Window2
{
	public InputElement closeButton;
	public GameObject itemPrefab;
	public ScrollArea scrollArea;
	public GameObject itemContainer;

	/// <summary>
	/// Rows currently on screen; DrawMissions destroys and replaces them, and SetClickEnabled and
	/// CheckUpdates walk them.
	/// </summary>
	List<MissionListItem> missionItemList = new List<MissionListItem>();
	public tk2dTextMesh emptyLabel;

	protected override void Enable()
	{
		background.inputAction += HandleinputAction;
		closeButton.inputAction += HandleinputAction;

		ClientManager.client.userData.missions.onMissionsUpdated += HandleonUpdateMissions;
	}

	protected override void Disable()
	{
		background.inputAction -= HandleinputAction;
		closeButton.inputAction -= HandleinputAction;
		
		ClientManager.client.userData.missions.onMissionsUpdated -= HandleonUpdateMissions;
	}

	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// While the hint arrow targets another input, clicks in this window are ignored.
		if(GlobalAssetManager.GetInstance().hintArrow.targetInput != null && 
			GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
		{
			return;
		}
		
		if(action == InputElement.InputAction.CLICKED)
		{
			if(element == closeButton)
			{
				CloseSelf();
			}
		}
	}

	void HandleonUpdateMissions ()
	{
		DrawMissions();
	}

	protected override void SetClickEnabled(bool isEnabled)
	{
		base.SetClickEnabled(isEnabled);
		missionItemList.ForEach((MissionListItem obj) => {obj.SetEnabled(isEnabled);});
	}

	/// <summary>
	/// Rows are laid out downward from y -3.5 in steps of 14. Three missions sit at -3.5, -17.5 and
	/// -31.5, and the final curY of -45.5 sizes the scroll area.
	/// </summary>
	void DrawMissions()
	{
		float gapY = 14f;
		float startX = 0;
		float curY = -3.5f;
		int count = 0;
		
		// The arrow is detached before the old rows are destroyed, since an earlier draw may have
		// attached it to a row.
		GlobalAssetManager.GetInstance().hintArrow.Deparent();

		missionItemList.ForEach((MissionListItem obj) => {Destroy(obj.gameObject);});
		missionItemList.Clear();
		
		itemContainer.layer = GetScrollingLayer();
		
		List<Client.Data.MissionDef> textList = ClientManager.client.userData.missions.activeMissions;
		// Sorted by missionId ascending, so the first row holds the lowest id.
		textList.Sort((Client.Data.MissionDef m1, Client.Data.MissionDef m2) =>{return m1.missionId.CompareTo(m2.missionId);});
		
		emptyLabel.gameObject.SetActive(textList.Count == 0);

		textList.ForEach(
			(Client.Data.MissionDef mission) =>
			{
				//create the object
				GameObject itemObject = Instantiate(itemPrefab) as GameObject;
				
				//set its parent
				itemObject.transform.parent = itemContainer.transform;
				
				//move it to position
				itemObject.transform.localPosition = new Vector3(startX, curY, 0);
				
				//reset scale
				itemObject.transform.localScale = Vector3.one;
				
				//set the object stats
				MissionListItem missionListItem = itemObject.GetComponent<MissionListItem>();
				missionListItem.Init(mission);
				
				curY -= gapY;
				
				//set the object layer for HIER sub-objects
				foreach(Transform child in itemObject.GetComponentsInChildren<Transform>(true))
				{
					// Inactive children are included, so every part of the row uses the scrolling
					// layer.
					child.gameObject.layer = itemContainer.layer;
				}

				missionItemList.Add(missionListItem);

				// Only the first row gets the arrow, and only while at most one mission has been
				// completed.
				if(count == 0 &&
				   ClientManager.client.userData.missions.missionsCompleted.Count <= 1)
				{
					GlobalAssetManager.GetInstance().ShowHintArrow(missionListItem.inputElement, HintArrow.DELAY, missionListItem.transform, HintArrow.Rotation.LEFT, new Vector3(86f, -7f, 0), Vector3.zero, Vector3.one*0.8f);
				}

				count++;
			}
		);
		
		//tell the scrollarea how big the content area size is
		scrollArea.PostPopulateY(curY);
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		DrawMissions();
		StartCoroutine("CheckUpdates");

		OnOpenComplete();
		
		TrackingManager.Track("QuestsWindow");
		TrackingManager.TrackGAEvent("UI", "View Quests");

		yield break;
	}

	IEnumerator CheckUpdates()
	{
		while(true)
		{
			foreach(MissionListItem listItem in missionItemList)
			{
				listItem.Refresh();
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Stops the row refresh and hides the hint arrow before the base close.
	/// </summary>
	protected override IEnumerator ProcessClose()
	{
		StopCoroutine("CheckUpdates");
		
		GlobalAssetManager.GetInstance().HideHintArrow();
		
		return base.ProcessClose();
	}
}
