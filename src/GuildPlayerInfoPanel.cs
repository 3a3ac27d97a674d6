/*
 * Shows the player's guild summary and opens two overlays: shard item details and, for the guild
 * owner, a description editor. RefreshDisplay reads the alliance from the client's user data each
 * time it runs and rewrites every label, calling Commit after each text change so the tk2d mesh is
 * rebuilt. Button handlers are subscribed in OnEnable and removed in OnDisable.
 */
using Client;
using UnityEngine;
using Client.Data;
using Client.Data.Codex;

public class GuildPlayerInfoPanel : TabPanel
{
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh descriptionLabel;
	public InputElement descriptionButton;
	public tk2dTextMesh membersLabel;
	public tk2dTextMesh leaderContentLabel;
	public tk2dTextMesh trophiesAmountLabel;
	public tk2dTextMesh shardsAmountLabel;
	public InputElement shardsButton;
	public tk2dTextMesh rankLabel;
	
	private bool hasDrawn;
	
	void OnEnable()
	{
		shardsButton.inputAction += HandleinputAction;
		descriptionButton.inputAction += HandleinputAction;
	}
	void OnDisable()
	{
		shardsButton.inputAction -= HandleinputAction;
		descriptionButton.inputAction -= HandleinputAction;
	}
	private void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.click)
		{
			if(element == shardsButton)
			{
				WindowManager2.GetInstance().OpenWindowOverlay<ItemDefMenu>(new ItemDefMenuParams
				                                                            {
					itemDef = new ItemDef{ itemId = 107 },
					mode = ItemDefMenu.Mode.ICON
				});
			}
			else if(element == descriptionButton)
			{
				WindowManager2.GetInstance().OpenWindowOverlay<GuildEditDescriptionMenu>(new GuildEditDescriptionMenuParams
				{
					existingMessage = ClientManager.client.userData.alliance.description
				});
			}
		}
	}
	public override void RefreshDisplay ()
	{
		Alliance alliance = ClientManager.client.userData.alliance;
		titleLabel.text = alliance.id;
		titleLabel.Commit();
		
		descriptionLabel.text = alliance.description;
		descriptionLabel.Commit();
		// The edit button appears only when the logged-in username equals the alliance owner.
		descriptionButton.gameObject.SetActive(alliance.owner == ClientManager.client.Username);

		// Shows the member count over the codex maximum, for example "12/30 members".
		membersLabel.text = alliance.members.Count + "/" + CodexGeneral.instance.maxGuildSize + " members";
		membersLabel.Commit();

		leaderContentLabel.text = alliance.owner;
		leaderContentLabel.Commit();
		
		rankLabel.text = "Rank " + alliance.ranking.rank;
		rankLabel.Commit();
		
		trophiesAmountLabel.text = alliance.ranking.score.ToString();
		trophiesAmountLabel.Commit();

		shardsAmountLabel.text = alliance.shards.ToString();
		shardsAmountLabel.Commit();
	}
}
