/*
 * Draws one row of the alliance army-rating leaderboard. Init stores the entry and calls Refresh,
 * which colours the three background sprites by rank parity and writes the one-based rank, the
 * name and the score into the labels. While the row is enabled, a click opens that alliance's
 * info, looked up by its name.
 */
using UnityEngine;
using Client.Data;

public class AllianceArmyRatingLeaderboardMenuItem : MonoBehaviour
{

	public InputElement inputElement;
	public GameObject attackRankPrefab;
	public Transform attackRankHolder;

	public tk2dTextMesh rankLabel;
	public tk2dTextMesh nameLabel;
	public tk2dTextMesh ratingLabel;

	public AllianceLeaderboardEntry leaderboardItem;

	public GeekSprite bgLeft;
	public GeekSprite bgMid;
	public GeekSprite bgRight;
	
	public bool isEnabled = true;
	
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps one handler attached across enable
	/// cycles, so a hidden row gets no input.
	/// </summary>
	void OnEnable(){
		inputElement.inputAction += HandleinputAction;
	}
	void OnDisable(){
		inputElement.inputAction -= HandleinputAction;
	}
	
	public void SetEnabled(bool isEnabled){
		this.isEnabled = isEnabled;
	}
	
	void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input){
		
		if(!isEnabled)
			return;
		
		// This runs for every action once the row is enabled, before the click test, not only for
		// clicks.
		GlobalCameraInputHandler.CancelGUICameraInputs();
		
		if(action == InputElement.InputAction.CLICK && input.IsConsideredClick()){
			if(element == inputElement){
				WindowManager2.GetInstance().LoadAllianceInfoByName(leaderboardItem.name);
			}
		}
	}
	
	public void Init(AllianceLeaderboardEntry leaderboardItem){
		this.leaderboardItem = leaderboardItem;
		
		Refresh();
	}


	public void Refresh(){
		
		// rank is zero-based. Rank 0 shows as "1" with ENTRY_1 and rank 3 shows as "4" with
		// ENTRY_2, so neighbouring rows alternate colours.
		bgLeft.config.color = ((leaderboardItem.rank % 2 == 0) ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2);
		bgLeft.RegenerateMesh();

		bgMid.config.color = ((leaderboardItem.rank % 2 == 0) ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2);
		bgMid.RegenerateMesh();

		bgRight.config.color = ((leaderboardItem.rank % 2 == 0) ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2);
		bgRight.RegenerateMesh();

		rankLabel.text = (leaderboardItem.rank + 1).ToString();
		rankLabel.Commit();
		nameLabel.text = leaderboardItem.name;
		nameLabel.Commit();

		ratingLabel.text = leaderboardItem.score.ToString();
		ratingLabel.Commit();
		
	}
}
