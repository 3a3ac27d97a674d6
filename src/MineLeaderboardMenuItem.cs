/*
 * Shows one row of a leaderboard: rank, user name and rating, with background pieces in
 * alternating colours. Init stores the entry and draws it. A click on the row opens that user's
 * profile, unless SetEnabled(false) has been called.
 */
using UnityEngine;

using Client;
using Client.Data;
using Client.Data.Codex;

public class MineLeaderboardMenuItem : MonoBehaviour {
	
	public InputElement inputElement;
	public tk2dTextMesh rankLabel;
    public tk2dTextMesh nameLabel;
    public tk2dTextMesh ratingLabel;
	
	public LeaderboardEntry leaderboardItem;
	
	public GeekSprite bgLeft;
	public GeekSprite bgMid;
	public GeekSprite bgRight;
	
	public bool isEnabled = true;
	
	void OnEnable(){
		inputElement.inputAction += HandleinputAction;
	}
	
	void OnDisable(){
		inputElement.inputAction -= HandleinputAction;
	}
	
	public void SetEnabled(bool isEnabled){
		this.isEnabled = isEnabled;
	}
	
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(!isEnabled){
			return;
		}
		// This runs for every input action while the row is enabled, before the action type is
		// checked.
		GlobalCameraInputHandler.CancelGUICameraInputs();
		// IsConsideredClick keeps a drag that ends on the row from opening the profile.
		if (action == InputElement.InputAction.LEFT_UP && input.IsConsideredClick() && this.inputElement == element){
			WindowManager2.GetInstance().OpenUserProfile(this.leaderboardItem.user);
		}
	}
	
	public void Init(LeaderboardEntry leaderboardItem){
		this.leaderboardItem = leaderboardItem;
		Refresh();
	}
		
	public void Refresh(){
		// Colour alternates with rank parity: rank 0 gets ENTRY_1 and rank 1 gets ENTRY_2, giving
		// striped rows.
		bgLeft.config.color = leaderboardItem.rank % 2 == 0 ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;
		bgLeft.RegenerateMesh();
		bgMid.config.color = leaderboardItem.rank % 2 == 0 ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;
		bgMid.RegenerateMesh();
		bgRight.config.color = leaderboardItem.rank % 2 == 0 ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;
		bgRight.RegenerateMesh();
		
		// Rank is stored zero-based, so rank 0 is shown as "1".
		rankLabel.text = (leaderboardItem.rank + 1).ToString();
		rankLabel.Commit();
		nameLabel.text = leaderboardItem.user;
		nameLabel.Commit();
		ratingLabel.text = leaderboardItem.rating.ToString();
		ratingLabel.Commit();
	}
}
