/*
 * Tab panel that searches guilds by name and shows the matches in a scrolling list. It switches
 * between a search mode (input, search button, title) and a results mode (search text, cancel
 * button, results label). A successful search fills the list and enters results mode, and cancel
 * clears the list and returns to search mode. A failed search shows the server message in an alert
 * and stays in search mode.
 */
using UnityEngine;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;


public class GuildFindPanel : TabPanel
{
    public tk2dTextMesh titleLabel;


    public InputElement searchButton;
    public GameObject inputBG;
    public TextInputElement inputText;
    public InputElement cancelButton;

    public tk2dTextMesh searchLabel1;
    public tk2dTextMesh searchLabel2;

    public tk2dTextMesh resultsLabel;
    
    public GameObject allianceItemPrefab;
    public ScrollArea scrollArea;
    public GameObject itemContainer;

    /// <summary>
    /// Rows created by DrawEntries; RemoveAll destroys them and clears the list.
    /// </summary>
    private List<GameObject> listItemList = new List<GameObject>();

    void OnEnable()
    {
        searchButton.inputAction += HandleinputAction;
        cancelButton.inputAction += HandleinputAction;
    }

    void OnDisable()
    {
        searchButton.inputAction -= HandleinputAction;
        cancelButton.inputAction -= HandleinputAction;
    }


    private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
    {
        if (action == InputElement.InputAction.DOWN)
        {
            if (element == searchButton)
            {
                // The input text is sent as it is, even when empty.
                SearchForGuild(inputText.inputText);
            }
            else if (element == cancelButton)
            {
                CancelResults();
            }
        }
    }

    public override void Init(Window2 parentWindow)
    {
        base.Init(parentWindow);
        ToggleSearchBits(true);
    }

    private void SearchForGuild(string searchText)
    {
        List<FreezerRequest> requests = new List<FreezerRequest>();
        requests.Add(new FindAllianceRequest(searchText));

        WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams
        {
            message = "Searching",
            requests = requests,
            resolveFunc = HandleFetchComplete
        });

    }

    private void HandleFetchComplete(JSONWrapper json, bool success, string message)
    {
        if (success)
        {
            // Echoes the text in the input field as it stands when the response arrives.
            searchLabel2.text = inputText.inputText;
            searchLabel2.Commit();

            List<Alliance> totalAlliancesList = new List<Alliance>();
            // Fills the list from the response's alliances array.
            json.Get("alliances", ref totalAlliancesList);

            // Results mode turns the results label on; DrawEntries then hides it again unless
            // there are no entries.
            ToggleSearchBits(false);
            DrawEntries(totalAlliancesList);
        }
        else
        {
            WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams
            {
                title = "OOPS",
                message = message,
                but1Text = "OK"
            });
        }

    }

    public override void RefreshDisplay()
    {
    }

    private void RemoveAll()
    {
        listItemList.ForEach(obj => GameObject.Destroy(obj));
        listItemList.Clear();
    }

    private void CancelResults()
    {
        RemoveAll();
        ToggleSearchBits(true);
    }

    private void ToggleSearchBits(bool isOn)
    {
        inputBG.SetActive(isOn);
        this.inputText.gameObject.SetActive(isOn);
        this.searchButton.gameObject.SetActive(isOn);
        this.titleLabel.gameObject.SetActive(isOn);

        this.searchLabel1.gameObject.SetActive(!isOn);
        this.searchLabel2.gameObject.SetActive(!isOn);
        this.cancelButton.gameObject.SetActive(!isOn);
        this.resultsLabel.gameObject.SetActive(!isOn);
    }


    private void DrawEntries(List<Alliance> entries)
    {
        // Rows start at y -2 and step down 9 units, so three entries sit at -2, -11 and -20, and
        // curY ends at -29, the value that sizes the scroll area.
        float offsetY = 9f;
        float startX = 0;
        float curY = -2;

        RemoveAll();

        if (entries.Count > 0)
        {
            this.resultsLabel.gameObject.SetActive(false);
        }
        else
        {
            this.resultsLabel.gameObject.SetActive(true);
            this.resultsLabel.text= "No guilds found";
            this.resultsLabel.Commit();

        }
        

        // The container and every row, inactive children included, take the window's scrolling
        // layer so the rows render with the scroll area.
        itemContainer.layer = parentWindow.GetScrollingLayer();
        for (int i = 0; i < entries.Count; i++)
        {
            Alliance entry = entries[i];

            GameObject entryGO = GameObject.Instantiate(allianceItemPrefab) as GameObject;
            entryGO.transform.parent = itemContainer.transform;
            entryGO.transform.localPosition = new Vector3(startX, curY, 0);
            entryGO.transform.localScale = Vector3.one;

            var entryInfo = entryGO.GetComponent<AllianceListMenuItem>();
            // Each row gets its zero-based index along with its alliance.
            entryInfo.Init(i, entry);
            curY -= offsetY;

            Transform[] transforms = entryGO.GetComponentsInChildren<Transform>(true);
            for (int j = 0; j < transforms.Length; j++)
            {
                transforms[j].gameObject.layer = itemContainer.layer;
            }

            listItemList.Add(entryGO);

        }
        scrollArea.PostPopulateY(curY);

    }

}
