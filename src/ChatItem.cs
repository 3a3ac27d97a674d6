/*
 * Shows one chat entry: the sender's name, the message body, the times, and either the main icon
 * or a rank icon. AddText appends further messages to the same entry. After each change the entry
 * measures its body height and pads the time label with line breaks so that the times stay aligned
 * with the body lines. Clicking the entry opens the profile named in the name label.
 */
using UnityEngine;
using Client.Data;
using Client;
using Client.Data.Codex;

public class ChatItem : MonoBehaviour {

	public InputElement inputElement;
	public GeekSprite mainIcon;
	public GameObject attackRankPrefab;
	public Transform attackRankHolder;
	public tk2dTextMesh nameLabel;
	public tk2dTextMesh bodyLabel;
	public tk2dTextMesh timeLabel;
	public ChatFeedItem chatFeedItem;

	private float startingHeight = 0f;

	/// <summary>
	/// Height of the body label's mesh, set by UpdateHeight.
	/// </summary>
	public float myHeight {
		get; private set;
	}

	private void OnEnable() {
		inputElement.inputAction += HandleinputAction;
	}

	private void OnDisable() {
		inputElement.inputAction -= HandleinputAction;
	}

	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input) 
	{	
		if(action == InputElement.InputAction.TRIGGERED) {
			if(input.IsConsideredClick() && element == inputElement) 
			{
				WindowManager2.GetInstance().OpenUserProfile(nameLabel.text);
			}
		}
	}

	public void Init(ChatFeedItem chatFeedItem) {
		this.chatFeedItem = chatFeedItem;
		nameLabel.text = chatFeedItem.user;
		nameLabel.Commit();
		bodyLabel.text = chatFeedItem.message;
		bodyLabel.Commit();
		timeLabel.text = chatFeedItem.dateAdded.GetLocalTime();
		timeLabel.Commit();

		// Only a rank above -5 swaps the main icon for a rank icon. The rank icon's children are
		// moved to this item's layer.
		if(chatFeedItem.rank > -5) {
			mainIcon.gameObject.SetActive(false);

			GameObject go = Instantiate(attackRankPrefab, attackRankPrefab.transform.position, Quaternion.identity) as GameObject;
			var iconScript = go.GetComponent<AttackRank2Icon>();
			iconScript.gameObject.transform.parent = attackRankHolder;
			iconScript.gameObject.transform.localPosition = Vector3.zero;
			iconScript.gameObject.transform.localRotation = Quaternion.identity;
			iconScript.gameObject.transform.localScale = Vector3.one;
			iconScript.Init(AttackRank2Icon.Type.SHORT, chatFeedItem.rank, 20f);
			
			foreach(Transform t in iconScript.GetComponentsInChildren<Transform>(true))
			{	
				t.gameObject.layer = this.gameObject.layer;
			}
		}

		UpdateHeight();
		//fill the time label with line breaks so that if another line gets added the date aligns properly
		int startLines = Mathf.RoundToInt((myHeight - 3.6f) / 4.4f) + 1;
		for(int i = 0; i < startLines; i++) {
			timeLabel.text += "\n";
		}
	}

	public void AddText (ChatFeedItem chatFeedItem) {
		// This uses floor, where Init uses rounding.
		int startLines = Mathf.FloorToInt((myHeight  - 3.6f) / 4.4f) + 1;
		bodyLabel.text += "\n" + chatFeedItem.message;
		// Commit comes before UpdateHeight because the height is read from the label's mesh.
		bodyLabel.Commit();
		UpdateHeight();

		int addedLines = Mathf.FloorToInt((myHeight - 3.6f) / 4.4f) + 1;
		timeLabel.text += chatFeedItem.dateAdded.GetLocalTime();
		// One line break is added per body line gained. For example, a height going from 3.6 to
		// 8.0 moves the count from 1 to 2 and adds one break.
		for(int i = 0; i < (addedLines - startLines); i++) {
			timeLabel.text += "\n";
		}		
		timeLabel.Commit();
	}

	private void UpdateHeight() {
		myHeight = this.bodyLabel.GetComponent<MeshFilter>().sharedMesh.bounds.size.y;
	}
}
