/*
 * Shows one guild member's name and lets the viewer remove that member from the guild after
 * confirming. Opening stores the parameters and fills the name label. Enabling subscribes the
 * background and buttons to one shared input handler, and disabling removes those subscriptions. A
 * click on the kick button opens a yes/no alert. Its yes action sends a kick request through a
 * small message overlay, whose result either closes a window or shows the returned error.
 */
using UnityEngine;
using System.Collections;
using Client;
using Client.Data;

public class GuildMemberInfoMenu : Window2 {
	public tk2dTextMesh nameLabel;

	public InputElement kickButton;
	public InputElement rankUpButton;
	public InputElement rankDownButton;
	public InputElement saveButton;

	public InputElement closeButton;

	private GuildMemberInfoMenuParams param;
	
	public GuildMemberInfoMenu() {
	}
	
	protected override void Enable() {
		base.Enable();
		background.inputAction += HandleinputAction;

		closeButton.inputAction += HandleinputAction;
		kickButton.inputAction += HandleinputAction;
		rankUpButton.inputAction += HandleinputAction;
		rankDownButton.inputAction += HandleinputAction;
		saveButton.inputAction += HandleinputAction;
	}
	
	/// <summary>
	/// Mirrors every subscription made in Enable, so a later Enable does not register the handler a
	/// second time.
	/// </summary>
	protected override void Disable() {
		base.Disable();
		background.inputAction -= HandleinputAction;

		closeButton.inputAction -= HandleinputAction;
		kickButton.inputAction -= HandleinputAction;
		rankUpButton.inputAction -= HandleinputAction;
		rankDownButton.inputAction -= HandleinputAction;
		saveButton.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		// While the hint arrow targets some element, input on any other element is dropped; a null
		// target lets all input through.
		if (GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element) {
			return;
		}
		
		if (action == InputElement.InputAction.CLICK) {
			if (element == closeButton) {
				CloseSelf();
			} else if (element == kickButton) {
				KickFromGuild();
			}
		}
	}

	private void KickFromGuild() {
		WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<AlertMenu>(new AlertMenuParams() {
			title = "REMOVE MEMBER?",
			message = "Are you sure you want to remove " + param.allianceMember.user + " from the Guild?",
			but1Text = "YES", but1Func = DoKickFromGuild,
			but2Text = "NO"
		});
	}

	private void DoKickFromGuild() {
		var reqList = new System.Collections.Generic.List<Client.FreezerRequest>();
		// The member's user string identifies who is removed; the same value is shown in the
		// confirmation text.
		reqList.Add(new Client.KickUserAllianceRequest(param.allianceMember.user));

		WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams() {
			message = "Creating Guild",
			requests = reqList,
			resolveFunc = HandleFetchComplete
		});
	}

	private void HandleFetchComplete(JSONWrapper json, bool success, string message) {
		if (success) {
			WindowManager2.GetInstance().CloseWindow();
		} else {
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams() {
				title = "OOPS",
				message = message,
				but1Text = "OK",
			});
		}
	}

	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		// The `as` cast yields null for any other parameter type, and Refresh would then throw on
		// param.
		param = parameters as GuildMemberInfoMenuParams;

		// The label is filled before the base open routine is returned.
		Refresh();

		return base.ProcessOpen(parameters);
	}

	private void Refresh() {
		nameLabel.text = param.allianceMember.user;
		nameLabel.Commit();
	}
}
