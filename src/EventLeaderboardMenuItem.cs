/*
 * One row of the event leaderboard. Init stores the entry, and Refresh draws a short attack-rank
 * badge from the entry's XP, striped backgrounds, the rank, the user name and the rating.
 * Releasing a click on the row opens that user's profile unless SetEnabled(false) was called.
 */
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class EventLeaderboardMenuItem : MonoBehaviour 
{
	public InputElement inputElement;
	public GameObject attackRankPrefab;
	public Transform attackRankHolder;
	public tk2dTextMesh rankLabel;
	public tk2dTextMesh nameLabel;
	public tk2dTextMesh ratingLabel;
	public EventLeaderboardEntry leaderboardItem;
	public GeekSprite bgLeft;
	public GeekSprite bgMid;
	public GeekSprite bgRight;
	public bool isEnabled = true;

	private void OnEnable()
	{
		inputElement.inputAction += HandleinputAction;
	}

	private void OnDisable()
	{
		inputElement.inputAction -= HandleinputAction;
	}
	
	public void SetEnabled(bool isEnabled)
	{
		this.isEnabled = isEnabled;
	}

	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		// A disabled row ignores all input. An enabled row cancels GUI camera inputs for every
		// action before it handles that action.
		if (!isEnabled) return;
		
		GlobalCameraInputHandler.CancelGUICameraInputs();
		
		switch (action)
		{
		case InputElement.InputAction.RELEASE:
			// Only a release that counts as a click opens the profile.
			if (input.IsConsideredClick() && element == inputElement)
			{
				WindowManager2.GetInstance().OpenUserProfile(leaderboardItem.user);
			}
			
			break;
		}
	}

	public void Init(EventLeaderboardEntry leaderboardItem)
	{
		this.leaderboardItem = leaderboardItem;
		Refresh();
	}

	public void Refresh()
	{
		// skill level
		var go = Instantiate(attackRankPrefab, attackRankPrefab.transform.position, Quaternion.identity) as GameObject;
		var ar2Renderer = go.GetComponent<AttackRank2Icon>();
		ar2Renderer.gameObject.transform.parent = attackRankHolder;
		ar2Renderer.gameObject.transform.localPosition = Vector3.zero;
		ar2Renderer.gameObject.transform.localRotation = Quaternion.identity;
		ar2Renderer.gameObject.transform.localScale = Vector3.one;
		ar2Renderer.Init(AttackRank2Icon.Type.SHORT, CodexGeneral.instance.GetXPStatus(leaderboardItem.xp).currentLevel.id, 32);
		foreach (Transform trans in ar2Renderer.GetComponentsInChildren<Transform>(true))
		{
			trans.gameObject.layer = gameObject.layer;
		}
		
		// Rank parity picks the stripe colour: even ranks use ENTRY_1 and odd ranks use ENTRY_2,
		// so neighbouring rows alternate.
		bgLeft.config.color = leaderboardItem.rank % 2 == 0 ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;
		bgLeft.RegenerateMesh();
		
		bgMid.config.color = leaderboardItem.rank % 2 == 0 ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;
		bgMid.RegenerateMesh();
		
		bgRight.config.color = leaderboardItem.rank % 2 == 0 ? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;
		bgRight.RegenerateMesh();
		
		// Rank is stored from zero, so rank 0 is shown as 1.
		rankLabel.text = (leaderboardItem.rank + 1).ToString();
		rankLabel.Commit();

		nameLabel.text = leaderboardItem.user;
		nameLabel.Commit();

		ratingLabel.text = leaderboardItem.rating.ToString();
		ratingLabel.Commit();
	}
}
