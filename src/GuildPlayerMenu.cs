/*
 * Window for a player's own guild, with info, members, chat and options tabs. Choosing a tab
 * closes every panel and opens only the chosen one. After opening, a coroutine refreshes the open
 * info, members or options panel once a second until the window closes.
 */
using UnityEngine;
using System.Collections;

public class GuildPlayerMenu : Window2 {
	public GuildPlayerTabManager tabManager;
	public GuildPlayerInfoPanel infoPanel;
	public GuildPlayerMembersPanel membersPanel;
	public GuildPlayerChatPanel chatPanel;
	public GuildPlayerOptionsPanel optionsPanel;

	public InputElement closeButton;
	
	public GuildPlayerMenu() {
	}
	
	protected override void Enable() {
		base.Enable();
		tabManager.onSelectTab += OnSelectTab;
		background.inputAction += HandleinputAction;
		
		closeButton.inputAction += HandleinputAction;
	}
	
	protected override void Disable() {
		base.Disable();
		tabManager.onSelectTab -= OnSelectTab;
		background.inputAction -= HandleinputAction;
		
		closeButton.inputAction -= HandleinputAction;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input) {
		if (GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element) {
			return;
		}
		
		if (action == InputElement.InputAction.CLICK) {
			if (element == closeButton) {
				CloseSelf();
			}
		}
	}

	private void OnSelectTab(GuildPlayerTabItem.Type type) {
		infoPanel.Close();
		membersPanel.Close();
		// The chat panel gets CustomClose before its normal Close.
		chatPanel.CustomClose();
		chatPanel.Close();
		optionsPanel.Close();

		switch (type) {
		case GuildPlayerTabItem.Type.INFO:
			infoPanel.Open();
			break;
		case GuildPlayerTabItem.Type.MEMBERS:
			membersPanel.Open();
			break;
		case GuildPlayerTabItem.Type.CHAT:
			chatPanel.Open();
			break;
		case GuildPlayerTabItem.Type.OPTIONS:
			optionsPanel.Open();
			break;
		}
	}

	protected override IEnumerator ProcessClose()
	{
		// The coroutine is stopped by name, which in Unity only works because ProcessOpen started
		// it with the string overload.
		StopCoroutine("CheckUpdates");
		return base.ProcessClose();
	}
	
	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		InitPanels();
		// Runs after InitPanels, so the first refresh finds the INFO panel already open.
		StartCoroutine("CheckUpdates");

		return base.ProcessOpen(parameters);
	}

	protected void InitPanels() {
		infoPanel.Init(this);
		membersPanel.Init(this);
		chatPanel.Init(this);
		optionsPanel.Init(this);

		tabManager.SelectTabByType(GuildPlayerTabItem.Type.INFO);
		OnSelectTab(GuildPlayerTabItem.Type.INFO);
	}

	private IEnumerator CheckUpdates() {
		while (true) {
			// Only the first open panel in this order is refreshed each tick; the chat panel is
			// never refreshed here.
			if (infoPanel.isOpen) {
				infoPanel.RefreshDisplay();
			} else if (membersPanel.isOpen) {
				membersPanel.RefreshDisplay();
			} else if (optionsPanel.isOpen) {
				optionsPanel.RefreshDisplay();
			}

			// The loop never ends on its own and relies on ProcessClose to stop it.
			yield return new WaitForSeconds(1f);
		}
	}

}
