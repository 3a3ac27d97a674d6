/*
 * Redeems a code typed by the player and handles what comes back. The parent MarketMenu and its
 * parameters must be passed to Init before a reply arrives, because the reply handler closes that
 * parent window. A few typed codes are handled on the device: one opens a store page and two
 * switch the music pref. Any other code is sent to the server as a RedeemMerchantCodeRequest
 * through a "Checking" overlay. The reply's "m" field either picks a menu to open after the market
 * closes, or is shown as a message.
 */
using System.Collections.Generic;

using UnityEngine;

using Client;
using Client.Data.Codex;
using Client.Data;

public class MarketGiftCodePanel : MonoBehaviour
{
	public InputElement redeemButton;

	public TextInputElement nameText;
	
	public tk2dTextMesh messageLabel;
	
	private MarketMenu parentWindow;
	private Window2Params param;

	public void Init(MarketMenu parentWindow, Window2Params param){
		this.parentWindow = parentWindow;
		this.param = param;
	}
	
	public void Open()
	{
		gameObject.SetActive(true);
		// Puts placeholder prompt text into the input field each time the panel opens.
		nameText.SetText("ENTER IT HERE", true);
	}
	
    void OnEnable()
    {
		redeemButton.inputAction += HandleinputAction;
    }
	
	void OnDisable()
    {
		redeemButton.inputAction -= HandleinputAction;
    }
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if (action == InputElement.InputAction.LEFT_UP && element == redeemButton){
			// The button is hidden while a code is being handled so it can't be pressed again, and
			// the message from the last attempt is cleared.
			this.redeemButton.gameObject.SetActive(false);
			messageLabel.text = string.Empty;
			messageLabel.Commit();
			
			Debug.Log("messageLabel.text:" + messageLabel.text);
			
			if(nameText.GetText() == "rategame"){
				Application.OpenURL("market://details?id=com.example.game");
			}else if(nameText.GetText() == "musicoff"){
				// Music state is kept in PlayerPrefs under "isMusicOn" as 1 or 0, and the window
				// is then closed.
				PlayerPrefs.SetInt("isMusicOn", 0);
				WindowManager2.GetInstance().CloseWindow();
			}else if(nameText.GetText() == "musicon"){
				PlayerPrefs.SetInt("isMusicOn", 1);
				WindowManager2.GetInstance().CloseWindow();
			}else{
				
				List<Client.FreezerRequest> requests = new List<Client.FreezerRequest>{
					new Client.RedeemMerchantCodeRequest(nameText.GetText()),
				};
				
				// The overlay runs the request and then calls HandleRegisterComplete with the
				// parsed reply, a success flag and an error message.
				WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams{message = "Checking", requests = requests, resolveFunc = HandleRegisterComplete});
			}
		}
	}
	
	private void HandleRegisterComplete(JSONWrapper json, bool success, string message){
		if(success){
			string m = string.Empty;
						
			// If the reply has no "m" field, m stays empty and falls through to the generic
			// message branch below.
			json.Get("m", ref m);
			
			Debug.Log("---msg:" + m);
			
			if(m == "_stuff_"){
				// The close callback is set before the parent closes, so the chosen menu opens
				// only after the market window is gone.
				parentWindow.SetCloseFunc(()=>{
					WindowManager2.GetInstance().OpenWindow<CheatInventoryMenu>();
				});
				WindowManager2.GetInstance().CloseWindow((Window2)parentWindow);
			}else if(m == "_money_"){
				parentWindow.SetCloseFunc(()=>{
					WindowManager2.GetInstance().OpenWindow<CheatMenu>();
				});
				WindowManager2.GetInstance().CloseWindow((Window2)parentWindow);
			}else if(m == "_quickfinda_"){
				parentWindow.SetCloseFunc(()=>{
					WindowManager2.GetInstance().OpenWindow<QuickFindMenu>(new QuickFindMenuParams{regionId = "a"});
				});
				WindowManager2.GetInstance().CloseWindow((Window2)parentWindow);
			}else if(m == "_quickfindb_"){
				parentWindow.SetCloseFunc(()=>{
					WindowManager2.GetInstance().OpenWindow<QuickFindMenu>(new QuickFindMenuParams{regionId = "b"});
				});
				WindowManager2.GetInstance().CloseWindow((Window2)parentWindow);
			}
			else{
				this.messageLabel.text = m;
				this.messageLabel.Commit();
				// The button comes back only on this path and the failure path, so the player can
				// try another code.
				this.redeemButton.gameObject.SetActive(true);
			}
			
		}else{
			this.messageLabel.text = message;
			this.messageLabel.Commit();
			this.redeemButton.gameObject.SetActive(true);
		}
	}
}
