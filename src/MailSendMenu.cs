/*
 * Compose window for a new mail or a reply, with one attached item at most. A reply pre-fills the
 * recipient with the original sender and disables the recipient input. Send hands a
 * SendMailRequest to a TinyMessageMenu overlay, which reports back to OnSentMail. On success the
 * attached item is taken out of the local inventory and the window closes; on failure the server's
 * message is shown. Attaching goes through an inventory overlay whose choice arrives in
 * OnAttachItem, and detaching from the slot clears it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class MailSendMenuParams : Window2Params {
	public Mail replyMail = null;
}

public class MailSendMenu : Window2 {
	
	public InputElement closeButton;
	public InputElement sendButton;
	public InputElement attachButton;
	public TextInputElement toText;
	public TextInputElement messageText;
	public ItemSlotsHorizontal itemSlots;
	/// <summary>
	/// Null when nothing is attached; SendMail passes it as it is.
	/// </summary>
	private ItemDef attachedItemDef;
	
	protected override void Enable() {
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
		sendButton.inputAction += HandleinputAction;
		attachButton.inputAction += HandleinputAction;
	}
	
	protected override void Disable() {
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
		sendButton.inputAction -= HandleinputAction;
		attachButton.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if(action != InputElement.InputAction.CLICK){
			return;
		}
		if(element == this.closeButton) {
			CloseSelf();
		}else if(element == this.sendButton) {
			this.SendMail();
		}else if(element == this.attachButton) {
			this.AttachItem();
		}
	}

	private void SendMail() {
		List<FreezerRequest> requests = new List<FreezerRequest>();
		requests.Add( new SendMailRequest(toText.GetText(), messageText.GetText(), attachedItemDef) );
		TinyMessageMenuParams t = new TinyMessageMenuParams();
		t.message = "SENDING";
		t.requests = requests;
		// The overlay runs the requests and then calls back with the server result.
		t.resolveFunc = this.OnSentMail;
		t.successMessage = "Sent!";
		WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(t);
	}

	private void OnSentMail(JSONWrapper json, bool success, string message) {
		if(success) {
			if(attachedItemDef != null) {
				// Items with a non-negative inventoryId are removed by entry; any others are
				// reduced by item id and the attached amount.
				if(attachedItemDef.inventoryId >= 0) {
					ClientManager.client.userData.inventory.RemoveItem(attachedItemDef);
				}else {
					ClientManager.client.userData.inventory.RemoveAmountOfItem(attachedItemDef.itemId, attachedItemDef.amount);
				}
			}
			CloseSelf();
		}else {
			AlertMenuParams a = new AlertMenuParams();
			a.title = "OOPS";
			a.message = message;
			a.but1Text = "OK";
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(a);
			// The window stays open with its text and attachment, so the player can send again.
			this.sendButton.gameObject.SetActive(true);
		}
	}

	private void AttachItem() {
		AttachItemInventoryMenuParams a = new AttachItemInventoryMenuParams();
		a.onAttach = OnAttachItem;
		WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AttachItemInventoryMenu>(a);
	}

	private void OnAttachItem(ItemDef itemDef) {
		attachedItemDef = itemDef;
		// A null choice clears the attachment but leaves the attach button and the slot display
		// unchanged.
		if(itemDef != null){
			if(itemDef.GetInfo().stack <= 1 || ClientManager.client.userData.inventory.GetAmountOfItem(itemDef.itemId) <= 1) {
				this.attachButton.gameObject.SetActive(false);
				this.itemSlots.Init(new List<ItemDef>(){itemDef}, ItemDefMenu.Mode.DETACH, this.OnUpdateItem);
			}else {
				this.attachButton.gameObject.SetActive(false);
				this.itemSlots.Init(new List<ItemDef>(){itemDef}, ItemDefMenu.Mode.DETACH, this.OnUpdateItem);
			}
		}
	}

	private void OnAttachNewStackedItemDef(ItemDef itemDef) {
	}

	private void OnUpdateItem(ItemDefMenu.Action action, ItemDef itemDef) {
		// Detaching restores the attach button and empties the slots, so another item can be
		// chosen.
		if(action == ItemDefMenu.Action.DETACH) {
			attachedItemDef = null;
			this.attachButton.gameObject.SetActive(true);
			this.itemSlots.Init(new List<ItemDef>());
		}
	}
	
	protected override IEnumerator ProcessOpen(Window2Params parameters) {
		MailSendMenuParams param = parameters as MailSendMenuParams;
		if(param.replyMail != null) {
			toText.SetText(param.replyMail.fromId, true);
			// A reply's recipient is fixed to the original sender.
			toText.input.enabled = false;
		}else {
			toText.SetText("TO", true);
		}
		messageText.SetText("MESSAGE", true);
		this.itemSlots.Init(new List<ItemDef>());
		this.OnOpenComplete();
		yield break;
	}

}
