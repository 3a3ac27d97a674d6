/*
 * Detail window for one guild member, with donate, profile, kick, promote and demote actions.
 * ProcessOpen finds the member by name in the local alliance data and hides the admin actions for
 * non-admins or for the leader. It hides all actions when the viewer is the member, then fills the
 * labels and adds an attack rank icon. Each action sends its request through a TinyMessageMenu
 * overlay and handles the result in a matching callback; rank changes call Refresh to reload the
 * member. Donations go through a GuildDonateMenu whose onAttach callback sends the donation and,
 * on success, removes the item or troop locally.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using Client;
using Client.Data;
using Client.Data.Codex;

public class GuildMemberInfoAdminMenuParams : Window2Params
{
	public string memberName;
    public bool isAdmin;
}

public class GuildMemberInfoAdminMenu : Window2 
{
	public GameObject attackRankPrefab;
	public Transform attackRankHolder;
	public tk2dTextMesh nameLabel;
	public tk2dTextMesh memberLabel;
	public InputElement donateButton;
	public InputElement profileButton;
	public InputElement kickButton;
	
	public InputElement rankUpButton;
	public GeekSprite9Slice rankUp9Slice;
	public InputElement rankDownButton;
	public GeekSprite9Slice rankDown9Slice;
	
    public InputElement closeButton;
	
    /// <summary>
    /// Looked up in ProcessOpen and updated by Refresh; every action reads its user name.
    /// </summary>
    private AllianceMember member;
	
	/// <summary>
	/// For a donation, only one of these is set: a unit item becomes attachedUnitDef, and anything
	/// else stays attachedItemDef.
	/// </summary>
	private ItemDef attachedItemDef;
	private UnitIndDef attachedUnitDef;
	
	private GuildMemberInfoAdminMenuParams param;
	
	protected override void Enable ()
	{
		base.Enable ();
		
        background.inputAction += new InputElement.OnInputAction(HandleinputAction);
        closeButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
        donateButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
        profileButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
        kickButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
        
        rankUpButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
        rankDownButton.inputAction += new InputElement.OnInputAction(HandleinputAction);
	}
	
	protected override void Disable ()
	{
		base.Disable ();
		
        background.inputAction -= new InputElement.OnInputAction(HandleinputAction);
        closeButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
        donateButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
        profileButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
        kickButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
        
        rankUpButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
        rankDownButton.inputAction -= new InputElement.OnInputAction(HandleinputAction);
	}

	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		// While the hint arrow targets an input, only that input gets through.
		if (GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
		{
			return;	
		}
		
		if (action == InputElement.InputAction.UP)
		{
			if (element == closeButton)
			{
				CloseSelf();
			}
			else if (element == donateButton)
			{
				OpenDonate();
			}
			else if (element == profileButton)
			{
				OpenProfile();
			}
			else if (element == kickButton)
			{
				KickFromGuild();	
			}
			else if (element == rankUpButton)
			{
				Promote();	
			}
			else if (element == rankDownButton)
			{
				Demote();	
			}
		}
	}
		
	private void OpenDonate()
	{
		WindowManager2.GetInstance().OpenWindowOverlay<GuildDonateMenu>(new GuildDonateMenuParams()
	    {
			onAttach = OnAttachItem
		});
	}
	
	private void OnAttachItem(ItemDef itemDef)
	{
		attachedItemDef = itemDef.Clone();	
		attachedUnitDef = null;
		
		// Unit items carry the troop id in damage; the troop found by that id is sent instead of
		// the item.
		if (attachedItemDef.itemId == ItemIDs.UNIT_IND)
		{
			attachedUnitDef = ClientManager.client.userData.village.GetTrainingCamp().GetTroopById((int)attachedItemDef.damage);
			attachedItemDef = null;
		}
		else
		{
			// Only one of a stack is donated. For example, picking a stack of 5 sends amount 1,
			// and a successful donation later removes 1.
			attachedItemDef.amount = 1;
		}
		
		List<FreezerRequest> reqs = new List<FreezerRequest>();
		// One of the two defs is always null here, which tells the request whether an item or a
		// troop is donated.
		reqs.Add(new DonateAllianceRequest( member.user, attachedItemDef, attachedUnitDef ));
		
		WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams()
        {
            message = "Donating to\n" + this.member.user,
            successMessage = "Donated!",
			requests = reqs,
            resolveFunc = HandleDonateComplete,
        });
	}
	
	private void HandleDonateComplete(JSONWrapper json, bool success, string message)
	{
		if (success)
		{
			// Mission progress uses the item id of the troop's item form, and then the troop is
			// taken out of the training camp.
			if (attachedUnitDef != null)
			{
				ClientManager.client.userData.missions.ProgressOnRequirementEvent(Requirement.Type.GuildDonation, string.Empty, attachedUnitDef.ToItem().itemId, 1);
				ClientManager.client.userData.village.GetTrainingCamp().RemoveTroopById(attachedUnitDef.id);
			}
			else
			{
				ClientManager.client.userData.missions.ProgressOnRequirementEvent(Requirement.Type.GuildDonation, string.Empty, attachedItemDef.itemId, 1);
				
				
				Debug.Log ("attachedItemDef.GetInfo().stack:" + attachedItemDef.GetInfo().stack + ", attachedItemDef.amount:"  + attachedItemDef.amount);
				
				// We removed X this way because we don't want to decrement something like a barracks only because we deleted some item for example
				if (attachedItemDef.GetInfo().stack == 1)
				{
					// Non-stacking items are removed by their own inventory id, while stacking
					// ones lose their amount, which is 1, by item id.
					ClientManager.client.userData.inventory.RemoveItemByInventoryId(attachedItemDef.inventoryId);
				}
				else
				{
					ClientManager.client.userData.inventory.RemoveAmountOfItem(attachedItemDef.itemId, attachedItemDef.amount);
				}
			}
		}
		else
		{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>( new AlertMenuParams()
			{
				title = "OOPS",
				message = message,
				but1Text = "OK"
			});
		}
	}
	
	private void OpenProfile()
	{
		WindowManager2.GetInstance().OpenUserProfile(member.user);
	}

	private void Promote()
	{
		// Relies on rank ordering: any rank below LEADER_2 can go up one step, sent as +1.
		if (member.rank < AllianceMemberRankType.LEADER_2)
		{
			List<FreezerRequest> reqs = new List<FreezerRequest>();
			reqs.Add(new UpdateMemberAllianceRequest( member.user, 1 ));

			WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams()
		    {
		        message = "Promoting " + member.user,
		        requests = reqs,
		        resolveFunc = HandlePromoteComplete,
		    });
		}
		else
		{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>( new AlertMenuParams()
		    {
				title = "OOPS",
				message = "You can't promote beyond " + member.GetRankTitle() + "!",
				but1Text = "OK"
		    });
		}
	}

	private void HandlePromoteComplete(JSONWrapper json, bool success, string message)
	{
		if (success)
		{
			// Re-reads the member so the new rank title and button locks show.
			Refresh();
		}
		else
		{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>( new AlertMenuParams()
		    {
				title = "OOPS",
				message = message,
				but1Text = "OK"
		    });
		}
	}
	
	private void Demote()
	{
		// Any rank above MEMBER goes down one step, sent as -1.
		if (member.rank > AllianceMemberRankType.MEMBER)
		{
			List<FreezerRequest> reqs = new List<FreezerRequest>();
			reqs.Add(new UpdateMemberAllianceRequest( member.user, -1 ));

			WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams()
		    {
		        message = "Demoting " + member.user,
		        requests = reqs,
		        resolveFunc = HandleDemoteComplete,
		    });
		}
		else
		{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>( new AlertMenuParams()
		    {
				title = "OOPS",
				message = "You can't demote beyond " + member.GetRankTitle() + "!",
				but1Text = "OK"
		    });
		}
	}

	private void HandleDemoteComplete(JSONWrapper json, bool success, string message)
	{
		if (success)
		{
			Refresh();
		}
		else
		{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>( new AlertMenuParams()
		    {
				title = "OOPS",
				message = message,
				but1Text = "OK"
		    });
		}
	}
	
	private void KickFromGuild()
	{
		// The kick request is sent only from the YES button of this confirmation.
		WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>( new AlertMenuParams()
		{
			title = "REMOVE MEMBER?",
			message = "Are you sure you want to remove " + member.user + " from the guild?",
			but1Text = "YES",
			but1Func = DoKickFromGuild,
			but2Text = "NO"
		});
	}
	
	private void DoKickFromGuild()
	{
		List<FreezerRequest> reqs = new List<FreezerRequest>();
		reqs.Add(new KickUserAllianceRequest( member.user ));

		WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams()
        {
            message = "Removing " + member.user,
            requests = reqs,
			resolveFunc = HandleFetchComplete,
        });
	}

	private void HandleFetchComplete(JSONWrapper json, bool success, string message)
	{
		if (success)
		{
			WindowManager2.GetInstance().CloseWindow();
		}
		else
		{
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>( new AlertMenuParams()
		    {
				title = "OOPS",
				message = message,
				but1Text = "OK"
		    });
		}
	}
	
	protected override IEnumerator ProcessOpen (Window2Params parameters)
    {		
		param = parameters as GuildMemberInfoAdminMenuParams;
		member = ClientManager.client.userData.alliance.GetMemberByName(param.memberName);	
	
		// The rank and kick buttons are hidden for non-admins and whenever the member is the
		// leader.
		if (!param.isAdmin || member.rank == AllianceMemberRankType.LEADER)
		{
			rankUpButton.gameObject.SetActive(false);
			rankDownButton.gameObject.SetActive(false);
			kickButton.gameObject.SetActive(false);
		}			
		
		// When the viewer is the member, every action button is hidden.
		if (param.memberName == ClientManager.client.Username)
		{
			donateButton.gameObject.SetActive(false);
			profileButton.gameObject.SetActive(false);
			rankUpButton.gameObject.SetActive(false);
			rankDownButton.gameObject.SetActive(false);
			kickButton.gameObject.SetActive(false);
		}

		Refresh();

		// The icon is instantiated first and parented afterwards, so its local transform is reset
		// to sit at the holder's origin at unit scale.
		GameObject go = GameObject.Instantiate(attackRankPrefab, attackRankPrefab.transform.position, Quaternion.identity) as GameObject;
		AttackRank2Icon rankIcon = go.GetComponent<AttackRank2Icon>();
		go.transform.parent = attackRankHolder;

		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;

		rankIcon.Init(AttackRank2Icon.Type.SHORT, member.userLevel, 48);

		// Passing true includes inactive children, so every part of the icon takes this window's
		// layer.
		Transform[] transforms = rankIcon.GetComponentsInChildren<Transform>(true);
		foreach (Transform t in transforms)
		{
			t.gameObject.layer = this.gameObject.layer;
		}

		return base.ProcessOpen (parameters);
	}

	private void Refresh()
	{
		// Falls back to the member already held when the lookup returns null.
		member = ClientManager.client.userData.alliance.GetMemberByName(param.memberName) ?? member;
		nameLabel.text = member.user;
		nameLabel.Commit();

		memberLabel.text = member.GetRankTitle();
		memberLabel.Commit();

		// The lock states mirror the limits in Promote and Demote: a MEMBER cannot go down and a
		// LEADER_2 cannot go up.
		if (member.rank == AllianceMemberRankType.MEMBER)
		{
			rankDown9Slice.ChangeToLocked();
		}
		else
		{
			rankDown9Slice.ChangeToWhite();
		}

		if (member.rank == AllianceMemberRankType.LEADER_2)
		{
			rankUp9Slice.ChangeToLocked();
		}
		else
		{
			rankUp9Slice.ChangeToWhite();
		}
	}
}
