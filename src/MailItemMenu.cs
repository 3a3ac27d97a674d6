/*
 * Shows one mail with its subject, message, age, sender, unclaimed item attachments and first
 * unclaimed troop. When an item or troop is claimed, its index in the mail's items or troops list
 * is appended to itemDecisions or troopDecisions. The mail is then saved to the cache and sent
 * with UpdateMailRequest, and both this window and the MailMenu list are redrawn. Archiving
 * compares attachment counts with decision counts and asks for confirmation while any remain
 * undecided. The confirmed path deletes the mail from the cache, sends ArchiveMailRequest and
 * refreshes MailMenu before closing; both paths expect a MailMenu window to be found.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class MailItemMenuParams : Window2Params {
	public Mail mailItem;
}

public class MailItemMenu : Window2 {

	public InputElement closeButton;
	public InputElement archiveButton;
	public InputElement replyButton;
	public tk2dTextMesh subjectLabel;
	public tk2dTextMesh messageLabel;
	public tk2dTextMesh dateLabel;
	public tk2dTextMesh fromLabel;
	public ItemSlotsHorizontal itemIcons;
	public UnitIndIcon unitIndIcon;
	public GeekSprite icon;

	private MailItemMenuParams param;

	protected override void Enable() {
		background.inputAction += HandleinputAction;
		closeButton.inputAction += HandleinputAction;
		archiveButton.inputAction += HandleinputAction;
		replyButton.inputAction += HandleinputAction;
	}
	
	protected override void Disable() {
		background.inputAction -= HandleinputAction;
		closeButton.inputAction -= HandleinputAction;
		archiveButton.inputAction -= HandleinputAction;
		replyButton.inputAction -= HandleinputAction;
	}
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if(action != InputElement.InputAction.CLICK){
			return;
		}
		if(element == this.closeButton) {
			CloseSelf();
		}else if(element == this.replyButton) {
			MailSendMenuParams mParams = new MailSendMenuParams();
			mParams.replyMail = param.mailItem;
			// Opens the compose window on top of this one with this mail as the reply target; this
			// window stays open.
			WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindow<MailSendMenu>(mParams);
		}else if(element == this.archiveButton) {
			Archive(false);
		}
	}

	/// <summary>
	/// isIgnoreItemCheck is true only when called back from a confirmation alert, so a confirmed
	/// delete skips both the item check and the troop check.
	/// </summary>
	private void Archive(bool isIgnoreItemCheck) {
		// A count gap means something is still undecided, for example 3 items with 2 decisions.
		// Items are tested before troops, so only one alert shows at a time.
		if(param.mailItem.items.Count > param.mailItem.itemDecisions.Count && !isIgnoreItemCheck) {
			AlertMenuParams aParams = new AlertMenuParams();
			aParams.title = "HOLD UP";
			aParams.message = "You have unclaimed items in this mail. Delete anyway?";
			aParams.but1Func = delegate () {
				Archive(true);
			};
			aParams.but1Text = "YES";
			aParams.but1Colour = Color.green;
			aParams.but2Text = "NO";
			aParams.but2Colour = Color.white;
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(aParams);
		}else if(param.mailItem.troops.Count > param.mailItem.troopDecisions.Count && !isIgnoreItemCheck) {
			AlertMenuParams aParams = new AlertMenuParams();
			aParams.title = "HOLD UP";
			aParams.message = "You have unclaimed troops in this mail. Delete anyway?";
			aParams.but1Func = delegate () {
				Archive(true);
			};
			aParams.but1Text = "YES";
			aParams.but1Colour = Color.green;
			aParams.but2Text = "NO";
			aParams.but2Colour = Color.white;
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(aParams);
		}else {
			CacheManager.DeleteMail(param.mailItem);
			ClientManager.client.Send( new ArchiveMailRequest(param.mailItem._id) );

			WindowManager2.GetInstance().FindWindow<MailMenu>().Refresh();
			this.CloseSelf();
		}
	}

	private void Refresh() {
		this.subjectLabel.text = param.mailItem.subject;
		this.subjectLabel.Commit();
		this.messageLabel.text = param.mailItem.message;
		this.messageLabel.Commit();
		// SecondsUntil gives a negative value for a past date; negating and rounding turns, for
		// example, -7200.4 into 7200 before it is formatted and suffixed.
		this.dateLabel.text = Mathf.RoundToInt(-ClientManager.client.SecondsUntil(param.mailItem.dateAdded)).FormatTimeLeft() + " AGO";
		this.dateLabel.Commit();
		this.fromLabel.text = param.mailItem.fromId.ToUpper();
		this.fromLabel.Commit();

		List<ItemDef> itemDefs = new List<ItemDef>(param.mailItem.items);
		// Walks from the end so that removing an index does not shift the lower indices still to
		// be checked, which keeps them aligned with the recorded decisions.
		for(int i=itemDefs.Count; i>=0; i--)	{
			if(param.mailItem.itemDecisions.Contains(i)){
				itemDefs.RemoveAt(i);
			}
		}
		// OnItemDealtWith is called back for each item the player acts on.
		this.itemIcons.Init(itemDefs, ItemDefMenu.Mode.NEW_USE, OnItemDealtWith);

		List<UnitIndDef> unitIndDefs = new List<UnitIndDef>(param.mailItem.troops);
		for(int i=unitIndDefs.Count; i>=0; i--)	{
			if(param.mailItem.troopDecisions.Contains(i)){
				unitIndDefs.RemoveAt(i);
			}
		}
		// Only the first undecided troop is shown; once it is dealt with, Refresh shows the next
		// one.
		if(unitIndDefs.Count > 0){
			this.unitIndIcon.Init(unitIndDefs[0], UnitIndIcon.Mode.NEW, 1f, OnTroopDealtWith);
			this.unitIndIcon.gameObject.SetActive(true);
		}else{
			this.unitIndIcon.gameObject.SetActive(false);
		}
	}
	
	protected override IEnumerator ProcessOpen(Window2Params parameters) {
		param = parameters as MailItemMenuParams;
		Refresh();
		this.OnOpenComplete();
		yield break;
	}

	private void OnItemDealtWith(ItemDefMenu.Action action, ItemDef itemDef) {
		Debug.Log("MailItemMenu.OnItemDealtWith - action:" + action + ", itemDef.info:" + itemDef.GetInfo().name);
		// Decision entries are positions in the full items list, not in the filtered list on
		// screen, which is why Refresh filters a copy by index.
		this.param.mailItem.itemDecisions.Add(this.param.mailItem.items.IndexOf(itemDef));
		CacheManager.SaveMail(this.param.mailItem);
		ClientManager.client.Send( new UpdateMailRequest(this.param.mailItem) );
		this.Refresh();
		WindowManager2.GetInstance().FindWindow<MailMenu>().Refresh();
	}

	private void OnTroopDealtWith(UnitIndDefSmallMenu.Action action, UnitIndDef unitDef) {
		Debug.Log("MailItemMenu.OnTroopDealtWith - itemDef.info:" + unitDef.name);
		this.param.mailItem.troopDecisions.Add(this.param.mailItem.troops.IndexOf(unitDef));
		CacheManager.SaveMail(this.param.mailItem);
		ClientManager.client.Send( new UpdateMailRequest(this.param.mailItem) );
		this.Refresh();
		WindowManager2.GetInstance().FindWindow<MailMenu>().Refresh();
	}

}
