/*
 * Holds the params for a gift pack result window, plus a simple redeem-gift window. That window
 * blanks its title on open and closes when its ok button is released.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Client;
using Client.Data;

/// <summary>
/// Carries a gift pack with an optional message and a collection mode that defaults to NONE. It
/// also carries two callbacks: one gets a list of added items, the other an item action together
/// with its item.
/// </summary>
public class RedeemGiftPackResultMenuParams : Window2Params {

	public ItemDef giftPack;
	public string message = "";
	public RedeemGiftPackResultMenu.CollectionMode collectionMode = RedeemGiftPackResultMenu.CollectionMode.NONE;
	public System.Action<List<ItemDef>> onAddItemsFunc;
	public System.Action<ItemDefMenu.Action, ItemDef> onDoFunc;

}


public class RedeemGiftMenu : Window2
{
    public tk2dTextMesh titleLabel;
	

	public InputElement okButton;
	
	protected override void Enable (){
		
		
		okButton.inputAction += HandleinputAction;
		
		// The background is subscribed too, but only okButton has a branch, so only a release on
		// it closes the window.
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable (){
		
		
		okButton.inputAction -= HandleinputAction;
		
		background.inputAction -= HandleinputAction;
	}
	
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		
		
		if(action == InputElement.InputAction.RELEASE){
			
			if(element == okButton){
				
				CloseSelf();

			}
			
		}
	}
	
	override protected System.Collections.IEnumerator ProcessOpen (Window2Params parameters)
	{
		
		var xp = Client.ClientManager.client.userData.resources.xpStatus.currentLevel;
		
        titleLabel.text = string.Empty;
        titleLabel.Commit();
		
		OnOpenComplete();
		yield break;
	}
	
}
