/*
 * Pages through the event leaderboard 50 entries at a time, drawing rows from CacheManager and
 * fetching missing pages from the server. Open and ChangePage call LoadEntries. LoadEntries either
 * draws from the cache at once, or clears the rows and sends a request whose callback caches the
 * page and redraws. DrawEntries rebuilds every row for curPage, gives each entry its overall rank,
 * and sets the page label and arrow visibility. Changes to alliance applications also trigger a
 * redraw.
 */
using UnityEngine;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class EventLeaderboardPanel : TabPanel 
{
	public tk2dTextMesh loadingLabel;
	public tk2dTextMesh titleLabel;
	public GameObject leaderboardItemPrefab;
	public ScrollArea scrollArea;
	public GameObject itemContainer;

	public tk2dTextMesh pageLabel;
	public InputElement prevButton;
	public InputElement nextButton;

	public tk2dTextMesh rankLabel;

	private List<GameObject> leaderboardItemList = new List<GameObject>();
	private Alliance alliance;
	private GuildPlayerMembersTabItem.Type curType;
	private int curPage;
	
	private void OnEnable()
	{
		ClientManager.client.userData.alliance.onApplicationsChanged += HandleonApplicationsChanged;
		prevButton.inputAction += HandleinputAction;
		nextButton.inputAction += HandleinputAction;
	}
	
	private void HandleonApplicationsChanged ()
	{
		DrawEntries();
	}

	private void OnDisable()
	{
		ClientManager.client.userData.alliance.onApplicationsChanged -= HandleonApplicationsChanged;
		prevButton.inputAction -= HandleinputAction;
		nextButton.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		switch (action)
		{
		case InputElement.InputAction.RELEASE:
			if (element == prevButton)
			{
				ChangePage(-1);
			} else if (element == nextButton) {
				ChangePage(1);
			}
			
			break;
		}
	}

	public override void Init (Window2 parentWindow)
	{
		base.Init (parentWindow);
	}

	public override void RefreshDisplay ()
	{
		base.RefreshDisplay();

		rankLabel.text = "My rank: " + ClientManager.client.userData.stats.eventStats.rank;
		rankLabel.Commit();
	}

	/// <summary>
	/// A step below page 0 clamps to 0 without reloading. Any other step reloads.
	/// </summary>
	private void ChangePage(int inc) {
		curPage += inc;
		if (curPage < 0) {
			curPage = 0;
		} else {
			LoadEntries();
		}
	}

	public override void Open ()
	{
		base.Open ();

		LoadEntries();

	}
	
	public void CustomInit(Alliance alliance)
	{
		this.alliance = alliance;
	}
	
	private void LoadEntries()
	{
		var hasCache = CacheManager.GetEventLeaderboardPage(curPage) != null;
		
		if (hasCache)
		{
			DrawEntries();
		}
		else
		{
			RemoveAll();

			ClientManager.client.Send(new EventLeaderboardRequest(curPage) ,OnEventLeaderboardRequestComplete);
		}
	}
	
	private void OnEventLeaderboardRequestComplete(EventLeaderboardRequest req, AuthWWW.Result res)
	{
		// If already destroyed, return
		if (this == null) return;

		Debug.Log("---res.error:" + res.error);
		if (res.error == null)
		{
			var items = new List<Client.Data.EventLeaderboardEntry>();
			res.json.Get<Client.Data.EventLeaderboardEntry>("leaderboard", ref items);

			// The page is cached under the page that was requested. DrawEntries reads curPage
			// instead, and returns early if that page is not cached yet.
			CacheManager.SaveEventLeaderboardPage(items, req.page);
			
			DrawEntries();
		}
	}
	
	private void RemoveAll()
	{
		loadingLabel.gameObject.SetActive(true);
		
		leaderboardItemList.ForEach(obj => Destroy(obj));
		leaderboardItemList.Clear();
	}
	
	private void DrawEntries()
	{
		
		List<EventLeaderboardEntry> cacheList = null;
		int count = 0;
		
		cacheList = CacheManager.GetEventLeaderboardPage(curPage);
		if (cacheList == null) return;
		count = cacheList.Count;
		
		float ySpacing = 9f;
		float xPos = 0;
		float yPos = -2f;

		// Old rows are removed only after the cache check passes. RemoveAll shows the loading
		// label, and the next line hides it again.
		RemoveAll();

		loadingLabel.gameObject.SetActive(false);

		itemContainer.layer = parentWindow.GetScrollingLayer();
		
		
		for(var i = 0; i < count; ++i)
		{
			GameObject newItem = null;
			newItem = Instantiate(leaderboardItemPrefab) as GameObject;
			var lbItem = cacheList[i];
			// Rank counts from zero across all pages: page index 1, row 3 gives 53, which the row
			// shows as 54.
			lbItem.rank = curPage * 50 + i;

			var lie = newItem.GetComponent<EventLeaderboardMenuItem>();
			lie.Init(lbItem);

			newItem.transform.parent = itemContainer.transform;
			newItem.transform.localPosition = new Vector3(xPos, yPos,0);
			newItem.transform.localScale = Vector3.one;
			yPos -= ySpacing;

			foreach (Transform trans in newItem.GetComponentsInChildren<Transform>(true))
			{
				trans.gameObject.layer = itemContainer.layer;
			}
			
			leaderboardItemList.Add(newItem);
		}

		// yPos now lies one 9-unit step below the last row. With 10 rows and a start of -2 it is
		// -92, and it tells the scroll area how far the content reaches.
		scrollArea.PostPopulateY(yPos);

		pageLabel.text = "Page " + (curPage + 1);
		pageLabel.Commit();

		// Show / hide prev and next button
		prevButton.gameObject.SetActive(curPage > 0);
		// A full page of 50 means another page may follow. A shorter page hides the next button.
		nextButton.gameObject.SetActive(count == 50);
	}
}
