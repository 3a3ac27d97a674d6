/*
 * Lists the player's standard mails as rows in a scroll area, newest sequence id first. DrawMail
 * destroys the existing rows and then walks sequence ids downward from the mailbox's current
 * sequenceId, fetching each one from the cache. It skips missing mails, negative sequence ids and
 * other mail types, and stops once 20 rows are built or id 0 has been read. Refresh is public so
 * that other windows, such as the mail item view, can redraw the list after a mail changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class MailMenu : Window2 {

	public InputElement closeButton;
	public InputElement sendButton;
	public GameObject itemPrefab;
	public ScrollArea scrollArea;
	public GameObject itemContainer;
	public tk2dTextMesh emptyLabel;

	private List<MailMenuItem> mailItemList = new List<MailMenuItem>();
	
	protected override void Enable() {
		background.inputAction += HandleinputAction;
		closeButton.inputAction += HandleinputAction;
		sendButton.inputAction += HandleinputAction;
	}
	
	protected override void Disable() {
		background.inputAction -= HandleinputAction;
		closeButton.inputAction -= HandleinputAction;
		sendButton.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if(action != InputElement.InputAction.CLICK){
			return;
		}
		if(element == this.closeButton) {
			CloseSelf();
		}else if(element == this.sendButton) {
			WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindow<MailSendMenu>(new MailSendMenuParams());
		}

	}

	protected override void SetClickEnabled(bool isEnabled) {
		base.SetClickEnabled (isEnabled);
		// Keeps each row's own input in step with the window's, so rows are enabled and disabled
		// together with it.
		mailItemList.ForEach(delegate(MailMenuItem obj) {
			obj.SetEnabled(isEnabled);
		});
	}

	private void DrawMail() {
		float gap = 10f;
		float x = 0f;
		float y = -2f;

		int nItems = 0;
		mailItemList.ForEach(delegate(MailMenuItem obj) {
			Destroy(obj.gameObject);
		});
		mailItemList.Clear();
		int curSeqId = ClientManager.client.User.mailBox.sequenceId;
		// Counts rows built, not ids read, so many skipped ids can be scanned before the limit is
		// reached.
		int max = 20;
		this.itemContainer.layer = this.GetScrollingLayer();
		while(curSeqId >= 0 && max > 0) {
			Mail mail = CacheManager.GetMail(curSeqId);
			Debug.Log("---curSeqId:" + curSeqId + ", item:" + mail);
			if(mail != null) {
				Debug.Log("-----item.sequenceId:" + mail.sequenceId + ", item.type:" + mail.type);
			}
			if(mail != null && mail.sequenceId > -1 && mail.type == Mail.Type.Standard ) {
				Debug.Log("yeah!");
				GameObject g = Instantiate(this.itemPrefab) as GameObject;
				g.transform.parent = this.itemContainer.transform;
				g.transform.localPosition = new Vector3(x, y, 0);
				g.transform.localScale = Vector3.one;
				MailMenuItem mailMenuItem = g.GetComponent<MailMenuItem>();
				mailMenuItem.Init(mail);
				// Rows stack downward 10 units apart from y = -2: three mails sit at -2, -12 and
				// -22, leaving y at -32 for PostPopulateY.
				y -= gap;

				// Every transform in the row, including inactive children, takes the scrolling
				// layer set on the container.
				foreach(Transform t in g.GetComponentsInChildren<Transform>(true)) {
					t.gameObject.layer = this.itemContainer.layer;
				}
				this.mailItemList.Add(mailMenuItem);
				max--;
				curSeqId--;
				nItems++;
				
			}else {
				curSeqId--;
			}
		}
		Debug.Log("---mailItemList.Count:" + mailItemList.Count);
		this.emptyLabel.gameObject.SetActive(nItems == 0);
		scrollArea.PostPopulateY(y);
	}
	
	protected override IEnumerator ProcessOpen(Window2Params parameters) {
		DrawMail();
		this.OnOpenComplete();
		yield break;
	}

	public void Refresh() {
		DrawMail();
	}

}
