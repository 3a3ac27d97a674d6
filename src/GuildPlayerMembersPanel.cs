/*
 * Lists the guild's members or its pending join applications, and a two-tab manager switches
 * between them. Tab selection, the alliance's onApplicationsChanged event and Open all lead to
 * DrawEntries, which destroys the previous rows and rebuilds them for curType. The pending tab
 * first fetches applications from the server and draws once the reply has refilled the alliance's
 * application list. Rows are stacked down a scroll area whose bounds are handed to the parent
 * window's scrolling camera.
 */
using System;
using System.Collections.Generic;
using Client;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class GuildPlayerMembersPanel : TabPanel
{
	public GuildPlayerMembersTabManager tabManager;
	public tk2dTextMesh loadingLabel;
	public tk2dTextMesh titleLabel;

	public GameObject memberItemPrefab;
	public GameObject applicationItemPrefab;
		
	public ScrollArea scrollArea;
	public GameObject itemContainer;
	
	private List<GameObject> memberItemList = new List<GameObject>();
	private GuildPlayerMembersTabItem.Type curType = GuildPlayerMembersTabItem.Type.MEMBERS;
	
	void OnEnable()
	{
		tabManager.onSelectTab += OnSelectTab;
		ClientManager.client.userData.alliance.onApplicationsChanged += HandleonApplicationsChanged;
	}
	/// <summary>
	/// Redraws in whichever mode is current, so a change to applications while the members tab is
	/// shown rebuilds the member rows.
	/// </summary>
	void HandleonApplicationsChanged ()
	{
		DrawEntries();
	}
	void OnDisable()
	{
		tabManager.onSelectTab -= OnSelectTab;
		ClientManager.client.userData.alliance.onApplicationsChanged -= HandleonApplicationsChanged;
	}
	/// <summary>
	/// Refresh runs even when the same tab is selected again, so reselecting the pending tab
	/// fetches applications anew.
	/// </summary>
	private void OnSelectTab(GuildPlayerMembersTabItem.Type type)
	{
		if(curType != type)
		{
			curType = type;
		}
		Refresh();
	}
	/// <summary>
	/// The tab callback only reaches this panel while it is enabled and subscribed; the explicit
	/// DrawEntries call then draws with the current curType.
	/// </summary>
	public override void Open ()
	{
		base.Open ();
		
		tabManager.SelectTabByType(GuildPlayerMembersTabItem.Type.MEMBERS);
		DrawEntries();
	}
	private void RemoveAll()
	{
		memberItemList.ForEach(obj=>{
			Destroy(obj);
		});
		memberItemList.Clear();
	}
	
	private void Refresh()
	{
		if(curType == GuildPlayerMembersTabItem.Type.MEMBERS)
		{
			DrawEntries();
		}
		else if(curType == GuildPlayerMembersTabItem.Type.PENDING)
		{
			LoadApplications();
		}
	}
	/// <summary>
	/// Existing rows are cleared and the title shows a loading text until the reply arrives.
	/// </summary>
	private void LoadApplications()
	{
		RemoveAll();

		titleLabel.text = "Loading...";
		titleLabel.Commit();

		
		ClientManager.client.Send(new GetApplicationsAllianceRequest(
			ClientManager.client.userData.alliance.id
		), OnGetApplicationsRequestComplete);
	}


    /// <summary>
    /// The destroyed-object check comes after the log call, so the line is logged even when the
    /// panel is gone. On success the alliance's shared application list is cleared and refilled
    /// from the "a" field before redrawing. On error the rows stay removed.
    /// </summary>
    private void OnGetApplicationsRequestComplete(GetApplicationsAllianceRequest req, AuthWWW.Result res)
	{
		Debug.Log("GetApplicationsAllianceRequest - res.error:" + res.error);
		if(this == null)
			return;

        if (res.error == null)
        {
            List<LeaderboardEntry> entryList = new List<LeaderboardEntry>();
            ClientManager.client.userData.alliance.applications.Clear();
            res.json.Get <AllianceMemberApplication>("a", ref ClientManager.client.userData.alliance.applications);

            DrawEntries();
		}
	}


	/// <summary>
	/// Members are drawn from a copy sorted by rating, highest first, so the alliance's own member
	/// list keeps its order, and each member's leaderboardRank gets its zero-based position. Rows
	/// start at y -2 and step down 9 for members or 12 for applications: three members sit at -2,
	/// -11 and -20, and -29 is passed to PostPopulateY as the content extent.
	/// </summary>
	private void DrawEntries()
	{

		RemoveAll();

		GameObject curItemPrefab = null;
		int maxCount = 0;
		float yGap = 9f;

		List<AllianceMember> members = null;

		switch(curType)
		{
		    case GuildPlayerMembersTabItem.Type.MEMBERS:
                yGap = 9f;
                titleLabel.text = ClientManager.client.userData.alliance.members.Count + "/" + ClientManager.client.userData.alliance.memberLimit + " members";
                titleLabel.Commit();

                members = new List<AllianceMember>(ClientManager.client.userData.alliance.members);
                members.Sort((x, y) => y.rating.CompareTo(x.rating));
                maxCount = members.Count;
                curItemPrefab = memberItemPrefab;
                break;

            case GuildPlayerMembersTabItem.Type.PENDING:
                yGap = 12f;
                maxCount = ClientManager.client.userData.alliance.applications.Count;
                titleLabel.text = maxCount + " member requests";
                titleLabel.Commit();

                curItemPrefab = applicationItemPrefab;
                break;
		}
		

		float curX = 0;
		float curY = -2f;
		int ft = 0;
		loadingLabel.gameObject.SetActive(false);

		// The container layer and camera anchors are set on every draw so the scrolling camera
		// shows these rows.
		itemContainer.layer = parentWindow.GetScrollingLayer();
		parentWindow.uiScrollingCamera.GetComponent<NormalisedViewCamera>().topLeftAnchor = scrollArea.boundsAnchorTL;
		parentWindow.uiScrollingCamera.GetComponent<NormalisedViewCamera>().bottomRightAnchor = scrollArea.boundsAnchorBR;
		for (int i = 0; i < maxCount; i++)
		{
			GameObject item = Instantiate(curItemPrefab) as GameObject;
			item.transform.parent = itemContainer.transform;
			item.transform.localPosition = new Vector3(curX, curY, 0);
			item.transform.localScale = Vector3.one;

            if(curType == GuildPlayerMembersTabItem.Type.MEMBERS)
			{
				AllianceMember member = members[i];
                member.leaderboardRank = i;

                AllianceMemberMenuItem memberItem = item.GetComponent<AllianceMemberMenuItem>();
				memberItem.Init(member, true);
			}
			else if(curType == GuildPlayerMembersTabItem.Type.PENDING)
			{
				AllianceMemberApplication application = ClientManager.client.userData.alliance.applications[i];
				AllianceMemberApplicationItem applicationItem = item.GetComponent<AllianceMemberApplicationItem>();
				applicationItem.Init(application);
			}

			curY -= yGap;
			
			foreach(Transform child in item.GetComponentsInChildren<Transform>(true))
				child.gameObject.layer = itemContainer.layer;

			memberItemList.Add(item);
		}
		
		scrollArea.PostPopulateY(curY);
	}
}
