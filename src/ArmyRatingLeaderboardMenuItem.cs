/*
 * A clickable leaderboard row for army rating. Init stores a LeaderboardEntry and Refresh draws
 * it: a short rank icon built from the entry's XP, stripe colours from the rank's parity, a
 * one-based rank number, the user name and the rating. While the row is active and isEnabled is
 * true, a release that counts as a click opens that user's profile through WindowManager2.
 */
using UnityEngine;



using Client;

using Client.Data;

using Client.Data.Codex;



public class ArmyRatingLeaderboardMenuItem : MonoBehaviour {



	public InputElement inputElement;



	public GameObject attackRankPrefab;

	public Transform attackRankHolder;



	public tk2dTextMesh rankLabel;

	public tk2dTextMesh nameLabel;

	public tk2dTextMesh ratingLabel;



	public LeaderboardEntry leaderboardItem;



	public GeekSprite bgLeft, bgMid, bgRight;



	/// <summary>
	/// When false, input is ignored before GUI camera inputs are cancelled.
	/// </summary>
	public bool isEnabled = true;



	void OnEnable() {

		inputElement.inputAction += HandleinputAction;

	}



	void OnDisable() {

		inputElement.inputAction -= HandleinputAction;

	}



	public void SetEnabled(bool isEnabled) {

		this.isEnabled = isEnabled;

	}



	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input) {

		if(!isEnabled) return;

		// This runs for every event on an enabled row, whatever the action.
		GlobalCameraInputHandler.CancelGUICameraInputs();



		if(action == InputElement.InputAction.UP && input.IsConsideredClick()) {

			if(element == inputElement) {

				// The profile is looked up by the entry's user string.
				WindowManager2.GetInstance().OpenUserProfile(leaderboardItem.user);

			}

		}

	}



	public void Init(LeaderboardEntry leaderboardItem) {

		this.leaderboardItem = leaderboardItem;



		Refresh();

	}



	public void Refresh() {

		// Each Refresh call instantiates another icon from the prefab and parents it under
		// attackRankHolder.
		AttackRank2Icon arIconScript = (Instantiate(attackRankPrefab, attackRankPrefab.transform.position, Quaternion.identity) as GameObject).GetComponent<AttackRank2Icon>();

		arIconScript.gameObject.transform.parent = attackRankHolder;

		// The local transform is reset after reparenting, so the icon sits at the holder's origin
		// at unit scale.
		arIconScript.gameObject.transform.localPosition = Vector3.zero;

		arIconScript.gameObject.transform.localRotation = Quaternion.identity;

		arIconScript.gameObject.transform.localScale = Vector3.one;

		// The level id comes from GetXPStatus on the entry's XP, drawn at scale 32. SHORT makes
		// AttackRank2Icon hide its pip group.
		arIconScript.Init(AttackRank2Icon.Type.SHORT, CodexGeneral.instance.GetXPStatus(leaderboardItem.xp).currentLevel.id, 32);

		// Passing true also covers inactive children, so every part of the icon shares this row's
		// layer for camera culling.
		foreach(Transform t in arIconScript.GetComponentsInChildren<Transform>(true)) {

			t.gameObject.layer = gameObject.layer;

		}



		// Rank 0 gets ENTRY_1 and rank 1 gets ENTRY_2, giving alternating stripes down the board.
		bgLeft.config.color = leaderboardItem.rank % 2 == 0 ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;

		bgLeft.RegenerateMesh();



		bgMid.config.color = leaderboardItem.rank % 2 == 0 ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;

		bgMid.RegenerateMesh();



		bgRight.config.color = leaderboardItem.rank % 2 == 0 ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;

		bgRight.RegenerateMesh();



		// rank is zero-based, so rank 0 is shown as "1".
		rankLabel.text = (leaderboardItem.rank + 1).ToString();

		rankLabel.Commit();



		nameLabel.text = leaderboardItem.user;

		nameLabel.Commit();



		ratingLabel.text = leaderboardItem.rating.ToString();

		ratingLabel.Commit();

	}

}
