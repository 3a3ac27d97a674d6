/*
 * Runs a chat window that polls a server feed every ten seconds and draws the messages as stacked
 * bubbles in a scroll area. ProcessOpen moves the scroll content onto the scrolling layer and
 * starts the poll coroutine. MakeRequest sends a FeedRequest carrying the current room, any
 * message text, the user's attack rank, the last seen date and a build tag. OnFeedRequestComplete
 * turns the reply into bubbles through AddChatItem, rescrolls through PostAddChatItem and appends
 * the items to a per-room history. lastDateHint and chatItemList are shared by these steps and are
 * updated as each item is added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class AllianceMenuParams : Window2Params
{
	public string roomType;
}

public class AllianceMenu : Window2 
{
	public InputElement closeButton;
	public InputElement sendButton;
	public TextInputElement messageText;
	public AllianceMenuParams param;
	public GameObject itemContainer;
	public ScrollArea scrollArea;
	public GameObject chatItemPrefab;
	
	public AllianceTabManager tabManager;
	public List<AllianceTabItem> chatTabs;

	/// <summary>
	/// Holds dateAdded.sec of the last item drawn; it is sent with every request.
	/// </summary>
	private int lastDateHint;
	/// <summary>
	/// Bubbles in display order. The last entry is the lowest one and is used both for placing the
	/// next bubble and for merging into it.
	/// </summary>
	private List<ChatItem> chatItemList = new List<ChatItem>();
	/// <summary>
	/// Feed items received so far, keyed by the room type's enum name.
	/// </summary>
	private Dictionary<string, List<ChatFeedItem>> chatHistories = new Dictionary<string, List<ChatFeedItem>>();
	private ChatRoomType currentChatRoomType = ChatRoomType.ALLIANCE;	

	protected override void Enable() 
	{
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
		sendButton.inputAction += HandleinputAction;

		tabManager.onSelectTab += OnSelectTab;
	}

	protected override void Disable() 
	{
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
		sendButton.inputAction -= HandleinputAction;

		tabManager.onSelectTab -= OnSelectTab;
	}

	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// Cancels camera inputs for every action on the subscribed elements, before the DOWN
		// check.
		GlobalCameraInputHandler.CancelAllInputs();
		if (action == InputElement.InputAction.DOWN)
		{
			if (element == closeButton)
			{		
				CloseSelf();
			}
			else if (element == sendButton)
			{
				SendChat();
            }
		}
	}

	private void OnSelectTab(AllianceTabItem.Type type)
	{
	}

	private void ClearItems()
	{
		foreach(ChatItem item in chatItemList)
		{
			GameObject.Destroy(item.gameObject);
		}
		chatItemList.Clear();
	}

	private void MakeRequest()
	{
		MakeRequest(string.Empty);
	}

	private void MakeRequest(string message)
	{	
		// ALLIANCE and REGION keep roomId "global" and change only roomType. Any other room sends
		// roomType "global" with the enum name as roomId, so WORLD gives ("global", "WORLD").
		string roomType = "global";
		string roomId = "global";
		
		if (currentChatRoomType == ChatRoomType.ALLIANCE)
		{
			roomType = "alliance";
		}
		else if (currentChatRoomType == ChatRoomType.REGION)
		{
			roomType = "region";
        }
		else
		{
			roomId = currentChatRoomType.ToString();
		}
		
		// The build tag is "v", then the version, then "-", then the first letter of the server
		// mode's name.
		ClientManager.client.Send(new FeedRequest(roomType, roomId, message, ClientManager.client.userData.stats.attackRank.amount, lastDateHint, "v" + GameSettings.instance.buildSettings.version + "-" + ClientManager.client.serverMode.ToString().Substring(0,1)), OnFeedRequestComplete);
	}

	private void SendChat()
	{
		// The send button stays hidden until a feed reply arrives. OnFeedRequestComplete shows it
		// again whether or not the request failed.
		sendButton.gameObject.SetActive(false);		
		MakeRequest(messageText.GetText());
		messageText.SetText(string.Empty);
	}

	private void OnFeedRequestComplete(FeedRequest req, AuthWWW.Result res)
	{
		sendButton.gameObject.SetActive(true);

		if (res.error == null)
		{
			List<ChatFeedItem> newChatItemList = res.json.GetList<ChatFeedItem>("feed", FeedItem.factorys);

			// Items are drawn in reversed reply order. The last one drawn, which sets
			// lastDateHint, is therefore the first item of the reply.
			newChatItemList.Reverse();
			
			newChatItemList.ForEach(delegate(ChatFeedItem obj)
		    {
				AddChatItem(obj);
			});

			PostAddChatItem();

			// A room seen for the first time gets a new list stored under its name; later replies
			// append to that same list.
			List<ChatFeedItem> chatHistory = new List<ChatFeedItem>();
			if (chatHistories.ContainsKey(currentChatRoomType.ToString()))
			{
				chatHistory = chatHistories[currentChatRoomType.ToString()];
			}
			else
			{
				chatHistories.Add(currentChatRoomType.ToString(), chatHistory);
			}

			chatHistory.AddRange(newChatItemList);
		}
	}	

	private void PopulateChatHistory()
	{
		if (chatHistories.ContainsKey(currentChatRoomType.ToString()))
		{
			List<ChatFeedItem> chatFeedHistory = chatHistories[currentChatRoomType.ToString()];
			foreach (ChatFeedItem item in chatFeedHistory)
			{
				AddChatItem(item);
			}
			PostAddChatItem();
		}		
		else
		{
			MakeRequest();
        }
	}
	
	private void AddChatItem(ChatFeedItem chatFeedItem)
	{
		ChatItem lastFadeItemHistory = null;
		ChatItem newItem = null;
		Vector3 pos = new Vector3(0, -4f, 0);
		if (chatItemList.Count > 0)
		{
			lastFadeItemHistory = chatItemList[chatItemList.Count - 1];
		}
		
		// Consecutive items from the same user are added to the last bubble instead of creating a
		// new row.
		if (lastFadeItemHistory != null && lastFadeItemHistory.chatFeedItem.user == chatFeedItem.user)
		{
			lastFadeItemHistory.AddText(chatFeedItem);	
			newItem = lastFadeItemHistory;
		}
		else
		{
			GameObject instance = Instantiate(chatItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			instance.transform.parent = this.itemContainer.transform;
			
			pos = new Vector3(0, -4, 0);
			if (lastFadeItemHistory != null)
			{
				// Each new bubble sits 1.2 units below the previous one. A bubble at y -4 with
				// height 10 puts the next at -15.2; the very first bubble sits at -4.
				pos.y = lastFadeItemHistory.transform.localPosition.y - (lastFadeItemHistory.myHeight + 1.2f);
			}
			
			instance.transform.localPosition = pos;
			instance.transform.localScale = Vector3.one;
			
			// Force layer of children over.
			foreach (Transform child in instance.gameObject.GetComponentsInChildren<Transform>(true))
			{
				child.gameObject.layer = itemContainer.layer;
			}
			
			ChatItem chatItem = instance.GetComponent<ChatItem>();
			chatItem.Init(chatFeedItem);	
			chatItemList.Add(chatItem);
			newItem = chatItem;
		}		

		lastDateHint = chatFeedItem.dateAdded.sec;
	}

	private void PostAddChatItem()
	{
		if (chatItemList.Count == 0) return;

		ChatItem lastFadeItemHistory = chatItemList[chatItemList.Count - 1];
		// The content extent is the last bubble's bottom edge plus a 60 unit margin. A last bubble
		// at -15.2 with height 8 gives -60 + (-24.4) = -84.4.
		float containerY = -60 + (lastFadeItemHistory.transform.localPosition.y - (lastFadeItemHistory.myHeight + 1.2f));
		scrollArea.PostPopulateY(containerY);
		scrollArea.ScrollToVertical();
	}
	
	private IEnumerator GetChat()
	{
		while (true)
		{
			// The wait comes before each request, so the first poll happens ten seconds after
			// opening. The loop ends only when the coroutine stops, as it does when this object is
			// destroyed or deactivated.
			yield return new WaitForSeconds(10.0f);
			MakeRequest();
		}
	}	

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		OnOpenComplete();

		// GetComponentsInChildren includes the scroll area's own transform. Its layer is saved
		// here and restored after the loop, so only its descendants move to the scrolling layer.
		int tempScrollLayer = scrollArea.gameObject.layer;
		itemContainer.layer = this.GetScrollingLayer();
		foreach (Transform trans in scrollArea.gameObject.GetComponentsInChildren<Transform>(true))
		{
			trans.gameObject.layer = itemContainer.layer;
		}
		scrollArea.gameObject.layer = tempScrollLayer;
		
		List<ChatRoomType> chatRoomList = new List<ChatRoomType>();
		chatRoomList.Add(ChatRoomType.WORLD);
		tabManager.SelectTabByType(AllianceTabItem.Type.INFO);

		StartCoroutine(GetChat());

		yield break;
	}
	
}
