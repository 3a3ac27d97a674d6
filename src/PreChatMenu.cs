/*
 * Shows a menu whose buttons lead to chat, the feedback window or two external web pages, with a
 * marker that shows when there are unread feed items. Enable and Disable attach and detach one
 * shared handler on every button and on the background, and the handler picks an action by which
 * element fired. ProcessOpen refreshes the marker before it reports the open as complete.
 */
using UnityEngine;

public class PreChatMenu : Window2
{
	public InputElement closeButton;
	public InputElement chatButton;
	public InputElement feedbackButton;
	public GameObject chatNotification;
	public InputElement forumButton;
	public InputElement twitterButton;

	/// <summary>
	/// Each subscription here has a matching removal in Disable. A button added only here would get
	/// a second handler each time the window is enabled again. A button added only in Disable would
	/// never respond.
	/// </summary>
	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
		chatButton.inputAction += HandleinputAction;
		feedbackButton.inputAction += HandleinputAction;
		forumButton.inputAction += HandleinputAction;
		twitterButton.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
		chatButton.inputAction -= HandleinputAction;
		feedbackButton.inputAction -= HandleinputAction;
		forumButton.inputAction -= HandleinputAction;
		twitterButton.inputAction -= HandleinputAction;
	}
	
	void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		// Only releases act. The background is subscribed but matches no branch, so tapping it
		// does nothing.
		if(action == InputElement.InputAction.RELEASE){
			if(element == closeButton){
				CloseSelf();
			}
			else if(element == chatButton){
				WindowManager2.GetInstance().OpenChat();
			}
			else if(element == feedbackButton)
			{
				WindowManager2.GetInstance().OpenWindow<FeedbackMenu>();
			}
			else if(element == forumButton){
				Application.OpenURL("http://forum.example/ucp.php?mode=register");
			}
			else if(element == twitterButton){
				Application.OpenURL("http://twitter.com/examplegame");
			}
		}
	}
	
	void Refresh()
	{
		// The marker shows whenever the two feed ids differ, for example last read 4 and latest 5.
		chatNotification.gameObject.SetActive( Client.ClientManager.client.lastReadBetaFeedId != Client.ClientManager.client.latestBetaFeedId);
	}
	
	override protected System.Collections.IEnumerator ProcessOpen (Window2Params parameters)
	{
		Refresh();
		OnOpenComplete();
		yield break;
	}

}
