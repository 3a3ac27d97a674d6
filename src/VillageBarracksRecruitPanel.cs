/*
 * Barracks panel that lists one recruit row per unit state and shows the camp's troop count and a
 * raid warning. RefreshDisplay builds the rows on the first call after the panel is enabled and
 * only refreshes them after that. OnDisable clears the drawn flag, so the rows are rebuilt on the
 * next enable. The camp button opens the training camp menu on its troops tab.
 */
using Client;
using Client.Data;
using Client.Data.Codex;
using System.Collections.Generic;
using UnityEngine;

public class VillageBarracksRecruitPanel : VillageBuildingPanel
{
	public GameObject itemPrefab;
	public ScrollArea scrollArea;
	public GameObject itemContainer;
	
	public InputElement campButton;
	public tk2dTextMesh campLabel;
	
	public tk2dTextMesh warningLabel;

	List<VillageBarracksRecruitListItem> displayItemList = new List<VillageBarracksRecruitListItem>();
	/// <summary>
	/// Set by Redraw and cleared in OnDisable; it decides between rebuilding the rows and
	/// refreshing them.
	/// </summary>
	bool hasDrawn;
	
	void OnEnable ()
	{
		campButton.inputAction += HandleinputAction;
	}

	void OnDisable ()
	{
		campButton.inputAction -= HandleinputAction;
		hasDrawn = false;
	}

	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.SELECT)
		{
			if (element == campButton)
			{
				GoToCamp ();
			}
		}
	}

	void GoToCamp ()
	{
		parentWindow.SetCloseFunc(null);
		WindowManager2.GetInstance().OpenWindow<VillageTrainingCampMenu>(new VillageTrainingCampMenuParams()
			{
				initPanelType = VillageTrainingCampTabItem.Type.TROOPS
			}
		);
	}

	public override void RefreshDisplay()
	{
		if (!hasDrawn)
		{
			Redraw ();
		}
		else
		{
			RefreshItems ();
		}
		
		
		// The warning is hidden first and turned on again only when the condition below holds.
		warningLabel.gameObject.SetActive(false);
		
		TrainingCampDef camp = ClientManager.client.userData.village.GetTrainingCamp();
		
		if (camp != null)
		{
			campLabel.text = camp.GetTotalTroops() + "/" + camp.GetCapacity() + " troops";
			campButton.gameObject.SetActive(true);
			
			
			
			// The warning appears when the village is not shielded and the number of entries in
			// GetTroops() has reached the raid limit. For example, with a limit of 10, ten troops
			// show it and nine do not.
			if (!ClientManager.client.userData.stats.IsVillageShielded () && camp.GetTroops().Count >= CodexVillage.instance.GetRaidCampLimit())
			{
				warningLabel.gameObject.SetActive(true);
				warningLabel.text = "Warning: Other players can find your village as you have " + CodexVillage.instance.GetRaidCampLimit() + " or more troops!";
				warningLabel.Commit();
			}
			
		}
		else
		{
			campLabel.text = "You need to build a camp first!";
			campButton.gameObject.SetActive(false);
		}
		
		campLabel.Commit();
	}

	public void Redraw ()
	{
		hasDrawn = true;
		
		List<UnitStateDef> stateList = ClientManager.client.userData.village.GetBarracks().GetUnitStates();

		// Rows are stacked downward 16.5 units apart, so the third row sits at y = -33.
		float gapY = 16.5f;
		float startX = 0;
		float curY = 0;
		
		// Rows from an earlier build are destroyed before new ones are made, so rebuilding does
		// not leave duplicates behind.
		displayItemList.ForEach (delegate (VillageBarracksRecruitListItem obj) {
			GameObject.Destroy(obj.gameObject);
		});
		displayItemList.Clear ();
		
		// The container takes the window's scrolling layer, and every child of each row, including
		// inactive ones, is moved onto it.
		itemContainer.layer = parentWindow.GetScrollingLayer ();
		
		stateList.ForEach (delegate(UnitStateDef unitStateDef) {
			GameObject go = Instantiate(itemPrefab) as GameObject;
			go.transform.parent = itemContainer.transform;
			go.transform.localPosition = new Vector3(startX, curY, 0);
			go.transform.localScale = Vector3.one;
			VillageBarracksRecruitListItem listItem = go.GetComponent<VillageBarracksRecruitListItem>();
			listItem.Init(unitStateDef);
			
			curY -= gapY;
			
			foreach (Transform child in go.GetComponentsInChildren<Transform>(true))
			{
				child.gameObject.layer = itemContainer.layer;
			}

			displayItemList.Add(listItem);

		});
		
		// After n rows curY is -16.5n, which is passed as the content height to size the scroll
		// area.
		scrollArea.PostPopulateY (curY);

	}
	void RefreshItems ()
	{
		displayItemList.ForEach(delegate(VillageBarracksRecruitListItem obj) {
			obj.Refresh();
		});
	}
}
