/*
 * Shows a chat window with one feed per room tab, fetching messages from the server and caching
 * them per room. Selecting a tab resets the date hint, destroys the on-screen items, and then
 * either replays that room's cache or requests it. While the window is open, a coroutine polls
 * every ten seconds; sending a message goes through the same request path. Each successful
 * response is reversed and laid out as stacked items, with consecutive lines from one user merged
 * into one item, and appended to the room's cache. The scroll area is then resized and may jump to
 * the bottom.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;

public class ChatMenu : Window2
{
	public InputElement closeButton;
	public InputElement sendButton;
	public TextInputElement messageText;
	public ChatMenuParams param;	
	public GameObject itemContainer;
	public ScrollArea scrollArea;
	public GameObject chatItemPrefab;
	public ChatTabManager tabManager;
	public List<ChatTabItem> chatTabs;
	public tk2dTextMesh loadingLabel;

	/// <summary>
	/// On-screen items in display order. The last entry is the one a new message is merged into or
	/// placed below.
	/// </summary>
	private List<ChatItem> chatItemList = new List<ChatItem>();
	
	/// <summary>
	/// Received feed items per room, keyed by the room type's ToString(), so a revisited tab is
	/// rebuilt without a request.
	/// </summary>
	private Dictionary<string, List<ChatFeedItem>> chatHistories = new Dictionary<string, List<ChatFeedItem>>();

	private ChatRoomType currentChatRoomType;
	/// <summary>
	/// The sec value of the last added item's dateAdded, sent with every request. It is reset to 0
	/// on a tab switch.
	/// </summary>
	private int lastDateHint;
	/// <summary>
	/// Counts PostAddChatItem calls. On the first call the view always scrolls to the bottom.
	/// </summary>
	private int refreshCount = 0;

	// Set up variables and event listeners to ensure the input works and can close
	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;	
		background.inputAction += HandleinputAction;	
		sendButton.inputAction += HandleinputAction;	
		tabManager.onSelectTab += OnSelectTab;
	}
	
	// Release the variables and event listeners, so you don't get any errors
	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
		sendButton.inputAction -= HandleinputAction;	
		tabManager.onSelectTab -= OnSelectTab;
	}

	// handles what happens when you click on handled elements. 
	private void HandleinputAction( InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.DOWN)
		{
			if(element == closeButton)
				CloseSelf();
			else if(element == sendButton)
				SendChat();
		}
	}

	private void OnSelectTab(ChatRoomType chatRoomType)
	{
		SwitchChat(chatRoomType);
	}

	/// <summary>
	/// The room and hint are set before PopulateChatHistory because the request it may make reads
	/// both.
	/// </summary>
	private void SwitchChat(ChatRoomType chatRoomType)
	{
		currentChatRoomType = chatRoomType;
		lastDateHint = 0;

		ClearItems();

		PopulateChatHistory();
	}

	private void ClearItems()
	{
		foreach(ChatItem chatItem in chatItemList)
		{
			GameObject.Destroy(chatItem.gameObject);
		}

		chatItemList.Clear();
	}

	private void MakeRequest()
	{
		MakeRequest(string.Empty);
	}

	/// <summary>
	/// Alliance and region rooms send their own type with channel "global". Any other room sends
	/// type "global" with the room type's name as the channel. The parameterless overload sends an
	/// empty message, which is used for polling and tab loads.
	/// </summary>
	private void MakeRequest(string message)
	{
		string type = "global";
		string channel = "global";
		
		if (currentChatRoomType == ChatRoomType.ALLIANCE)
			type = "alliance";
		else if (currentChatRoomType == ChatRoomType.REGION)
			type = "region";
		else
			channel = currentChatRoomType.ToString();

		// version - environment trimmed to 1st character
		string clientInfo = "v" + GameSettings.instance.buildSettings.version + "-" + ClientManager.client.serverMode.ToString().Substring(0, 1);
		// Every request carries the attack rank amount and lastDateHint, and its response goes to
		// OnFeedRequestComplete.
		FeedRequest req = new FeedRequest(type, channel, message, ClientManager.client.userData.stats.attackRank.amount, lastDateHint, clientInfo);
		ClientManager.client.Send(req, OnFeedRequestComplete);
	}

	private void SendChat()
	{
		// The placeholder set in ProcessOpen is never sent. The send button stays hidden until the
		// response arrives, while the field is cleared at once.
		if(messageText.GetText() == "YOUR MESSAGE") { return; }
		sendButton.gameObject.SetActive(false);
		MakeRequest(messageText.GetText());
		messageText.SetText(string.Empty);
	}

	private void OnFeedRequestComplete(FeedRequest req, AuthWWW.Result res)
	{
		// Unity's overloaded null check, which returns early if this component was destroyed
		// before the response arrived.
		if (this == null)
			return;
		
		loadingLabel.gameObject.SetActive(false);

		sendButton.gameObject.SetActive(true);
		
		// On error nothing is added and the cache is untouched, though the label and button above
		// are still restored.
		if (res.error == null)
		{
			List<ChatFeedItem> chatItems = res.json.GetList<ChatFeedItem>("feed", FeedItem.factorys);
			// Screen and cache both receive the reversed order, so a later replay matches what was
			// shown.
			chatItems.Reverse();
			
			chatItems.ForEach((obj) =>
			              {
				AddChatItem(obj);
			});
			
			PostAddChatItem();

			// Add them to chat history
			List<ChatFeedItem> chatHistoryCollection = new List<ChatFeedItem>();
			// The key uses the room that is current when the response arrives. The entry is
			// created on the first successful response, and later responses append to it.
			if(chatHistories.ContainsKey(currentChatRoomType.ToString()))
			{
				chatHistoryCollection = chatHistories[currentChatRoomType.ToString()];
			}
			else
			{
				chatHistories.Add(currentChatRoomType.ToString(), chatHistoryCollection);
			}
			chatHistoryCollection.AddRange(chatItems);

		}
	}

	/// <summary>
	/// A room with a cache entry, even an empty one, is rebuilt locally. Otherwise a request loads
	/// it.
	/// </summary>
	private void PopulateChatHistory()
	{
		if(chatHistories.ContainsKey(currentChatRoomType.ToString()))
		{
			List<ChatFeedItem> itemList = chatHistories[currentChatRoomType.ToString()];
			foreach(ChatFeedItem chatFeedItem in itemList)
			{
				AddChatItem(chatFeedItem);
			}

			PostAddChatItem();
		}
		else
		{
			MakeRequest();
		}
	}

	/// <summary>
	/// If the last item's user equals this item's user, the text is appended to that item.
	/// Otherwise a new item goes below it at prev.y - (prev.myHeight + 1.2); for example, previous
	/// at -4.3 with height 10 gives -15.5. The first item goes at -4.3.
	/// </summary>
	private void AddChatItem(ChatFeedItem chatFeedItem)
	{
		ChatItem previousChatItem = null;
		ChatItem tempChatItem = null;
		Vector3 pos = new Vector3(0,-4f,0);
	
		if(chatItemList.Count > 0)
		{
			previousChatItem = chatItemList[chatItemList.Count-1];
		}
		
		// Append text if from the same player.
		if(previousChatItem != null && previousChatItem.chatFeedItem.user == chatFeedItem.user)
		{
			previousChatItem.AddText(chatFeedItem);
			tempChatItem = previousChatItem;
		}
		else
		{
			GameObject chatItemGameObject = Instantiate(chatItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			chatItemGameObject.transform.parent = itemContainer.transform;
	
			pos = new Vector3(0,-4.3f,0);
	
			if(previousChatItem != null)
			{
				pos.y = previousChatItem.transform.localPosition.y - (previousChatItem.myHeight + 1.2f);
			}
			
			chatItemGameObject.transform.localPosition = pos;
			chatItemGameObject.transform.localScale = Vector3.one;
			
			// handle changing layers
			foreach(Transform trans in chatItemGameObject.gameObject.GetComponentsInChildren<Transform>(true) ) 
				trans.gameObject.layer = itemContainer.layer; //assign all child objects to this layer
			
			ChatItem chatItem = chatItemGameObject.GetComponent<ChatItem>();
			chatItem.Init(chatFeedItem);
	
			chatItemList.Add(chatItem);
			tempChatItem = chatItem;
		}
		
		// Updated on both the merge path and the new-item path.
		lastDateHint = chatFeedItem.dateAdded.sec;
	}

	private void PostAddChatItem()
	{
		// Scroll to the bottom
		if(chatItemList.Count == 0) {
			return;
		}
		
		ChatItem lastChatItem = chatItemList[chatItemList.Count-1];
		// Ten units below where the next item would start. For example, last item at -15.5 with
		// height 5 gives -10 + (-15.5 - 6.2) = -31.7. After the first refresh, auto-scroll happens
		// only when the target's y exceeds -endVal - 75, which is -43.3 here.
		float endVal = -10 + (lastChatItem.transform.localPosition.y - (lastChatItem.myHeight + 1.2f));
		Debug.Log("endVal:" + endVal + ", scrollArea.y:" + scrollArea.target.transform.localPosition.y);
		scrollArea.PostPopulateY(endVal, false);
			
		if(refreshCount == 0 || scrollArea.target.transform.localPosition.y > (-endVal - 75f))
		{
			scrollArea.ScrollToVertical();
		}

		refreshCount += 1;
	}
	
	/// <summary>
	/// Started and stopped by name in ProcessOpen and ProcessClose. It waits before each poll, so
	/// the first poll comes ten seconds after opening.
	/// </summary>
	IEnumerator GetChat()
	{
		while(true)
		{
			yield return new WaitForSeconds(10f);
			MakeRequest();
		}
	}

	// process the open animation
	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		OnOpenComplete();
		// handle changing layers of scrolling stuff
		
		GameObject go = scrollArea.gameObject;
		// itemContainer is set first so the loop copies its layer, and AddChatItem later applies
		// it to new items. The scroll area's own object keeps its saved layer.
		int tempScrollLayer = go.layer;
		itemContainer.layer = GetScrollingLayer();
		foreach(Transform trans in go.GetComponentsInChildren<Transform>(true) )
			trans.gameObject.layer = itemContainer.layer;
		go.layer = tempScrollLayer;

		// The world tab is always offered, and the alliance tab only for alliance members. Tabs
		// are filled in list order, and extra tab objects are hidden.
		List<ChatRoomType> chatRoomList = new List<ChatRoomType>();
		chatRoomList.Add(ChatRoomType.WORLD);
		if(ClientManager.client.userData.IsInAlliance())
			chatRoomList.Add(ChatRoomType.ALLIANCE);

		for(int i = 0; i < chatTabs.Count; i++)
		{
			ChatTabItem chatTab = chatTabs[i];

			if(i < chatRoomList.Count)
			{
				chatTab.Init(chatRoomList[i]);
				chatTab.gameObject.SetActive(true);
			}
			else
			{
				chatTab.gameObject.SetActive(false);
			}
		}

		tabManager.SelectTabByType(currentChatRoomType);

		// This is the same text that SendChat refuses to send.
		messageText.SetText("YOUR MESSAGE", true);

		StartCoroutine("GetChat");
		
		yield break;
	}

	protected override IEnumerator ProcessClose()
	{
		StopCoroutine("GetChat");
		
		ClientManager.client.SetLastReadBetaFeedId(ClientManager.client.latestBetaFeedId);

		return base.ProcessClose();
	}
}
