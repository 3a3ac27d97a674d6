/*
 * Shows the player's profile: name, level, attack rank and a 3D hero model that is borrowed from a
 * global asset and placed under this window. ProcessOpen fills the labels, spawns the rank icon,
 * moves the hero in and sets which buttons are visible. ProcessClose puts the hero back using the
 * transforms LoadHero saved and moves it to the "Hidden" layer. The hero field is only assigned
 * when the profile has both a weapon and a helmet, and ProcessClose checks it before restoring
 * anything.
 */
using UnityEngine;
using Client;
using Client.Data;
using Client.Data.Codex;

public class ProfileMenu : Window2
{
	public GeekSprite geekSprite;
	public tk2dTextMesh titleLabel;
	public tk2dTextMesh descriptionLabel;
	public InputElement closeButton;
	public InputElement logoutButton;
	public InputElement completeButton;
	public GameObject attackRankPrefab;
	public Transform attackRankHolder;
	/// <summary>
	/// These are recorded by LoadHero before the hero is moved, so that ProcessClose can return it
	/// to where it was.
	/// </summary>
	private Transform prevHeroHolder;
	private Vector3 prevHeroPos;
	private Vector3 prevHeroHolderPos;
	private Quaternion prevHeroHolderRot;
	private AttackRankIcon attackRankIcon;
	
	public Transform heroHolder;
	
	public Light heroLight;

	private Hero3 hero;
	
	public HeroStatSlotsHorizontal heroSlots;
	
	protected override void Enable()
	{
		closeButton.inputAction += HandleinputAction;
		logoutButton.inputAction += HandleinputAction;
		completeButton.inputAction += HandleinputAction;
		// The background is subscribed, but the handler has no branch for it, so releasing on it
		// does nothing.
		background.inputAction += HandleinputAction;
	}
	
	protected override void Disable()
	{
		closeButton.inputAction -= HandleinputAction;
		logoutButton.inputAction -= HandleinputAction;
		completeButton.inputAction -= HandleinputAction;
		background.inputAction -= HandleinputAction;
	}
	
	void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		if(action == InputElement.InputAction.RELEASE){
			if(element == closeButton){
				CloseSelf();
			}
			else if(element == logoutButton){
				ClientManager.client.Logout();
			}
			else if(element == completeButton)
			{
				WindowManager2.GetInstance().OpenWindow<RegisterFullMenu>();
			}
		}
	}

	override protected System.Collections.IEnumerator ProcessOpen (Window2Params parameters)
	{
		titleLabel.text = ClientManager.client.User.username;
		titleLabel.Commit();		

		descriptionLabel.text = "LEVEL " + ClientManager.client.userData.resources.xpStatus.currentLevel.id;
		descriptionLabel.Commit();


		// A new icon is created on each open and parented under attackRankHolder. Its local
		// transform is reset so it sits at the holder's origin, whatever the prefab's own
		// position.
		attackRankIcon = (Instantiate(attackRankPrefab, attackRankPrefab.transform.position, Quaternion.identity) as GameObject).GetComponent<AttackRankIcon>();
		attackRankIcon.gameObject.transform.parent = attackRankHolder;
		attackRankIcon.gameObject.transform.localPosition = Vector3.zero;
		attackRankIcon.gameObject.transform.localRotation = Quaternion.identity;
		attackRankIcon.gameObject.transform.localScale = Vector3.one;
		attackRankIcon.Init(AttackRankIcon.Type.FULL, ClientManager.client.userData.stats.attackRank.amount);

		
		LoadHero(ClientManager.client.userData.profile.GetHeroInstance());
		
		Refresh();
		
		TrackingManager.Track("ProfileWindow");
		TrackingManager.TrackGAEvent("UI", "View Profile");
		
		OnOpenComplete();
		yield break;
	}
	
	void LoadHero (HeroInstanceDef heroInstanceDef)
	{
		// With no weapon or no helmet, no model is moved or set up and the hero field is left
		// unassigned.
		if(heroInstanceDef.weapon == null || heroInstanceDef.helmet == null)
		{
			return;
		}
		
		hero = GlobalAssetManager.GetInstance().hero;
		
		// The hero's parent, not the hero itself, is moved under heroHolder, so the parent's
		// position and rotation are saved along with the hero's own local position.
		prevHeroPos = hero.transform.localPosition;
		prevHeroHolderPos = hero.transform.parent.localPosition;
		
		prevHeroHolder = hero.transform.parent.parent;
		prevHeroHolderRot = hero.transform.parent.localRotation;
		
		hero.transform.parent.parent = heroHolder;
		hero.transform.parent.localPosition = Vector3.zero;
		hero.transform.parent.localRotation = Quaternion.identity;
		hero.transform.localPosition = Vector3.zero;
		hero.transform.parent.localScale = Vector3.one;
		
		hero.InitUserProfile (heroInstanceDef);

		heroSlots.Init(hero, HeroStatIcon.Mode.VIEW);
	}
	
	void Refresh ()
	{
		// Exactly one of these two buttons is visible: the register button when the account is not
		// full, the logout button when it is.
		completeButton.gameObject.SetActive( !ClientManager.client.isFullAccount );
		logoutButton.gameObject.SetActive( ClientManager.client.isFullAccount );
		
		
	}
	
	public override void ShowWindow(){
		base.ShowWindow();
		
		// Shifting 1 by the layer index gives a mask that holds only this window's layer. For
		// example, layer 8 gives 256, so the light affects nothing on other layers.
		heroLight.cullingMask = 1 << gameObject.layer;
	}
	
	override protected System.Collections.IEnumerator ProcessClose ()
	{
		// This method has no yield, so it is not an iterator: the restore runs as soon as
		// ProcessClose is called, before the base enumerator is stepped.
		if(hero != null)
		{
			hero.transform.parent.parent = prevHeroHolder;
			hero.transform.parent.localScale = Vector3.one;
			hero.transform.localPosition = prevHeroPos;				
			hero.transform.parent.localPosition = prevHeroHolderPos;
			hero.transform.parent.localRotation = prevHeroHolderRot;
			
			// Every descendant, inactive ones included, goes to the "Hidden" layer, so the model
			// leaves the layer this window's light was set to.
			var layer = LayerMask.NameToLayer("Hidden");
			var children = hero.transform.parent.GetComponentsInChildren<Transform>(true);
			foreach(var child in children)
			{
				child.gameObject.layer = layer;
			}
		}
		
		
		return base.ProcessClose ();
	}
}
