/*
 * Market window with one tab manager and three panels: crystal, items and gift code. ProcessOpen
 * initialises every panel and picks a starting tab from the params' hint type or source. It also
 * starts a coroutine that refreshes whichever panels are active once a second, until ProcessClose
 * stops it. OnSelectTab hides all three panels and opens only the one matching the tab.
 */
using UnityEngine;
using System.Collections;

public class MarketMenuParams : Window2Params {
	public HintArrow.Type hintType;
	/// <summary>
	/// Compared with "Loadout" and "Crystal" in ProcessOpen; any other value, including the empty
	/// default, opens the usables tab unless a hint type matches first.
	/// </summary>
	public string source = string.Empty;
}

public class MarketMenu : Window2 {
	public InputElement closeButton;
	
	public MarketTabManager tabManager;
	public MarketCrystalPanel crystalPanel;
	public MarketItemsPanel itemsPanel;
	public MarketGiftCodePanel giftCodePanel;
	
	private MarketMenuParams param;
	
	#region Unity lifecycle
	
	protected override void Enable () {
		base.Enable();
		
		background.inputAction += new InputElement.OnInputAction(HandleinputAction);
		closeButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
		
		tabManager.onSelectTab += OnSelectTab;
	}
	
	protected override void Disable () {
		base.Disable();
		background.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		closeButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
		
		tabManager.onSelectTab -= OnSelectTab;
	}
	
	#endregion
	
	#region Event Handlers
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input) {
		if (action == InputElement.InputAction.DOWN) {
			if (element == closeButton) {
				CloseSelf();
			}
		}
	}
	
	private void OnSelectTab (MarketTabItem.Type type) {
		crystalPanel.gameObject.SetActive(false);
		itemsPanel.gameObject.SetActive(false);
		giftCodePanel.gameObject.SetActive(false);
		// Gear, usables and plants share itemsPanel, which is passed the tab type.
		switch (type) {
			case MarketTabItem.Type.CRYSTAL:
				crystalPanel.Open();
				break;
			case MarketTabItem.Type.GEAR:
			case MarketTabItem.Type.USABLES:
			case MarketTabItem.Type.PLANTS:
				itemsPanel.Open(type);
				break;
			case MarketTabItem.Type.GIFT_CODE:
				giftCodePanel.Open();
				break;
		}
	}
	
	#endregion
	
	#region Opening and Closing
	
	override protected IEnumerator ProcessClose () {
		// The string overload is required here: Unity stops a coroutine by name only if it was
		// started by name, as it is in ProcessOpen.
		StopCoroutine("CheckUpdates");
		
		GlobalAssetManager.GetInstance().HideHintArrow();
		
		return base.ProcessClose();
	}

	override protected IEnumerator ProcessOpen (Window2Params parameters) {
		// Opening without params uses a new MarketMenuParams, so param is not null when hintType
		// and source are read below.
		if (parameters == null) {
			parameters = new MarketMenuParams();
		}
		
		param = parameters as MarketMenuParams;
		
		StartCoroutine("CheckUpdates");
		
		crystalPanel.Init();
		itemsPanel.Init(GetScrollingLayer());
		giftCodePanel.Init(this, parameters);
		
		// Hint types take precedence over source. OnSelectTab is also called directly so that the
		// matching panel is opened here.
		if (param.hintType == HintArrow.Type.PURCHASE_SICKLE) {
			tabManager.SelectTabByType(MarketTabItem.Type.PLANTS);
			OnSelectTab(MarketTabItem.Type.PLANTS);
		} else if (param.hintType == HintArrow.Type.PURCHASE_FIRESTRIKE) {
			tabManager.SelectTabByType(MarketTabItem.Type.USABLES);
			OnSelectTab(MarketTabItem.Type.USABLES);
		} else if (param.source == "Loadout") {
			tabManager.SelectTabByType(MarketTabItem.Type.USABLES);
			OnSelectTab(MarketTabItem.Type.USABLES);
		} else if (param.source == "Crystal") {
			tabManager.SelectTabByType(MarketTabItem.Type.CRYSTAL);
			OnSelectTab(MarketTabItem.Type.CRYSTAL);
		} else {
			tabManager.SelectTabByType(MarketTabItem.Type.USABLES);
			OnSelectTab(MarketTabItem.Type.USABLES);
		}
		
		return base.ProcessOpen(parameters);
	}
	
	protected void RefreshContent () {
		// Only the panels currently shown are refreshed; the gift code panel is not refreshed
		// here.
		if (itemsPanel.gameObject.activeSelf) {
			itemsPanel.Refresh();
		}
		
		if (crystalPanel.gameObject.activeSelf) {
			crystalPanel.Refresh();
		}
	}
	#endregion
	
	#region Utility
	
	private IEnumerator CheckUpdates () {
		// Runs until ProcessClose stops it, calling RefreshContent about once a second.
		while (true) {
			RefreshContent();
			yield return new WaitForSeconds(1.0f);
		}
	}
	
	#endregion
}
