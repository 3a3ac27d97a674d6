/*
 * Renders one leaderboard row and opens the player's profile when the row is clicked. Init stores
 * the entry and calls Refresh, which adds an attack rank icon, tints the three background pieces
 * by rank parity and fills the rank, name and rating labels. SetEnabled gates input handling.
 */
using Client.Data;
using Client.Data.Codex;

public class PlayerLeaderboardMenuItem : UnityEngine.MonoBehaviour {
	public InputElement inputElement;

	public UnityEngine.GameObject attackRankPrefab;
	public UnityEngine.Transform attackRankHolder;
	public tk2dTextMesh rankLabel;
	public tk2dTextMesh nameLabel;
	public tk2dTextMesh ratingLabel;

	public Client.Data.LeaderboardEntry leaderboardItem;

	public GeekSprite bgLeft;
	public GeekSprite bgMid;
	public GeekSprite bgRight;

	/// <summary>
	/// When false, the input handler returns before doing anything, including cancelling camera
	/// inputs.
	/// </summary>
	public bool isEnabled = true;

	void OnEnable()
	{
		inputElement.inputAction += HandleinputAction;
	}
	
	void OnDisable()
	{
		inputElement.inputAction -= HandleinputAction;
	}

	public void SetEnabled(bool isEnabled){
		this.isEnabled = isEnabled;
	}
	
	void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if(!isEnabled){
			return;
		}

		// Every input event on an enabled row, not just a click, cancels GUI camera input before
		// the click check.
		GlobalCameraInputHandler.CancelGUICameraInputs();
		
		if (action == InputElement.InputAction.Release && input.IsConsideredClick() && element == inputElement)
		{
			WindowManager2.GetInstance().OpenUserProfile(leaderboardItem.user);
		}


	}

	public void Init(Client.Data.LeaderboardEntry leaderboardItem){
		this.leaderboardItem = leaderboardItem;
		Refresh();
	}

	public void Refresh(){
		// Each Refresh instantiates a new rank icon under the holder; earlier ones are not removed
		// here.
		AttackRankIcon attackRankIcon = (UnityEngine.GameObject.Instantiate(attackRankPrefab, attackRankPrefab.transform.position, UnityEngine.Quaternion.identity) as UnityEngine.GameObject).GetComponent<AttackRankIcon>();
		attackRankIcon.gameObject.transform.parent = attackRankHolder;
		attackRankIcon.gameObject.transform.localPosition = UnityEngine.Vector3.zero;
		attackRankIcon.gameObject.transform.localRotation = UnityEngine.Quaternion.identity;
		attackRankIcon.gameObject.transform.localScale = UnityEngine.Vector3.one;
		attackRankIcon.Init(AttackRankIcon.Type.SHORT, leaderboardItem.rating, 32);
		foreach (UnityEngine.Transform trans in attackRankIcon.GetComponentsInChildren<UnityEngine.Transform>(true)) {
			trans.gameObject.layer = this.gameObject.layer;
		}

		// Even ranks get entry colour 1 and odd ranks colour 2, so adjacent rows alternate.
		bgLeft.config.color = leaderboardItem.rank % 2 == 0? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;
		bgLeft.RegenerateMesh();

		bgMid.config.color = leaderboardItem.rank % 2 == 0? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;
		bgMid.RegenerateMesh();

		bgRight.config.color = leaderboardItem.rank % 2 == 0? GameColours.UI_LEADERBOARD_ENTRY_1 : GameColours.UI_LEADERBOARD_ENTRY_2;
		bgRight.RegenerateMesh();
		
		// Rank is zero-based in the entry; rank 0 displays as 1.
		rankLabel.text = (leaderboardItem.rank + 1).ToString();
		rankLabel.Commit();

		nameLabel.text = leaderboardItem.user;
		nameLabel.Commit();

		ratingLabel.text = leaderboardItem.rating.ToString();
		ratingLabel.Commit();
	}
}
