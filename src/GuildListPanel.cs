/*
 * Tab panel that shows one page of the guild leaderboard. The page is drawn from CacheManager when
 * cached; otherwise it is requested from the server, and the response is cached and drawn. A
 * loading label shows while the rows are cleared and is hidden once a page is drawn.
 */
using UnityEngine;
using System.Collections.Generic;
using Client;
using Client.Data.Codex;
using Client.Data;

public class GuildListPanel : TabPanel
{
    public tk2dTextMesh loadingLabel;

    public GameObject allianceItemPrefab;
    public ScrollArea scrollArea;
    public GameObject itemContainer;

    public tk2dTextMesh updatedLabel;

    /// <summary>
    /// Zero-based page index; it starts at 0 and only ChangePage changes it.
    /// </summary>
    private int curPage;
    private List<GameObject> leaderboardItemList = new List<GameObject>();

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public override void Open()
    {
        base.Open();
        LoadEntries();
    }

    /// <summary>
    /// Going below zero resets the page to 0 without reloading; any other change reloads.
    /// </summary>
    private void ChangePage(int inc)
    {
        curPage += inc;
        if (curPage < 0)
        {
            curPage = 0;
        }
        else
        {
            LoadEntries();
        }
    }

    private void LoadEntries()
    {
        List<AllianceLeaderboardEntry> leaderboardEntries = null;
        leaderboardEntries = CacheManager.GetAllianceLeaderboardPage(curPage); 

        Debug.Log("---cachedData:" + leaderboardEntries);
        if (leaderboardEntries != null)
        {
            DrawEntries(leaderboardEntries);
        }
        else
        {
            RemoveAll();
            // Rows are cleared first so the loading label shows until the response arrives.
            ClientManager.client.Send<AllianceLeaderboardRequest>(new AllianceLeaderboardRequest(curPage), new System.Action<AllianceLeaderboardRequest, AuthWWW.Result>(OnAllianceLeaderboardRequestComplete));
        }

    }

    private void OnAllianceLeaderboardRequestComplete(AllianceLeaderboardRequest req, AuthWWW.Result res)
    {
        Debug.Log("OnAllianceLeaderboardRequestComplete");
        // Unity reports a destroyed object as null, so a response that arrives after the panel is
        // gone is ignored.
        if (this == null)
        {
            return;
        }
        // On error nothing is drawn and the loading label stays visible.
        if (res.error == null)
        {
            List<AllianceLeaderboardEntry> leaderboardEntries = new List<AllianceLeaderboardEntry>();
            res.json.Get("leaderboard", ref leaderboardEntries);

            // Cached under the page held by the request itself, which is the page that was asked
            // for.
            CacheManager.SaveAllianceLeaderboardPage(leaderboardEntries, req.page);
            DrawEntries(leaderboardEntries);
        }


    }

    private void RemoveAll()
    {
        loadingLabel.gameObject.SetActive(true);
        leaderboardItemList.ForEach(obj => GameObject.Destroy(obj));
        leaderboardItemList.Clear();
    }

    private void DrawEntries( List<AllianceLeaderboardEntry> entries)
    {
        Debug.Log("---entries.Count:" + entries.Count);
        float offsetY = 9f;
        float startX = 0;
        float curY = -2;

        RemoveAll();
        loadingLabel.gameObject.SetActive(false);


        itemContainer.layer = parentWindow.GetScrollingLayer();
        for (int i = 0; i < entries.Count; i++)
        {
            AllianceLeaderboardEntry entry = entries[i];
            // Ranks count from zero across pages of 50: on page 2 the fourth row, i 3, gets rank
            // 103. The rank uses curPage at draw time.
            entry.rank = curPage * 50 + i;

            GameObject entryGO = GameObject.Instantiate(allianceItemPrefab) as GameObject;
            entryGO.transform.parent = itemContainer.transform;
            entryGO.transform.localPosition = new Vector3(startX, curY, 0);
            entryGO.transform.localScale = Vector3.one;

            var entryInfo = entryGO.GetComponent<AllianceLeaderboardMenuItem>();
            entryInfo.Init(entry);
            curY -= offsetY;

            Transform[] transforms = entryGO.GetComponentsInChildren<Transform>(true);
            for (int j = 0; j < transforms.Length; j++)
            {
                transforms[j].gameObject.layer = itemContainer.layer;
            }

            leaderboardItemList.Add(entryGO);

        }
        scrollArea.PostPopulateY(curY);


    }


}
