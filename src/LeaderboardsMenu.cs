/*
 * Displays paged leaderboards for four tabs: players and guilds, each sortable by trophies or by
 * army rating, plus PvP and mines for one region. A tab change, page change or sort toggle sets
 * curPage and calls LoadEntries. LoadEntries draws straight from CacheManager when a player or
 * guild page is cached, and otherwise clears the rows, shows the loading label and sends a server
 * request. Each response callback stores the page, with PvP and mine results going into
 * pvpOrMineEntries instead of the cache, and calls DrawEntries only if the view still matches.
 * DrawEntries builds one prefab row per entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using UnityEngine;

[Serializable]
public class LeaderboardsMenuParams : Window2Params
{
	/// <summary>
	/// Region sent with MineLeaderboardRequest; only the MINE tab reads it.
	/// </summary>
	public string region;
}

public class LeaderboardsMenu : Window2
{
	private enum SubType
	{
		Trophy = 0,
		ArmyRating = 1
	}

	public const double CACHE_TTL = 600.0;

	public GeekSprite titleIcon;

	public tk2dTextMesh titleLabel;

	public InputElement closeButton;

	public InputElement prevButton;

	public InputElement nextButton;

	public tk2dTextMesh loadingLabel;

	public InputElement switchSubTypeButton;

	public GeekSprite switchSubTypeIcon;

	public LeaderboardsTabManager tabManager;

	public GameObject trophyItemPrefab;

	public GameObject armyRatingItemPrefab;

	public GameObject allianceItemPrefab;

	public GameObject allianceArmyRatingItemPrefab;

	public GameObject pvpItemPrefab;

	public GameObject mineItemPrefab;

	public ScrollArea scrollArea;

	public GameObject itemContainer;

	public tk2dTextMesh pageLabel;

	public tk2dTextMesh rankLabel;

	public tk2dTextMesh updatedLabel;

	private LeaderboardsMenuParams param;

	private LeaderboardsTabItem.Type currentType;

	/// <summary>
	/// Trophy or ArmyRating; kept across tab changes and consulted only for the PLAYERS and GUILD
	/// tabs.
	/// </summary>
	private SubType currentSubType;

	/// <summary>
	/// Zero-based page index, shown to the player as curPage + 1 and never below 0.
	/// </summary>
	private int curPage;

	/// <summary>
	/// Row objects currently placed under itemContainer, destroyed by RemoveAll.
	/// </summary>
	private List<GameObject> leaderboardItemList = new List<GameObject>();

	/// <summary>
	/// Latest PvP or mine page; unlike the other boards it is not cached, so each visit to these
	/// tabs sends a new request.
	/// </summary>
	private List<LeaderboardEntry> pvpOrMineEntries = new List<LeaderboardEntry>();

	protected override void Enable()
	{
		background.inputAction += HandleinputAction;
		closeButton.inputAction += HandleinputAction;
		prevButton.inputAction += HandleinputAction;
		nextButton.inputAction += HandleinputAction;
		switchSubTypeButton.inputAction += HandleinputAction;
		tabManager.onSelectTab += OnSelectTab;
	}

	protected override void Disable()
	{
		background.inputAction -= HandleinputAction;
		closeButton.inputAction -= HandleinputAction;
		prevButton.inputAction -= HandleinputAction;
		nextButton.inputAction -= HandleinputAction;
		switchSubTypeButton.inputAction -= HandleinputAction;
		tabManager.onSelectTab -= OnSelectTab;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.CLICK)
		{
			if (element == closeButton)
			{
				CloseSelf();
			}
			else if (element == prevButton)
			{
				ChangePage(-1);
			}
			else if (element == nextButton)
			{
				ChangePage(1);
			}
			else if (element == switchSubTypeButton)
			{
				ToggleSubType();
			}
		}
	}

	private void OnSelectTab(LeaderboardsTabItem.Type type)
	{
		// The tab is set before RefreshRanks and LoadEntries read it, and curPage goes back to 0
		// so a new tab always starts at its first page.
		currentType = type;
		RefreshRanks();
		curPage = 0;
		LoadEntries();
	}

	private void ChangePage(int inc)
	{
		curPage += inc;
		// Going back from page 0 restores 0 and returns without reloading. There is no upper clamp
		// here; DrawEntries hides the next button unless the page was full.
		if (curPage < 0)
		{
			curPage = 0;
			return;
		}
		LoadEntries();
	}

	private void RefreshRanks()
	{
		switch (currentType)
		{
		case LeaderboardsTabItem.Type.PLAYERS:
			titleLabel.text = "TOP HEROES";
			// Only the players tab shows a personal rank, taken from the user's stats for the
			// active sort.
			switch (currentSubType)
			{
			case SubType.Trophy:
				rankLabel.text = "My rank: " + ClientManager.client.userData.stats.attackRank.rank;
				break;
			case SubType.ArmyRating:
				rankLabel.text = "My rank: " + ClientManager.client.userData.stats.armyRatingRank;
				break;
			}
			break;
		case LeaderboardsTabItem.Type.GUILD:
			titleLabel.text = "TOP GUILDS";
			rankLabel.text = string.Empty;
			break;
		case LeaderboardsTabItem.Type.PVP:
			titleLabel.text = "TOP HEROES";
			rankLabel.text = string.Empty;
			break;
		case LeaderboardsTabItem.Type.MINE:
			titleLabel.text = "TOP MINES";
			rankLabel.text = string.Empty;
			break;
		}
		titleLabel.Commit();
		rankLabel.Commit();
	}

	private void ToggleSubType()
	{
		// The icons are swapped, the page reset and the entries reloaded before the rank text is
		// rewritten for the new sort.
		currentSubType = ((currentSubType == SubType.Trophy) ? SubType.ArmyRating : SubType.Trophy);
		RefreshSubType();
		curPage = 0;
		LoadEntries();
		RefreshRanks();
	}

	private void RefreshSubType()
	{
		// The title icon shows the active sort, while the switch button shows the sort it will
		// change to.
		switch (currentSubType)
		{
		case SubType.Trophy:
			titleIcon.SwapSprite(new GeekSpriteReference("_IconSpritesManager", "icon_goldtrophy"));
			switchSubTypeIcon.SwapSprite(new GeekSpriteReference("_UISpritesManager", "icon_army_rating"));
			break;
		case SubType.ArmyRating:
			titleIcon.SwapSprite(new GeekSpriteReference("_UISpritesManager", "icon_army_rating"));
			switchSubTypeIcon.SwapSprite(new GeekSpriteReference("_IconSpritesManager", "icon_goldtrophy"));
			break;
		}
	}

	protected override void SetClickEnabled(bool isEnabled)
	{
		base.SetClickEnabled(isEnabled);
	}

	private void LoadEntries()
	{
		List<LeaderboardEntry> list = null;
		bool isCached = false;
		// A non-null cached page can be drawn without a request; PVP and MINE leave isCached
		// false, so they always request.
		if (currentType == LeaderboardsTabItem.Type.PLAYERS)
		{
			if (currentSubType == SubType.Trophy)
			{
				isCached = CacheManager.GetTrophyLeaderboardPage(curPage) != null;
			}
			else if (currentSubType == SubType.ArmyRating)
			{
				isCached = CacheManager.GetArmyRatingLeaderboardPage(curPage) != null;
			}
		}
		else if (currentType == LeaderboardsTabItem.Type.GUILD)
		{
			if (currentSubType == SubType.Trophy)
			{
				isCached = CacheManager.GetAllianceLeaderboardPage(curPage) != null;
			}
			else if (currentSubType == SubType.ArmyRating)
			{
				isCached = CacheManager.GetAllianceArmyRatingLeaderboardPage(curPage) != null;
			}
		}
		if (isCached)
		{
			DrawEntries();
			return;
		}
		// Clears the old rows and shows the loading label while the request is pending; callbacks
		// do nothing when res.error is set, so on failure the label stays shown.
		RemoveAll();
		if (currentType == LeaderboardsTabItem.Type.PLAYERS)
		{
			if (currentSubType == SubType.Trophy)
			{
				ClientManager.client.Send(new TrophyLeaderboardRequest(curPage), OnTrophyLeaderboardRequestComplete);
			}
			else if (currentSubType == SubType.ArmyRating)
			{
				ClientManager.client.Send(new ArmyRatingLeaderboardRequest(curPage), OnArmyRatingLeaderboardRequestComplete);
			}
		}
		else if (currentType == LeaderboardsTabItem.Type.GUILD)
		{
			if (currentSubType == SubType.Trophy)
			{
				ClientManager.client.Send(new AllianceLeaderboardRequest(curPage), OnAllianceLeaderboardRequestComplete);
			}
			else if (currentSubType == SubType.ArmyRating)
			{
				ClientManager.client.Send(new AllianceArmyRatingLeaderboardRequest(curPage), OnAllianceArmyRatingLeaderboardRequestComplete);
			}
		}
		else if (currentType == LeaderboardsTabItem.Type.PVP)
		{
			ClientManager.client.Send<FreezerRequest>(new PvPLeaderboardRequest(curPage), OnPvPOrMineLeaderboardRequestComplete);
		}
		else if (currentType == LeaderboardsTabItem.Type.MINE)
		{
			// Mine pages are requested per region, taken from the menu params.
			ClientManager.client.Send<FreezerRequest>(new MineLeaderboardRequest(param.region, curPage), OnPvPOrMineLeaderboardRequestComplete);
		}
	}

	private void OnPvPOrMineLeaderboardRequestComplete(FreezerRequest req, AuthWWW.Result res)
	{
		// Unity's overloaded == makes a destroyed component equal null, so a response that arrives
		// after the window is destroyed is dropped.
		if (this == null)
		{
			return;
		}
		if (res.error == null)
		{
			pvpOrMineEntries.Clear();
			res.json.Get("leaderboard", ref pvpOrMineEntries);
			// There is no page check here; the list is drawn whenever the current tab is still PVP
			// or MINE.
			if (currentType == LeaderboardsTabItem.Type.PVP || currentType == LeaderboardsTabItem.Type.MINE) DrawEntries();
		}
	}

	private void OnTrophyLeaderboardRequestComplete(TrophyLeaderboardRequest req, AuthWWW.Result res)
	{
		if (this == null)
		{
			return;
		}
		if (res.error == null)
		{
			List<LeaderboardEntry> list = new List<LeaderboardEntry>();
			res.json.Get("leaderboard", ref list);
			// The page is cached even if the user has moved on, but drawn only when page, tab and
			// sort still match; DrawEntries then reads it back from the cache.
			CacheManager.SaveTrophyLeaderboardPage(list, req.page);
			if (req.page == curPage && currentType == LeaderboardsTabItem.Type.PLAYERS && currentSubType == SubType.Trophy) DrawEntries();
		}
	}

	private void OnArmyRatingLeaderboardRequestComplete(ArmyRatingLeaderboardRequest req, AuthWWW.Result res)
	{
		if (this == null)
		{
			return;
		}
		if (res.error == null)
		{
			List<LeaderboardEntry> list = new List<LeaderboardEntry>();
			res.json.Get("leaderboard", ref list);
			CacheManager.SaveArmyRatingLeaderboardPage(list, req.page);
			if (req.page == curPage && currentType == LeaderboardsTabItem.Type.PLAYERS && currentSubType == SubType.ArmyRating) DrawEntries();
		}
	}

	private void OnAllianceLeaderboardRequestComplete(AllianceLeaderboardRequest req, AuthWWW.Result res)
	{
		if (this == null)
		{
			return;
		}
		if (res.error == null)
		{
			List<AllianceLeaderboardEntry> list = new List<AllianceLeaderboardEntry>();
			res.json.Get("leaderboard", ref list);
			CacheManager.SaveAllianceLeaderboardPage(list, req.page);
			if (req.page == curPage && currentType == LeaderboardsTabItem.Type.GUILD && currentSubType == SubType.Trophy) DrawEntries();
		}
	}

	private void OnAllianceArmyRatingLeaderboardRequestComplete(AllianceArmyRatingLeaderboardRequest req, AuthWWW.Result res)
	{
		Debug.Log("OnAllianceArmyRatingLeaderboardRequestComplete");
		if (this == null)
		{
			return;
		}
		if (res.error == null)
		{
			List<AllianceLeaderboardEntry> list = new List<AllianceLeaderboardEntry>();
			res.json.Get("leaderboard", ref list);
			CacheManager.SaveAllianceArmyRatingLeaderboardPage(list, req.page);
			if (req.page == curPage && currentType == LeaderboardsTabItem.Type.GUILD && currentSubType == SubType.ArmyRating) DrawEntries();
		}
	}

	private void RemoveAll()
	{
		loadingLabel.gameObject.SetActive(true);
		// Destroys each row's GameObject before the list is cleared, so nothing stays under
		// itemContainer.
		leaderboardItemList.ForEach(delegate(GameObject obj)
		{
			UnityEngine.Object.Destroy(obj);
		});
		leaderboardItemList.Clear();
	}

	private void DrawEntries()
	{
		List<LeaderboardEntry> trophyEntries = new List<LeaderboardEntry>();
		List<LeaderboardEntry> armyRatingEntries = new List<LeaderboardEntry>();
		List<AllianceLeaderboardEntry> allianceEntries = new List<AllianceLeaderboardEntry>();
		List<AllianceLeaderboardEntry> allianceArmyRatingEntries = new List<AllianceLeaderboardEntry>();
		int entryCount = 0;
		// Player and guild entries come from the cache that LoadEntries or a callback has just
		// filled; PVP and MINE use pvpOrMineEntries.
		if (currentType == LeaderboardsTabItem.Type.PLAYERS)
		{
			if (currentSubType == SubType.Trophy)
			{
				trophyEntries = CacheManager.GetTrophyLeaderboardPage(curPage);
				entryCount = trophyEntries.Count;
			}
			else if (currentSubType == SubType.ArmyRating)
			{
				armyRatingEntries = CacheManager.GetArmyRatingLeaderboardPage(curPage);
				entryCount = armyRatingEntries.Count;
			}
		}
		else if (currentType == LeaderboardsTabItem.Type.GUILD)
		{
			if (currentSubType == SubType.Trophy)
			{
				allianceEntries = CacheManager.GetAllianceLeaderboardPage(curPage);
				entryCount = allianceEntries.Count;
			}
			else if (currentSubType == SubType.ArmyRating)
			{
				allianceArmyRatingEntries = CacheManager.GetAllianceArmyRatingLeaderboardPage(curPage);
				entryCount = allianceArmyRatingEntries.Count;
			}
		}
		else
		{
			entryCount = pvpOrMineEntries.Count;
		}
		// Rows stack downward from y = -2 in steps of 9: three rows sit at -2, -11 and -20, and
		// posY ends at -29, which PostPopulateY receives.
		float rowSpacing = 9f;
		float posX = 0f;
		float posY = -2f;
		RemoveAll();
		loadingLabel.gameObject.SetActive(false);
		// The container takes the scrolling layer, and each row's transforms copy it further down.
		itemContainer.layer = GetScrollingLayer();
		for (int i = 0; i < entryCount; i++)
		{
			GameObject gameObject = null;
			if (currentType == LeaderboardsTabItem.Type.PLAYERS)
			{
				if (currentSubType == SubType.Trophy)
				{
					gameObject = UnityEngine.Object.Instantiate(trophyItemPrefab) as GameObject;
					LeaderboardEntry data = trophyEntries[i];
					// Rank is the page offset plus the index, at 50 entries a page: on curPage 1
					// the first row gets 50.
					data.rank = curPage * 50 + i;
					TrophyLeaderboardMenuItem component = gameObject.GetComponent<TrophyLeaderboardMenuItem>();
					component.Init(data);
				}
				else if (currentSubType == SubType.ArmyRating)
				{
					gameObject = UnityEngine.Object.Instantiate(armyRatingItemPrefab) as GameObject;
					LeaderboardEntry data2 = armyRatingEntries[i];
					data2.rank = curPage * 50 + i;
					ArmyRatingLeaderboardMenuItem component2 = gameObject.GetComponent<ArmyRatingLeaderboardMenuItem>();
					component2.Init(data2);
				}
			}
			else if (currentType == LeaderboardsTabItem.Type.GUILD)
			{
				if (currentSubType == SubType.Trophy)
				{
					gameObject = UnityEngine.Object.Instantiate(allianceItemPrefab) as GameObject;
					AllianceLeaderboardEntry data3 = allianceEntries[i];
					data3.rank = curPage * 50 + i;
					AllianceLeaderboardMenuItem component3 = gameObject.GetComponent<AllianceLeaderboardMenuItem>();
					component3.Init(data3);
				}
				else if (currentSubType == SubType.ArmyRating)
				{
					gameObject = UnityEngine.Object.Instantiate(allianceArmyRatingItemPrefab) as GameObject;
					AllianceLeaderboardEntry data4 = allianceArmyRatingEntries[i];
					data4.rank = curPage * 50 + i;
					AllianceArmyRatingLeaderboardMenuItem component4 = gameObject.GetComponent<AllianceArmyRatingLeaderboardMenuItem>();
					component4.Init(data4);
				}
			}
			else
			{
				// PVP and MINE share one entry list and one rank rule and differ only in prefab
				// and row component.
				LeaderboardEntry data5 = pvpOrMineEntries[i];
				data5.rank = curPage * 50 + i;
				if (currentType == LeaderboardsTabItem.Type.PVP)
				{
					gameObject = UnityEngine.Object.Instantiate(pvpItemPrefab) as GameObject;
					gameObject.GetComponent<PlayerLeaderboardMenuItem>().Init(data5);
				}
				else
				{
					gameObject = UnityEngine.Object.Instantiate(mineItemPrefab) as GameObject;
					gameObject.GetComponent<MineLeaderboardMenuItem>().Init(data5);
				}
			}
			gameObject.transform.parent = itemContainer.transform;
			gameObject.transform.localPosition = new Vector3(posX, posY, 0f);
			gameObject.transform.localScale = Vector3.one;
			posY -= rowSpacing;
			// Passing true includes inactive children, so every descendant of the row gets the
			// container's layer.
			Transform[] componentsInChildren = gameObject.GetComponentsInChildren<Transform>(true);
			foreach (Transform transform in componentsInChildren)
			{
				transform.gameObject.layer = itemContainer.layer;
			}
			leaderboardItemList.Add(gameObject);
		}
		scrollArea.PostPopulateY(posY);
		pageLabel.text = "Page " + (curPage + 1);
		pageLabel.Commit();
		prevButton.gameObject.SetActive(curPage > 0);
		// Next is shown only after a full page of 50; a shorter page is taken as the last one.
		nextButton.gameObject.SetActive(entryCount == 50);
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		param = parameters as LeaderboardsMenuParams;
		// PLAYERS is selected on the tab strip and OnSelectTab is called directly, so the title,
		// the rank and the first page load on open.
		tabManager.SelectTabByType(LeaderboardsTabItem.Type.PLAYERS);
		OnSelectTab(LeaderboardsTabItem.Type.PLAYERS);
		OnOpenComplete();
		yield break;
	}
}
