/*
 * Fetches guild previews from the server and shows them as a scrolling column. Opening the panel
 * or clicking refresh hides the refresh button, shows the loading label, clears old rows and sends
 * the request. On success the completion draws the entries. On success or failure it hides the
 * loading label and shows the refresh button again.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data;
using Client;

public class GuildSelectJoinPanel : TabPanel
{
    public tk2dTextMesh loadingLabel;
    public tk2dTextMesh debugLabel;
    public GameObject allianceItemPrefab;
    public ScrollArea scrollArea;
    public GameObject itemContainer;
    List<GameObject> leaderboardItemList = new List<GameObject>();
    public InputElement refreshButton;

    void OnEnable()
    {
        refreshButton.inputAction += HandleinputAction;
    }

    void OnDisable()
    {
        refreshButton.inputAction -= HandleinputAction;
    }

    void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
    {
        if(action == InputElement.InputAction.CLICK && element == refreshButton){
            LoadEntries();
        }
    }

    public override void Open()
	{
        base.Open();
        LoadEntries();
    }

    void LoadEntries(){
        refreshButton.gameObject.SetActive(false);
        loadingLabel.gameObject.SetActive(true);
        RemoveAll();
        ClientManager.client.Send<AllianceSelectJoinGuildsRequest>(new AllianceSelectJoinGuildsRequest(), OnAllianceSelectJoinGuildsRequestComplete);
    }

    void OnAllianceSelectJoinGuildsRequestComplete(AllianceSelectJoinGuildsRequest req, AuthWWW.Result res)
    {
        Debug.Log ("OnAllianceLeaderboardRequestComplete _ res.error:"+res.error);
        // A destroyed Unity object compares equal to null, so a reply that arrives after the panel
        // is gone returns before touching its labels.
        if(this == null)
            return;

		if(res.error == null)
		{
            List<AllianceSelectJoinPreview> leaderboardEntries = new List<AllianceSelectJoinPreview>();
            // Previews are read from the reply's "guilds" key.
            res.json.Get<AllianceSelectJoinPreview>("guilds", ref leaderboardEntries);
            DrawEntries(leaderboardEntries);
		}
        loadingLabel.gameObject.SetActive(false);
        refreshButton.gameObject.SetActive(true);
    }

    void RemoveAll(){
        leaderboardItemList.ForEach((obj) => {Destroy(obj);});
        leaderboardItemList.Clear();
    }

    void DrawEntries(List<AllianceSelectJoinPreview> entries)
    {
        float gap = 14;
        float curX = 0;
        float curY = -2;

        int rowCount = 0;

        // Rows are cleared here too, so a draw never stacks on earlier rows.
        RemoveAll();

        itemContainer.layer = parentWindow.GetScrollingLayer();

        for (int i = 0; i < entries.Count; i++)
        {
            AllianceSelectJoinPreview entry = entries[i];
            GameObject obj = Instantiate(allianceItemPrefab) as GameObject;
            obj.transform.parent = itemContainer.transform;
            obj.transform.localPosition = new Vector3(curX, curY, 0);
            obj.transform.localScale = Vector3.one;

            AllianceSelectJoinPreviewItem rankingsItem = obj.GetComponent<AllianceSelectJoinPreviewItem>();
            rankingsItem.Init(entry);

            // Rows are 14 apart: two entries end at -2 - 28 = -30.
            curY -= gap;

            Transform[] allTransforms = obj.GetComponentsInChildren<Transform>(true);
            foreach(Transform t in allTransforms){
                t.gameObject.layer = itemContainer.layer;
            }

            leaderboardItemList.Add(obj);
        }
        scrollArea.PostPopulateY(curY);
    }
}
