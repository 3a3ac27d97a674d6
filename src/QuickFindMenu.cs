/*
 * Looks up another player's defence by name for a PvP game. Pressing search fills
 * GameSceneSettings with the typed name and sends a FetchDefenceRequest through a TinyMessageMenu
 * overlay, which calls HandleFetchComplete with the result. On success the defence info overlay
 * opens; on failure an alert opens. The region comes from the params stored in ProcessOpen, so the
 * window must be opened with QuickFindMenuParams.
 */
using UnityEngine;
using System.Collections;

using Client;
using Client.Data;

public class QuickFindMenuParams : Window2Params {
	public string regionId;
}

public class QuickFindMenu : Window2 {
	
	public InputElement closeButton;

	public InputElement searchButton;
	
	public TextInputElement usernameText;
    
    public tk2dTextMesh messageLabel;	

	private string usernameSearched;
	
	QuickFindMenuParams param;
	protected override void Enable (){
		closeButton.inputAction += HandleinputAction;
		background.inputAction += HandleinputAction;
		searchButton.inputAction += HandleinputAction;
	}
	
	protected override void Disable (){
		closeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
		searchButton.inputAction -= HandleinputAction;
	}
	
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.RELEASE){
			if(element == closeButton){
				CloseSelf();
			}
			
			else if(element == searchButton){
				
				// The button is hidden while the request runs, so a second search can't be
				// started. Only the failure path shows it again.
				searchButton.gameObject.SetActive(false);
				
				// The settings are reset first, then filled with the typed name as the defending
				// user, game mode and PvP info mode.
				GameSceneSettings.Reset();
				GameSceneSettings.defenceUserId = usernameText.inputText;
				GameSceneSettings.mode = GameMode.GAME;
				GameSceneSettings.gameInfoMode = GameInfoMode.PVP;
				
				SearchForUser(usernameText.inputText);
			}
		}
	}
	
	void SearchForUser(string username){
		
		// The name is kept so the success callback labels the result with the name that was
		// searched, not whatever is in the field by then.
		usernameSearched = username;
		
		var requests = new System.Collections.Generic.List<Client.FreezerRequest>();
		requests.Add(new FetchDefenceRequest(username, param.regionId));
		WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams{
			message = "Loading",
			requests = requests,
			resolveFunc = HandleFetchComplete
		});		
	}
	
	void HandleFetchComplete (JSONWrapper json, bool success, string message)
	{
		if(success){

			UserDefenceDef defence = new UserDefenceDef();
			// The reply's "defence" entry is read into a new UserDefenceDef.
			json.Get("defence", ref defence);			

			WindowManager2.GetInstance().OpenWindowOverlay<MapUserDefenceInfoMenu>(new MapUserDefenceInfoMenuParams{
				defence = defence,
				user = usernameSearched,
			});
		}
		else{
			searchButton.gameObject.SetActive(true);
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams{
				title = "OOPS",
				message = message,
				but1Text = "OK"
			});
		}
	
	}
	
	void OnLoginComplete (Client.LoginRequest req, AuthWWW.Result res)
    {
        if (res.error == null)
        {
			CloseSelf();			
        }
        else
		{	
			searchButton.gameObject.SetActive(true);
			
            messageLabel.text = res.error.desc.ToUpper();
            messageLabel.Commit();
        }
    }
	
	override protected System.Collections.IEnumerator ProcessOpen (Window2Params parameters)
	{
		param = parameters as QuickFindMenuParams;
		
				
		OnOpenComplete();
		
		// The input is set to "Name" after the open has been reported complete.
		usernameText.SetText("Name", true);
		
		yield break;
	}
}
