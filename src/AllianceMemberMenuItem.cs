/*
 * Shows one member of an alliance. Init stores the member and whether the list belongs to the
 * player's own alliance, then calls Refresh. Refresh builds the rank icon, stripes the row by
 * leaderboard rank, fills the rank, name and rating labels, and shows the shard count only for
 * own-alliance members who hold shards. While the row is enabled, a click asks the client's
 * alliance data to open that member's info.
 */
using System;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;
using Client;

public class AllianceMemberMenuItem : MonoBehaviour
{

	public InputElement inputElement;
	public GameObject attackRankPrefab;
	public Transform attackRankHolder;

	public tk2dTextMesh rankLabel;
	public tk2dTextMesh nameLabel;
	public tk2dTextMesh ratingLabel;

	public GameObject arcliteInfo;
	public tk2dTextMesh arcliteLabel;

	public AllianceMember member;

	public GeekSprite bgLeft;
	public GeekSprite bgMid;
	public GeekSprite bgRight;

	/// <summary>
	/// This is set only through Init, and it gates the shard display in Refresh.
	/// </summary>
	private bool isMyAlliance;
	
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
		//Detect Clicks only and ignore them if the window is disabled
		if(!isEnabled){
			return;
		}
		
		if(action == InputElement.InputAction.CLICK && input.IsConsideredClick()){
			if(element == inputElement){
				// Member info is opened by user name through the client's alliance data, not
				// through WindowManager2 directly.
				ClientManager.client.userData.alliance.OpenMemberInfo(member.user);
			}
		}
	}
	
	public void Init(AllianceMember member, bool isMyAlliance){
		this.member = member;
		this.isMyAlliance = isMyAlliance;
		Refresh();
	}
	
	public void Refresh(){
		// Each call instantiates another icon under attackRankHolder. The loop below moves every
		// part of it, inactive parts included, onto this row's layer.
		AttackRank2Icon attackRank = ((GameObject)GameObject.Instantiate(attackRankPrefab, attackRankPrefab.transform.position, Quaternion.identity)).GetComponent<AttackRank2Icon>() as AttackRank2Icon;
		attackRank.gameObject.transform.parent = attackRankHolder;
		attackRank.gameObject.transform.localPosition = Vector3.zero;
		attackRank.gameObject.transform.localRotation = Quaternion.identity;
		attackRank.gameObject.transform.localScale = Vector3.one;
		attackRank.Init(AttackRank2Icon.Type.SHORT, member.userLevel, 32);
		foreach(Transform trans in attackRank.GetComponentsInChildren<Transform>(true)) {
			trans.gameObject.layer = base.gameObject.layer;
		}

		bgLeft.config.color = ((member.leaderboardRank % 2 == 0) ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2);
		bgLeft.RegenerateMesh();
		
		bgMid.config.color = ((member.leaderboardRank % 2 == 0) ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2);
		bgMid.RegenerateMesh();

		bgRight.config.color = ((member.leaderboardRank % 2 == 0) ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2);
		bgRight.RegenerateMesh();

		// leaderboardRank is zero-based. 0 shows as "1" with ENTRY_1, and 1 shows as "2" with
		// ENTRY_2.
		rankLabel.text = (member.leaderboardRank + 1).ToString();
		rankLabel.Commit();
		nameLabel.text = member.user;
		nameLabel.Commit();
		ratingLabel.text = member.rating.ToString();
		ratingLabel.Commit();
		
		// Both conditions must hold. A member with 5 shards in another alliance, or with 0 shards
		// in the player's own alliance, has arcliteInfo hidden.
		if(member.shards >0 && isMyAlliance)
		{
			arcliteInfo.SetActive(true);
			arcliteLabel.text = member.shards.ToString();
			arcliteLabel.Commit();
		}else{
			arcliteInfo.SetActive(false);
		}

	}
}
