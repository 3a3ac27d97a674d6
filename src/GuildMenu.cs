/*
 * Guild browsing window with three panels: list and join, find, and create. One tab manager
 * switches between them; OnSelectTab closes every panel and then opens only the one matching the
 * chosen tab. On open, each panel gets a reference to this window before the LIST tab is selected.
 */
using UnityEngine;
using System.Collections;

public class GuildMenu : Window2 {
	public GuildTabManager tabManager;
	public GuildSelectJoinPanel selectJoinPanel;
	public GuildCreatePanel createPanel;
	public GuildFindPanel findPanel;
	
	public InputElement closeButton;
	
	public GuildMenu() {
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
		// While the hint arrow targets some other input, this click is dropped.
		if (GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element) {
			return;
		}
		
		if (action == InputElement.InputAction.CLICK) {
			if (element == closeButton) {
				CloseSelf();
			}
		}
	}

	private void OnSelectTab(GuildTabItem.Type type) {
		// Closing all three first means at most one panel is open afterwards; a type with no
		// matching case leaves them all closed.
		selectJoinPanel.Close();
		createPanel.Close();
		findPanel.Close();

		switch (type) {
		case GuildTabItem.Type.LIST:
			selectJoinPanel.Open();
			break;
		case GuildTabItem.Type.FIND:
			findPanel.Open();
			break;
		case GuildTabItem.Type.CREATE:
			createPanel.Open();
			break;
		}
	}
	
	protected override IEnumerator ProcessClose()
	{
		StopCoroutine("CheckUpdates");
		// Clears any hint arrow so it does not stay on screen after the window has gone.
		GlobalAssetManager.GetInstance().HideHintArrow();
		return base.ProcessClose();
	}
	
	protected override IEnumerator ProcessOpen(Window2Params parameters)
	{
		InitPanels();
		
		Debug.Log("open finished");
		
		return base.ProcessOpen(parameters);
	}
	
	protected void InitPanels() {
		// Panels are initialised before any of them is opened.
		selectJoinPanel.Init(this);
		createPanel.Init(this);
		findPanel.Init(this);

		// Marks the LIST tab and also opens its panel directly through OnSelectTab.
		tabManager.SelectTabByType(GuildTabItem.Type.LIST);
		OnSelectTab(GuildTabItem.Type.LIST);
	}
}
