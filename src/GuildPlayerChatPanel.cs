/*
 * Shows the guild chat feed, lets the player send messages, and gates chat behind a terms view for
 * accounts that are not full accounts. Open and a 10-second polling coroutine both call
 * MakeRequest, which sends the last seen timestamp. OnFeedRequestComplete turns each returned
 * entry into a bubble through AddChatItem, then PostAddChatItem sizes the scroll area and may
 * scroll to the end. chatItemList holds the bubbles on screen and lastDateHint carries the newest
 * timestamp into the next request. Polling runs until CustomClose stops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using UnityEngine;
using Client.Data;

public class GuildPlayerChatPanel : TabPanel
{
	public GameObject chatInfo;
	public GameObject termsInfo;
	public InputElement termsLinkButton;
	public InputElement agreeTermsButton;
	public InputElement sendButton;
	public TextInputElement messageText;
	public ChatMenuParams param;
	
	public GameObject itemContainer;
	public ScrollArea scrollArea;
	public GameObject chatItemPrefab;
	
	private List<GuildChatItem> chatItemList = new List<GuildChatItem>();
	private List<ChatFeedItem> chatHistories = new List<ChatFeedItem>();
	public List<ChatTabItem> chatTabs;

	public tk2dTextMesh loadingLabel;

	/// <summary>
	/// Handlers are added here and removed in OnDisable, so each enable/disable cycle leaves
	/// exactly one subscription per button.
	/// </summary>
	void OnEnable()
	{
		sendButton.inputAction += HandleinputAction;
		termsLinkButton.inputAction += HandleinputAction;
		agreeTermsButton.inputAction += HandleinputAction;
	}
	void OnDisable()
	{
		sendButton.inputAction -= HandleinputAction;
		termsLinkButton.inputAction -= HandleinputAction;
		agreeTermsButton.inputAction -= HandleinputAction;
	}
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.click)
		{
			if(element == sendButton)
				SendChat();
			else if(element == agreeTermsButton)
				AgreeTerms();
			else if(element == termsLinkButton)
				Application.OpenURL("http://www.studio.example/termsofuse/");
		}
	}
	/// <summary>
	/// Swaps the terms view for the chat view and stores the flag that Init checks, so the terms
	/// view is skipped on later opens.
	/// </summary>
	private void AgreeTerms()
	{
		termsInfo.SetActive(false);
		chatInfo.SetActive(true);
		PlayerPrefs.SetInt("agreeChatTerms", 1);
	}
	/// <summary>
	/// Fetches once straight away, then restarts polling; stopping first keeps a second GetChat
	/// loop from running alongside one started by Init or an earlier Open.
	/// </summary>
	public override void Open ()
	{
		base.Open ();
		MakeRequest();
		StopCoroutine("GetChat");
		StartCoroutine("GetChat");
	}




	/// <summary>
	/// The sec field of the dateAdded of the last item added; it is 0 until the first reply has
	/// been processed, and every request sends it.
	/// </summary>
	private int lastDateHint = 0;
	private void ClearItems()
	{
		foreach(GuildChatItem item in chatItemList)
		{
			Destroy(item.gameObject);
		}
		chatItemList.Clear();
	}

	private void MakeRequest()
	{
		MakeRequest(string.Empty);
	}
	/// <summary>
	/// An empty message is used for plain polling. The last argument is a version tag made of "v",
	/// the build version, a dash and the first character of the server mode's name.
	/// </summary>
	private void MakeRequest(string message)
	{
		string type = "alliance";
		string source = ClientManager.client.userData.alliance.id;
		ClientManager.client.Send(new FeedRequest(type, 
		                                          source,
		                                          message, 
		                                          ClientManager.client.userData.resources.xpStatus.currentLevel.id, 
		                                          lastDateHint,
		                                          "v" + GameSettings.instance.buildSettings.version + "-" + ClientManager.client.serverMode.ToString().Substring(0, 1)
		                                          ), OnFeedRequestComplete);
	}
	/// <summary>
	/// Text still equal to the placeholder set in Init counts as no message. The send button stays
	/// hidden until OnFeedRequestComplete shows it again, which happens whether or not the request
	/// failed.
	/// </summary>
	private void SendChat()
	{
		if(messageText.GetText() == "YOUR MESSAGE")
			return;
		sendButton.gameObject.SetActive(false);
		MakeRequest(messageText.GetText());
		messageText.SetText(string.Empty);
	}

	/// <summary>
	/// Unity's overloaded equality makes a destroyed panel compare equal to null, so a reply that
	/// arrives after destruction is ignored. The returned list is reversed before items are added,
	/// and that same reversed list is appended to chatHistories.
	/// </summary>
	private void OnFeedRequestComplete(FeedRequest req, AuthWWW.Result res)
	{
		if(this == null)
			return;

		loadingLabel.gameObject.SetActive(false);
		sendButton.gameObject.SetActive(true);

		Debug.Log("---res:" + res.json);
		if(res.error == null)
		{
			List<ChatFeedItem> feed = res.json.GetList<ChatFeedItem>("feed", FeedItem.factorys);
			feed.Reverse();
			feed.ForEach(obj=>{
				AddChatItem(obj);
			});
			PostAddChatItem();

			chatHistories.AddRange(feed);
		}
	}
	private void PopulateChatHistory()
	{
		if(chatHistories.Count > 0)
		{
			foreach(ChatFeedItem feedItem in chatHistories)
			{
				AddChatItem(feedItem);
			}
			PostAddChatItem();
		}
		else
		{
			MakeRequest();
		}
	}
	/// <summary>
	/// Consecutive entries from the same user are merged into the previous bubble through AddText
	/// instead of creating a new item. A first item goes at y -4.3. Each later one sits below the
	/// previous item by its height plus 1.2: a last item at -4.3 with myHeight 5 puts the next at
	/// -10.5.
	/// </summary>
	private void AddChatItem(ChatFeedItem chatFeedItem)
	{
		GuildChatItem lastItem = null;

		if(chatItemList.Count > 0)
		{
			lastItem = chatItemList[chatItemList.Count-1];
		}

		GuildChatItem curItem = null;

		Vector3 curPos = new Vector3(0, -4f, 0);
		if(lastItem != null && lastItem.chatFeedItem.user == chatFeedItem.user)
		{
			lastItem.AddText(chatFeedItem);
			curItem = lastItem;
		}
		else
		{
			GameObject item = Instantiate(chatItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			item.transform.parent = itemContainer.transform;
			curPos = new Vector3(0, -4.3f, 0);

			if(lastItem != null)
			{
				curPos.y = lastItem.transform.localPosition.y - ((lastItem.myHeight) + 1.2f);
			}
			item.transform.localPosition = curPos;
			item.transform.localScale = Vector3.one;

			// Prefab children are moved onto the container's layer so the scrolling camera renders
			// them.
			foreach(Transform child in item.gameObject.GetComponentsInChildren<Transform>(true))
				child.gameObject.layer = itemContainer.layer;

			GuildChatItem newItem = item.GetComponent<GuildChatItem>();
			newItem.Init(chatFeedItem);
			
			chatItemList.Add(newItem);
			curItem = newItem;
		}
		lastDateHint = chatFeedItem.dateAdded.sec;
	}
	
	private int refreshCount = 0;
	/// <summary>
	/// Points the scrolling camera's anchors at this scroll area and sets the extent 10 units below
	/// the last item's bottom edge: a last item at -10.5 with height 3 gives -10 + (-14.7) = -24.7.
	/// The view jumps to the end on the first call, or later when the target's y is above
	/// -newTargetY - 75 (here -50.3).
	/// </summary>
	private void PostAddChatItem()
	{
		if(chatItemList.Count == 0)
			return;
		
		parentWindow.uiScrollingCamera.GetComponent<NormalisedViewCamera>().topLeftAnchor = scrollArea.boundsAnchorTL;
		parentWindow.uiScrollingCamera.GetComponent<NormalisedViewCamera>().bottomRightAnchor = scrollArea.boundsAnchorBR;
		
		GuildChatItem lastItem = chatItemList[chatItemList.Count-1];
		float newTargetY = -10f + (lastItem.transform.localPosition.y - (lastItem.myHeight + 1.2f));

		scrollArea.PostPopulateY(newTargetY, false);
		if(refreshCount == 0 || scrollArea.target.transform.localPosition.y > -newTargetY-75f)
			scrollArea.ScrollToVertical();
		refreshCount ++;
	}
	/// <summary>
	/// Polls every 10 seconds until stopped by name, which is why Start and Stop use the string
	/// form.
	/// </summary>
	IEnumerator GetChat()
	{
		while(true)
		{
			yield return new WaitForSeconds(10f);
			MakeRequest();
		}
	}
	public override void Init(Window2 parentWindow)
	{
		base.Init (parentWindow);

		// GetComponentsInChildren includes the scroll area itself, so its own layer is saved first
		// and restored after all descendants move to the scrolling layer.
		int scrollLayer = scrollArea.gameObject.layer;
		itemContainer.layer = parentWindow.GetScrollingLayer();
		foreach(Transform child in scrollArea.gameObject.GetComponentsInChildren<Transform>(true))
			child.gameObject.layer = itemContainer.layer;
		scrollArea.gameObject.layer = scrollLayer;


		messageText.SetText("YOUR MESSAGE", true);


		// Accounts that are not full accounts see the terms view until AgreeTerms stores the flag.
		if(!ClientManager.client.isFullAccount && PlayerPrefs.GetInt("agreeChatTerms", 0) == 0)
		{
			termsInfo.SetActive(true);
			chatInfo.SetActive(false);

		}
		else
		{
			termsInfo.SetActive(false);
			chatInfo.SetActive(true);
		}

		StartCoroutine("GetChat");
	}
	/// <summary>
	/// Stops polling and records the latest alliance feed id as read.
	/// </summary>
	public void CustomClose()
	{
		StopCoroutine("GetChat");
		ClientManager.client.SetLastReadAllianceFeedId(ClientManager.client.latestAllianceFeedId);
	}
}
