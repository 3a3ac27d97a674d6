/*
 * A leaderboard row showing an entry's rank icon, position, name and rating. Clicking the row
 * opens that user's profile. SetEnabled can make the row ignore input.
 */
using UnityEngine;
using System;
using Client;
using Client.Data;
using Client.Data.Codex;

public class TrophyLeaderboardMenuItem : MonoBehaviour
{
	public InputElement inputElement;
	public GameObject attackRankPrefab;
	public Transform attackRankHolder;
	public tk2dTextMesh rankLabel;
	public tk2dTextMesh nameLabel;
	public tk2dTextMesh ratingLabel;

	public LeaderboardEntry leaderboardItem;

	public bool isEnabled = true;

	public GeekSprite bgLeft;
	public GeekSprite bgMid;
	public GeekSprite bgRight;

	void OnEnable()
	{
		inputElement.inputAction += HandleinputAction;
	}

	void OnDisable()
	{
		inputElement.inputAction -= HandleinputAction;
	}

	public void SetEnabled(bool isEnabled)
	{
		this.isEnabled = isEnabled;
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if (!isEnabled)
		{
			return;
		}
		// Any input on the row cancels GUI camera input, for example drag handling, before the
		// click check.
		GlobalCameraInputHandler.CancelGUICameraInputs();

		if (action == InputElement.InputAction.DOWN && input.IsConsideredClick() && element == inputElement)
		{
			WindowManager2.GetInstance().OpenUserProfile(leaderboardItem.user);
		}
	}

	public void Init(LeaderboardEntry leaderboardItem)
	{
		this.leaderboardItem = leaderboardItem;
		Refresh();
	}

	public void Refresh()
	{
		// Each call instantiates another icon under attackRankHolder and sets its size to 32.
		AttackRank2Icon attackRankIcon = ((GameObject)GameObject.Instantiate(attackRankPrefab, attackRankPrefab.transform.position, Quaternion.identity)).GetComponent<AttackRank2Icon>();
		attackRankIcon.gameObject.transform.parent = attackRankHolder;
		attackRankIcon.gameObject.transform.localPosition = Vector3.zero;
		attackRankIcon.gameObject.transform.localRotation = Quaternion.identity;
		attackRankIcon.gameObject.transform.localScale = Vector3.one;
		attackRankIcon.Init(AttackRank2Icon.Type.SHORT, CodexGeneral.instance.GetXPStatus(leaderboardItem.xp).currentLevel.id, 32);

		// The icon's whole hierarchy is given this row's layer, so the same camera renders it as
		// the row.
		Transform[] transforms = attackRankIcon.GetComponentsInChildren<Transform>(true);
		foreach (Transform t in transforms)
		{
			t.gameObject.layer = gameObject.layer;
		}

		// Rows alternate colours. Rank is zero-based, so rank 0 gets ENTRY_1 and is displayed as
		// "1".
		bgLeft.config.color = leaderboardItem.rank % 2 == 0 ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;
		bgLeft.RegenerateMesh();

		bgMid.config.color = leaderboardItem.rank % 2 == 0 ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;
		bgMid.RegenerateMesh();

		bgRight.config.color = leaderboardItem.rank % 2 == 0 ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;
		bgRight.RegenerateMesh();

		rankLabel.text = (leaderboardItem.rank + 1).ToString();
		rankLabel.Commit();

		nameLabel.text = leaderboardItem.user;
		nameLabel.Commit();

		ratingLabel.text = leaderboardItem.rating.ToString();
		ratingLabel.Commit();
	}
}
