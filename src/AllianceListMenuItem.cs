/*
 * Draws one row of a list of alliances. Init takes the row's position and the Alliance, and
 * Refresh stripes the row by that position and shows the alliance id and its ranking score. While
 * the row is enabled, a click opens the alliance info from the stored Alliance object rather than
 * by name.
 */
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class AllianceListMenuItem : MonoBehaviour
{
	
	public InputElement inputElement;
	public GameObject attackRankPrefab;
	public Transform attackRankHolder;

	public tk2dTextMesh nameLabel;
	public tk2dTextMesh ratingLabel;
	/// <summary>
	/// The position passed to Init. It only drives the background striping.
	/// </summary>
	private int count;

	public GeekSprite bgLeft;
	public GeekSprite bgMid;
	public GeekSprite bgRight;

	public Alliance listItem;
	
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
	
	void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input){
		
		if(!isEnabled)
			return;
		
		// GUI camera inputs are cancelled for every action that passes the isEnabled check, before
		// the click test.
		GlobalCameraInputHandler.CancelGUICameraInputs();
		
		if(action == InputElement.InputAction.CLICK && input.IsConsideredClick()){
			if(element == inputElement){
				WindowManager2.GetInstance().OpenAllianceInfo(listItem);
			}
		}
	}
	
	public void Init(int count, Alliance listItem){
		this.count = count;
		this.listItem = listItem;
		Refresh();
	}
	
	
	public void Refresh(){

		// Positions 0, 2 and 4 get ENTRY_1 and positions 1 and 3 get ENTRY_2.
		bgLeft.config.color = ((count % 2 == 0) ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2);
		bgLeft.RegenerateMesh();
		
		bgMid.config.color = ((count % 2 == 0) ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2);
		bgMid.RegenerateMesh();

		bgRight.config.color = ((count % 2 == 0) ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2);
		bgRight.RegenerateMesh();

		nameLabel.text = listItem.id;
		nameLabel.Commit();

		ratingLabel.text = listItem.ranking.score.ToString();
		ratingLabel.Commit();
		
	}
}
