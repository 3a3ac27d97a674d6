/*
 * Lists a guild's members in one column, highest rating first, inside a scroll area. Opening the
 * panel redraws the list, and so does any change to the player's guild applications; each redraw
 * destroys the previous rows. CustomInit must set the guild before Open, because the draw reads
 * its members and limit.
 */
using UnityEngine;
using Client;
using System.Collections.Generic;
using Client.Data;

public class GuildInfoMembersPanel : TabPanel {
    public tk2dTextMesh loadingLabel;
    public tk2dTextMesh titleLabel;
    public GameObject memberItemPrefab;
    public ScrollArea scrollArea;
    public GameObject itemContainer;
    /// <summary>
    /// Rows created by the last draw, destroyed by RemoveAll.
    /// </summary>
    List<GameObject> memberItemList = new List<GameObject>();
    GuildPlayerMembersTabItem.Type curType;

    void OnEnable()
    {
        ClientManager.client.userData.alliance.onApplicationsChanged += HandleonApplicationsChanged;
    }

    void HandleonApplicationsChanged ()
    {
        DrawEntries();
    }

    void OnDisable()
    {
        ClientManager.client.userData.alliance.onApplicationsChanged -= HandleonApplicationsChanged;
    }

    public override void Open()
	{
        base.Open();
        DrawEntries();
    }

    Client.Data.Codex.Alliance alliance;
    public void CustomInit(Client.Data.Codex.Alliance alliance)
    {
        this.alliance = alliance;
    }

    void RemoveAll(){
        memberItemList.ForEach((obj) => {Destroy(obj);});
        memberItemList.Clear();
    }

     void DrawEntries()
    {
        RemoveAll();
        GameObject itemPrefab = null;
        int count = 0;
        float itemGap = 9;

        itemGap = 9;

        titleLabel.text = alliance.members.Count +"/"+alliance.memberLimit+" members";
        titleLabel.Commit();
        // The sort works on a copy, so it does not reorder alliance.members itself.
        List<Client.Data.Codex.AllianceMember> memberList = new List<Client.Data.Codex.AllianceMember>(alliance.members);

        // Comparing y to x sorts in descending order: ratings 50 and 80 put 80 first.
        memberList.Sort((Client.Data.Codex.AllianceMember x, Client.Data.Codex.AllianceMember y) => { return y.rating.CompareTo(x.rating); });

        count = memberList.Count;

        itemPrefab = memberItemPrefab;

        float curX = 0;
        float curY = -2;

        int rowCount = 0;

        // The container takes the scrolling layer, and the scrolling camera's anchors are set to
        // this scroll area's bounds.
        itemContainer.layer = parentWindow.GetScrollingLayer();
        parentWindow.uiScrollingCamera.GetComponent<NormalisedViewCamera>().topLeftAnchor = scrollArea.boundsAnchorTL;
        parentWindow.uiScrollingCamera.GetComponent<NormalisedViewCamera>().bottomRightAnchor = scrollArea.boundsAnchorBR;
        for (int i = 0; i < count ; i++)
        {
            GameObject obj = Instantiate(itemPrefab) as GameObject;
            obj.transform.parent = itemContainer.transform;
            obj.transform.localPosition = new Vector3(curX, curY, 0);
            obj.transform.localScale = Vector3.one;
            Client.Data.Codex.AllianceMember contentData = memberList[i];

            // The zero-based sorted position is stored as leaderboardRank before the row is
            // initialised.
            contentData.leaderboardRank = i;
            AllianceMemberMenuItem rankingsItem = obj.GetComponent<AllianceMemberMenuItem>();
            rankingsItem.Init(contentData, false);

            // Each row sits 9 below the previous one: three members end at -2 - 27 = -29, which is
            // passed to PostPopulateY.
            curY -= itemGap;
            Transform[] allTransforms = obj.GetComponentsInChildren<Transform>(true);
            foreach(Transform t in allTransforms){
                t.gameObject.layer = itemContainer.layer;
            }

            memberItemList.Add(obj);
        }
        scrollArea.PostPopulateY(curY);
    }
}
