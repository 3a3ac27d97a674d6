/*
 * Shows one pending membership application with approve and reject buttons; a tap elsewhere on the
 * row opens the applicant's profile. Approve and reject each wrap one request in a list and pass
 * it to a TinyMessageMenu overlay along with a completion callback. On success the callback
 * removes the application from the client's alliance data; on failure an alert shows the returned
 * message. Refresh builds the rank icon, stripes the row by count and shows both buttons only to
 * members at LEADER_2 rank or above.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class AllianceMemberApplicationItem : MonoBehaviour
{
	
	public InputElement inputElement;
	public GameObject attackRankPrefab;
	public Transform attackRankHolder;
	public tk2dTextMesh nameLabel;
	public tk2dTextMesh ratingLabel;

	public AllianceMemberApplication application;

	public InputElement approveButton;
	public InputElement rejectButton;

	public GeekSprite bgLeft;
	public GeekSprite bgMid;
	public GeekSprite bgRight;
	/// <summary>
	/// Init does not set count. Assign it before Init, because Refresh reads it for the striping.
	/// </summary>
	public int count;
	
	public bool isEnabled = true;
	
	/// <summary>
	/// All three elements share one handler, which tells them apart through the element argument.
	/// </summary>
	void OnEnable(){
		inputElement.inputAction += HandleinputAction;
		approveButton.inputAction += HandleinputAction;
		rejectButton.inputAction += HandleinputAction;
	}
	void OnDisable(){
		inputElement.inputAction -= HandleinputAction;
		approveButton.inputAction -= HandleinputAction;
		rejectButton.inputAction -= HandleinputAction;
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
			if(element == approveButton){
				ApproveUser();
			} else if(element == rejectButton){
				RejectUser();
			} else if(element == inputElement){
				// Any click on the row itself, as opposed to the two buttons, opens the
				// applicant's user profile.
				WindowManager2.GetInstance().OpenUserProfile(application.user);
			}
		}
	}
	
	void ApproveUser(){
		List<FreezerRequest> requests = new List<FreezerRequest>();
		// The approve request carries only the user name. The reject request below also carries
		// the alliance id.
		requests.Add(new ApproveUserAllianceRequest(application.user));
		// successMessage is the applicant's name followed by " approved!". The reject overlay
		// passes no successMessage.
		WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams(){
			message="Approving",
			requests=requests,
			successMessage=application.user+" approved!",
			resolveFunc = HandleApproveComplete
		});
	}
	
	/// <summary>
	/// On success, removing the application from userData.alliance is the only local change. This
	/// row is not refreshed or destroyed here.
	/// </summary>
	void HandleApproveComplete(JSONWrapper json, bool success, string message){
		if(success){
			//Remove the application from Member application list
			ClientManager.client.userData.alliance.RemoveApplication(application);
		} else {
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams(){
				title="OOPS",
				message=message,
				but1Text="OK"
			});
		}
	}
	
	void RejectUser(){
		List<FreezerRequest> requests = new List<FreezerRequest>();
		requests.Add(new RejectUserAllianceRequest(application.user, ClientManager.client.userData.alliance.id));
		WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams(){
			message="Rejecting",
			requests=requests,
			resolveFunc = HandleRejectComplete
		});
	}

	void HandleRejectComplete(JSONWrapper json, bool success, string message){
		Debug.Log("---success:"+success);
		if(success){
			//Remove the application from Member application list
			ClientManager.client.userData.alliance.RemoveApplication(application);
		} else {
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams(){
				title="OOPS",
				message=message,
				but1Text="OK"
			});
		}
	}
	
	public void Init(AllianceMemberApplication application){
		this.application = application;
		Refresh();
	}
	
	public void Refresh(){
		// Every Refresh call instantiates a new AttackRank2Icon under attackRankHolder. It is
		// reset to the holder's origin with unit scale and set up with the SHORT type, the
		// applicant's level and 32.
		AttackRank2Icon attackRank = ((GameObject)GameObject.Instantiate(attackRankPrefab, attackRankPrefab.transform.position, Quaternion.identity)).GetComponent<AttackRank2Icon>() as AttackRank2Icon;
		attackRank.gameObject.transform.parent = attackRankHolder;
		attackRank.gameObject.transform.localPosition = Vector3.zero;
		attackRank.gameObject.transform.localRotation = Quaternion.identity;
		attackRank.gameObject.transform.localScale = Vector3.one;
		attackRank.Init(AttackRank2Icon.Type.SHORT, application.userLevel, 32);
		// Passing true includes inactive children, so every part of the icon moves to this row's
		// layer, including parts that are activated later.
		foreach(Transform trans in attackRank.GetComponentsInChildren<Transform>(true)) {
			trans.gameObject.layer = base.gameObject.layer;
		}

		bgLeft.config.color = ((count % 2 == 0) ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2);
		bgLeft.RegenerateMesh();
		
		bgMid.config.color = ((count % 2 == 0) ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2);
		bgMid.RegenerateMesh();

		bgRight.config.color = ((count % 2 == 0) ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2);
		bgRight.RegenerateMesh();

		nameLabel.text = application.user;
		nameLabel.Commit();
		ratingLabel.text = application.trophies.ToString();
		ratingLabel.Commit();

		// The >= check relies on the declared order of AllianceMemberRankType. Ranks at or above
		// LEADER_2 see both buttons; lower ranks see neither.
		approveButton.gameObject.SetActive(ClientManager.client.userData.alliance.GetMe().rank >= AllianceMemberRankType.LEADER_2);
		rejectButton.gameObject.SetActive(ClientManager.client.userData.alliance.GetMe().rank >= AllianceMemberRankType.LEADER_2);
	}

}
