/*
 * Drives the player's hero in a Unity game: it dresses the model, mounts the sword, builds combat
 * stats from gear, moves the hero by tap target or thumbstick, fights, throws special attacks and
 * renders an icon portrait. Awake collects body-part children and bones. The setup calls (Init,
 * InitDefence, InitVillage, InitUserProfile, SetInstanceDef) then run RefreshOutfit,
 * GenerateWeapon, CreateLevel and CalculateStats, and re-seed Health from the result. Outfit model
 * swaps are deferred to the next FixedUpdate through a flag. Animation callbacks
 * (TriggerDealAttackAnim, TriggerFinishAttackAnim, the throw-down triggers) complete what
 * StartHeroAttack and ThrowDown begin. controlMode picks between the base Character behaviour and
 * thumbstick steering in most overrides.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client;
using Client.Data;
using Client.Data.Codex;

public class Hero3 : Character 
{
	#region interface
	public Sword sword {get; private set;}
	public AudioListener audioListener {get; private set;} 
	#endregion
	
	private Marker marker;
	private GameplayCam gameplayCam;
	[HideInInspector]
	public Camera headCam;
	
	/// <summary>
	/// The attack kind whose animation name Sword.GetAttackName supplies; StartHeroAttack,
	/// StopAttack and the Update blend parameter all key their animator bools off it.
	/// </summary>
	private Sword.AttackType swordAttackType = Sword.AttackType.CROSS;
	
	/// <summary>
	/// Where the last accepted tap put the marker; TriggerFinishAttackAnim re-places the marker
	/// here once an attack ends with no target.
	/// </summary>
	private Vector3 queueMarkerPosition;
	
	/// <summary>
	/// Units following the hero; UpdateHelpers sends each one to ultimateDestination whenever the
	/// hero's goal changes.
	/// </summary>
	private List<Character> helperUnits = new List<Character>();
	public SwordInfo swordInfo;
	
	#region hero customisation
	// head, arm, hand etc
	public List<GameObject> helmets = new List<GameObject>();
	public List<GameObject> torsos = new List<GameObject>();
	public List<GameObject> arms = new List<GameObject>();
	public List<GameObject> hands = new List<GameObject>();
	public List<GameObject> legs = new List<GameObject>();
	
	/// <summary>
	/// Equipped armour definitions that CalculateStats sums for bonuses and set counting; either
	/// RefreshOutfit overload refills it before the deferred model swap.
	/// </summary>
	List<ItemDef> armourItems = new List<ItemDef>();
	#endregion
	
	#region unintialized variables
	
	private ControlMode controlMode;
	private float updateHelpInterval = 1f;
	
	public Transform introCamHolder;
	public Transform navDirection;
	public Transform followHolder;
	
	public Light gameSpotlight;
	public GameObject villageEditCam;
	public HeroFollowLocation[] followLocations;
	public Transform deathCamLocation;
	public GameObject meleeCritStrikeEffect;
	
	#endregion
	
	#region private variables
	
	private GameObject currentHelmet;
	private GameObject currentTorso;
	private GameObject currentArms;
	private GameObject currentHands;
	private GameObject currentLegs;
	
	private HeroDef heroDef;
	
	/// <summary>
	/// Set by either RefreshOutfit overload and cleared by RunRefreshOutfit, so several refreshes
	/// in one physics step collapse into a single model swap.
	/// </summary>
	private bool isRunRefreshOutfit;
	private Transform heroHair;

	//listener pieces
	public GameObject audioListenerGO;
	
	private int heroLayer;
	
	private ItemDef helmetDef;
	private ItemDef torsoDef;
	private ItemDef armsDef;
	private ItemDef handsDef;
	private ItemDef legsDef;
	private Bonus specialAttackBonus;
	
	/// <summary>
	/// Farthest distance any damage source has hit from, and the Time.time when that maximum last
	/// grew; both only increase inside HandleOnHealthUpdated.
	/// </summary>
	private float longestDamageDistance = 0;
	private float lastSetLongDist = 0;

	#endregion
	
	#region statuses
	
	public enum ControlMode
	{
		TARGET,
		THUMBSTICK
	}
	
	public enum HeroType
	{
		ME,
		OTHER
	}	
	
	private HeroType heroType;
	
	#endregion
	
	private bool isControlEnabled;
	
	#region Unity overrides

	protected override void Awake()
	{
		// Awake registers the unit type and layer, then scans the direct children by name; a child
		// goes to the first list whose keyword it contains, tested in the order helmet, arm, hand,
		// leg, torso, with spaces on both sides, so a name like "LP helmet start" matches.
		type = UnitInfo.Type.Hero;
		
		mainBody = gameObject;
		heroLayer = LayerMask.NameToLayer("Hero");
				
		// get all body part references
		for(int i = 0; i < transform.childCount; i ++)
		{
			Transform child = transform.GetChild(i);
			
			if(child.name.Contains(" helmet "))
			{
				helmets.Add(child.gameObject);
			}
			else if(child.name.Contains(" arm "))
			{
				arms.Add(child.gameObject);
			}
			else if(child.name.Contains(" hand "))
			{
				hands.Add(child.gameObject);
			}
			else if(child.name.Contains(" leg "))
			{
				legs.Add(child.gameObject);
			}
			else if(child.name.Contains(" torso "))
			{
				torsos.Add(child.gameObject);
			}
		}
		
		// Fixed bone paths in the rig; the sword is parented to the right hand, throw-down props
		// to the left hand, and the neck serves as targetPosition for distance checks.
		leftHand = transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm/Bip001 L Forearm/Bip001 L Hand");
		rightHand = transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand");
		
		heroHair = transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 Head/LP hair start");

		targetPosition = transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck");

		// Every part is moved to the Hero layer and hidden; RunRefreshOutfit later shows one part
		// per slot.
		helmets.ForEach(obj => InitBodyPart(obj));
		torsos.ForEach(obj => InitBodyPart(obj));
		arms.ForEach(obj => InitBodyPart(obj));
		hands.ForEach(obj => InitBodyPart(obj));
		legs.ForEach(obj => InitBodyPart(obj));
		
		// The whole root hierarchy survives scene loads, so the same hero object is reused and
		// reset through UnInit and the Init methods.
		DontDestroyOnLoad(transform.root.gameObject);
		DontDestroyOnLoad(debugBall1);
		DontDestroyOnLoad(debugBall2);
	}
	
	private void InitBodyPart(GameObject obj)
	{
		obj.layer = heroLayer;
		obj.SetActive(false);
	}
	
	/// <summary>
	/// AudioListener is only created here, so ToggleAudioListener and anything that calls it (Init,
	/// InitDefence, InitVillage, UnInit) must run after CustomLateAwake.
	/// </summary>
	public void CustomLateAwake()
	{
		InternalAwake();
		
		audioListener = audioListenerGO.gameObject.AddComponent<AudioListener>();
	}
	
	public void ToggleAudioListener(bool isOn)
	{
	    audioListener.enabled = isOn;
	}

	protected override void Start()
	{	
		Debug.Log("Hero3.Start");
		
		base.Start();
		
		animDyingFlag = "MainMaleDie";
		
	    // Stays kinematic until InitDefence turns physics on for gameplay.
	    rigidbody.isKinematic = true;
	}	
	
	#region overrides
	
	protected override void Reset()
	{
		base.Reset();
		// Control stays off after a reset until StartGameplayIntro finishes its intro.
		isControlEnabled = false;
	}
	#endregion
	#endregion
	
	#region refreshers
	/// <summary>
	/// Stores each slot's definition even when its itemId is -1, so RunRefreshOutfit still queries
	/// the codex for it; only slots with itemId above -1 reach armourItems for stats. Each slot
	/// field of heroInstanceDef is dereferenced, so none may be null.
	/// </summary>
	public void RefreshOutfit(HeroInstanceDef heroInstanceDef)
	{
		armourItems.Clear();
		
		helmetDef = heroInstanceDef.helmet;
		if( helmetDef.itemId > -1 ){
			armourItems.Add(helmetDef);
		}
		
		torsoDef = heroInstanceDef.torso;
		if( torsoDef.itemId > -1 ){
			armourItems.Add(torsoDef);
		}

		armsDef = heroInstanceDef.arms;
		if( armsDef.itemId > -1 ){
			armourItems.Add(armsDef);
		}
		
		handsDef = heroInstanceDef.hands;
		if( handsDef.itemId > -1 ){
			armourItems.Add(handsDef);
		}
		
		legsDef = heroInstanceDef.legs;
		if( legsDef.itemId > -1 ){
			armourItems.Add(legsDef);
		}

		isRunRefreshOutfit = true;
	}
	/// <summary>
	/// Looks up equipped items in the user's inventory. The helmet is always added, even if the
	/// lookup returns null, while other slots are added only for ids above 0; CalculateStats skips
	/// null entries. Slots not set here stay null and fall back to the start look.
	/// </summary>
	public void RefreshOutfit(HeroDef heroDef)
	{
		this.heroDef = heroDef;
		
		armourItems.Clear();
		torsoDef = null;
		armsDef = null;
		handsDef = null;
		legsDef = null;
		
		helmetDef = ClientManager.client.userData.inventory.FindItemByInventoryId(heroDef.helmetId);
		armourItems.Add(helmetDef);
		
		if(heroDef.torsoId > 0)
		{
			torsoDef = ClientManager.client.userData.inventory.FindItemByInventoryId(heroDef.torsoId);
			armourItems.Add(torsoDef);
		}
		if(heroDef.armsId > 0)
		{
			armsDef = ClientManager.client.userData.inventory.FindItemByInventoryId(heroDef.armsId);
			armourItems.Add(armsDef);
		}
		
		if(heroDef.handsId > 0)
		{
			handsDef = ClientManager.client.userData.inventory.FindItemByInventoryId(heroDef.handsId);
			armourItems.Add(handsDef);
		}
		
		if(heroDef.legsId > 0)
		{
			legsDef = ClientManager.client.userData.inventory.FindItemByInventoryId(heroDef.legsId);
			armourItems.Add(legsDef);
		}
		
		isRunRefreshOutfit = true;
	}
	/// <summary>
	/// Applies a pending outfit change on the physics tick rather than inside RefreshOutfit, so the
	/// armourItems stats update at once but the visible parts change on the next FixedUpdate.
	/// </summary>
	private void FixedUpdate()
	{
		if(isRunRefreshOutfit)
		{
			RunRefreshOutfit();
		}
	}
	
	/// <summary>
	/// Each slot runs the same steps: find its codex entry, load the material
	/// "Materials/Hero/&lt;group&gt;/&lt;group&gt; &lt;part&gt;" or the shared Start material, hide
	/// the previous part, then show the child named "LP &lt;part&gt; &lt;group&gt;" or "LP
	/// &lt;part&gt; start". A child with that exact name must exist, since the result is used
	/// without a null check.
	/// </summary>
	private void RunRefreshOutfit()
	{
		isRunRefreshOutfit = false;

		// HELMET
		ArmourItemInfo helmetInfo = null;
		if(helmetDef != null)
		{
			helmetInfo = CodexItems.instance.GetArmourItem(helmetDef.itemId);
		}
		
		Material helmetMaterial = null;
		string helmetModelName = string.Empty;
		if(helmetInfo != null)
		{
			helmetMaterial = Resources.Load("Materials/Hero/" + helmetInfo.group + "/" + helmetInfo.group + " helmet") as Material;
			helmetModelName = helmetInfo.group;
		}
		else
		{
			helmetMaterial = Resources.Load("Materials/Hero/Start/Start") as Material;
			helmetModelName = "start";
		}
		
		if(currentHelmet != null)
		{
			currentHelmet.SetActive(false);
		}
		
		// Hair is shown only while no helmet has been shown yet, that is on the first refresh;
		// once currentHelmet is set it is hidden on every later refresh.
		heroHair.gameObject.SetActive(currentHelmet == null);
		
		currentHelmet = GetHelmetModel(helmetModelName);
		currentHelmet.renderer.sharedMaterial = helmetMaterial;
		currentHelmet.SetActive(true);
		
		// TORSO
		ArmourItemInfo torsoInfo = null;
		if(torsoDef != null)
		{
			torsoInfo = CodexItems.instance.GetArmourItem(torsoDef.itemId);
		}
		
		Material torsoMaterial = null;
		string torsoModelName = string.Empty;
		if(torsoInfo != null)
		{
			torsoMaterial = Resources.Load("Materials/Hero/" + torsoInfo.group + "/" + torsoInfo.group + " torso") as Material;
			torsoModelName = torsoInfo.group;
		}
		else
		{
			torsoMaterial = Resources.Load("Materials/Hero/Start/Start") as Material;
			torsoModelName = "start";
		}
		
		if(currentTorso != null)
		{
			currentTorso.SetActive(false);
		}
		
		currentTorso = GetTorsoModel(torsoModelName);
		currentTorso.renderer.sharedMaterial = torsoMaterial;
		currentTorso.SetActive(true);
		
		// ARMS
		ArmourItemInfo armsInfo = null;
		if(armsDef != null)
		{
			armsInfo = CodexItems.instance.GetArmourItem(armsDef.itemId);
		}
		
		Material armsMaterial = null;
		string armsModelName = string.Empty;
		if(armsInfo != null)
		{
			armsMaterial = Resources.Load("Materials/Hero/" + armsInfo.group + "/" + armsInfo.group + " arm") as Material;
			armsModelName = armsInfo.group;
		}
		else
		{
			armsMaterial = Resources.Load("Materials/Hero/Start/Start") as Material;
			armsModelName = "start";
		}
		
		if(currentArms != null)
		{
			currentArms.SetActive(false);
		}
		
		currentArms = GetArmsModel(armsModelName);
		currentArms.renderer.sharedMaterial = armsMaterial;
		currentArms.SetActive(true);
		
		// HANDS
		ArmourItemInfo handsInfo = null;
		if(handsDef != null)
		{
			handsInfo = CodexItems.instance.GetArmourItem(handsDef.itemId);
		}
		
		Material handsMaterial = null;
		string handsModelName = string.Empty;
		if(handsInfo != null)
		{
			handsMaterial = Resources.Load("Materials/Hero/" + handsInfo.group + "/" + handsInfo.group + " hand") as Material;
			handsModelName = handsInfo.group;
		}
		else
		{
			handsMaterial = Resources.Load("Materials/Hero/Start/Start") as Material;
			handsModelName = "start";
		}
		
		if(currentHands != null)
		{
			currentHands.SetActive(false);
		}
		
		currentHands = GetHandsModel(handsModelName);
		currentHands.renderer.sharedMaterial = handsMaterial;
		currentHands.SetActive(true);
		
		// LEGS
		ArmourItemInfo legsInfo = null;
		if(legsDef != null)
		{
			legsInfo = CodexItems.instance.GetArmourItem(legsDef.itemId);
		}
		
		Material legsMaterial = null;
		string legsModelName = string.Empty;
		if(legsInfo != null)
		{
			legsMaterial = Resources.Load("Materials/Hero/" + legsInfo.group + "/" + legsInfo.group + " leg") as Material;
			legsModelName = legsInfo.group;
		}
		else
		{
			legsMaterial = Resources.Load("Materials/Hero/Start/Start") as Material;
			legsModelName = "start";
		}
		
		if(currentLegs != null)
		{
			currentLegs.SetActive(false);
		}
		
		currentLegs = GetLegsModel(legsModelName);
		currentLegs.renderer.sharedMaterial = legsMaterial;
		currentLegs.SetActive(true);
	}
	
	/// <summary>
	/// The codex group "Default" is lower-cased to match child names; any other id must match the
	/// child's name suffix exactly. List.Find returns null when nothing matches.
	/// </summary>
	private GameObject GetHelmetModel(string id)
	{
		if(id == "Default")
		{
			id = "default";
		}
		return helmets.Find(obj => obj.name == "LP helmet " + id);
	}
	
	private GameObject GetTorsoModel(string id)
	{
		if(id == "Default")
		{
			id = "default";
		}
		return torsos.Find(obj => obj.name == "LP torso " + id);
	}

	private GameObject GetArmsModel(string id)
	{
		if(id == "Default")
		{
			id = "default";
		}
		return arms.Find(obj => obj.name == "LP arm " + id);
	}
	
	private GameObject GetHandsModel(string id)
	{
		if(id == "Default")
		{
			id = "default";
		}
		return hands.Find(obj => obj.name == "LP hand " + id);
	}
	
	private GameObject GetLegsModel(string id)
	{
		if(id == "Default")
		{
			id = "default";
		}
		return legs.Find(obj => obj.name == "LP leg " + id);
	}
	#endregion

	#region override character methods
	public override void ActivateForGame()
	{
		
		base.ActivateForGame();

		// The hero starts INACTIVE; StartGameplayIntro moves it to INTRO and Update then to
		// ACTIVE.
		state = CharacterState.INACTIVE;
		
		// Seeds the queued marker position so the first target-less finished attack places the
		// marker at the current destination.
		queueMarkerPosition = currentDestination;
		
		gameObject.layer = LayerMask.NameToLayer("Hero");
	}
	public override void DeactivateForGame()
	{
		base.DeactivateForGame();
	}
	
	#endregion
	
	#region public interaction
	/// <summary>
	/// Adds the Health component that SetInstanceDef, RefreshStats and the other Init paths seed,
	/// so this must run before them.
	/// </summary>
	public void Init()
	{
		headCam.gameObject.SetActive(false);
		health = gameObject.AddComponent<Health>();
		
		ToggleAudioListener(false);		
	}
	/// <summary>
	/// Parks the hero far off-screen at 1.1 scale and strips gameplay state: team and health
	/// components, the gameplay camera, helpers, effects and targets. All descendants go back to
	/// the Default layer, so Hero-layer culling and collision ignores no longer apply until layers
	/// are set again.
	/// </summary>
	public void UnInit()
	{
		transform.localPosition = new Vector3(-1000, -1000, 1000);
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one * 1.1f;
		state = CharacterState.INACTIVE;
		
		headCam.gameObject.SetActive(false);
		
		Destroy(team);
		Destroy(health);
		
		if(gameplayCam != null)
		{
			gameplayCam.SetMode(GameplayCam.Mode.INACTIVE);
			Destroy(gameplayCam.gameObject);
			gameplayCam = null;
		}
	    
		marker = null;
		
		isCheckDeathAnim = false;
		walkSpeed = 0;
		
	    anim.SetBool(deathAnimId, false);
		anim.SetBool("VictoryV1", false);
        anim.SetBool("isReset", true);
	    
		ToggleAudioListener(false);
	    collider.enabled = true;
	    rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
		
		helperUnits.Clear();
		
		int defaultLayer = LayerMask.NameToLayer("Default");
		foreach(Transform t in transform.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = defaultLayer;
		}
		
		if(poisonIndicator != null)
		{
			Destroy(poisonIndicator);
		}
		
		RemoveAllEffects();
		
		ResetAllTargets();
	}
	
	public void InitDefence(Marker marker, GameplayCam gameplayCam)
	{
		InitDefence(marker, gameplayCam, null);
	}
	
	/// <summary>
	/// Enables physics and binds the marker and camera used by Update, UpdateMarker and DieCo.
	/// Reset clears isControlEnabled, so thumb input is ignored until the intro coroutine ends.
	/// </summary>
	public void InitDefence(Marker marker, GameplayCam gameplayCam, HeroInstanceDef heroInstance)
	{
	    rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		
		this.marker = marker;
		this.gameplayCam = gameplayCam;

		Reset();
		
		anim.SetBool("isReset", false);
		
		ToggleAudioListener(true);
	}
	
	/// <summary>
	/// GenerateWeapon must precede CalculateStats because stats read swordInfo and sword.itemDef;
	/// health is then re-seeded from the new totals. A null instance is ignored.
	/// </summary>
	public void SetInstanceDef(HeroInstanceDef heroInstance)
	{
		if(heroInstance != null)
		{
			RefreshOutfit(heroInstance);
			GenerateWeapon(heroInstance.weapon);
			CreateLevel(heroInstance.level);
			CalculateStats();
			health.Init(startHealth, armour, magicArmour, corruptedMagicArmour, fireArmour);
		}
	}
	
	/// <summary>
	/// Sets up a non-player hero for display: physics off, type OTHER, and gear, level and health
	/// taken from the given instance.
	/// </summary>
	public void InitUserProfile(HeroInstanceDef hero)
	{
		Reset();
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
		
		heroType = HeroType.OTHER;
		
		RefreshOutfit(hero);
		GenerateWeapon(hero.weapon);
		CreateLevel(hero.level);
		CalculateStats();
		health.Init(startHealth, armour, magicArmour, corruptedMagicArmour, fireArmour);
	}
	
	/// <summary>
	/// Level comes from the player's XP status and gear from their profile hero; with isDoRender
	/// the portrait is also redrawn a frame later.
	/// </summary>
	public void RefreshAsPlayer(bool isDoRender)
	{
		CreateLevel(ClientManager.client.userData.resources.xpStatus.currentLevel);
		RefreshWhole(ClientManager.client.userData.profile.hero);
		
		if(isDoRender)
		{
			DoRender();
		}
	}
	
	public void RefreshWhole(HeroDef hero)
	{
		RefreshOutfit(hero);
		GenerateWeapon(hero.GetWeapon());

		CalculateStats();
		health.Init(startHealth, armour, magicArmour, corruptedMagicArmour, fireArmour);
	}
	
	public void InitVillage(HeroDef hero)
	{
		Reset();
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
		
		RefreshOutfit(hero);
		GenerateWeapon(hero.GetWeapon());
		CreateLevel(ClientManager.client.userData.resources.xpStatus.currentLevel);
		
		CalculateStats();
		health.Init(startHealth, armour, magicArmour, corruptedMagicArmour, fireArmour);
		ToggleAudioListener(true);
	}
	
	public void RefreshStats()
	{
		CalculateStats();
		health.Init(startHealth, armour, magicArmour, corruptedMagicArmour, fireArmour);
	}
	
	#endregion
	#region gameplay
	/// <summary>
	/// Timeline of about 3.6 seconds: the camera intro starts, after 0.1 s the hero is launched
	/// toward targetPos, after 0.5 s more the second intro shot plays, and after 3 s the Ignore
	/// Raycast/Hero collision ignore is lifted, the camera follows and control is enabled.
	/// </summary>
	public IEnumerator StartGameplayIntro(Vector3 startPos, Vector3 targetPos)
	{
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("Hero"), true);
		
		transform.position = startPos;
		
		gameplayCam.SetMode(GameplayCam.Mode.INTRO_1);	 	
		yield return new WaitForSeconds(0.1f);
		
		// NOTE - messy: this triggers the launch into the world while moving towards the default marker position
		state = CharacterState.INTRO;
		SetTargetLocation(targetPos);
		
		yield return new WaitForSeconds(0.5f);
		
		gameplayCam.SetMode(GameplayCam.Mode.INTRO_2);
		
		yield return new WaitForSeconds(3f);
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("Hero"), false);
		
		gameplayCam.SetMode(GameplayCam.Mode.FOLLOW);
		
		isControlEnabled = true;
	}
	public void DoVictory()
	{
		state = CharacterState.VICTORY;
		isCheckVictoryAnim = true;
		
		anim.SetBool("VictoryV1", true);
	}
	#endregion
	
	#region level controlling
	/// <summary>
	/// Re-reads the player's current XP level, rebuilds weapon and outfit from def, then
	/// recalculates stats; health is not re-seeded here.
	/// </summary>
	protected override void ApplyLevel()
	{
		CreateLevel(ClientManager.client.userData.resources.xpStatus.currentLevel);
		
		GenerateAppearance();
		CalculateStats();
	}
	
	/// <summary>
	/// Builds a Level holding a single stat whose amount1 is the XP level's health; CalculateStats
	/// uses level.health as the base before bonuses.
	/// </summary>
	private void CreateLevel(XPLevel xpLevel)
	{
		level = new Level 
		{
			stats = new List<GenericStat>
			{
				new GenericStat 
				{
					amount1 = xpLevel.health
				}
			}
		};
	}

	private void GenerateAppearance()
	{
		GenerateWeapon((def as HeroDef).GetWeapon());
		RefreshOutfit(def as HeroDef);
	}
	
	/// <summary>
	/// Resets the stats to base, then adds bonuses from the sword, its enchantments, each armour
	/// piece and its enchantments, and finally the set bonus. ResetAttackSpeed runs last so the
	/// animator speed reflects the new baseAttackSpeed.
	/// </summary>
	protected void CalculateStats()
	{
		startHealth = level.health;
		armour = 0;
		critChance = 0;
		stunBonusChance = 0;
		stunBonusLength = 0;

		baseAttackSpeed = 1f;
	    
		swordInfo.bonuses.ForEach(bonus => ApplyBonus(bonus));
		sword.itemDef.enchantments.ForEach(ench => ench.GetLevelInfo().bonuses.ForEach(bonus => ApplyBonus(bonus)));	// apply

		int curArmourCount = 0;
		// The set id comes from armourItems[0]: the helmet for the HeroDef overload, the first
		// slot with an id for the instance overload. With five pieces all of that set (helmet,
		// torso, arms, hands, legs), curArmourCount reaches 5 and the set bonuses apply; four
		// matching pieces give none.
		int curArmourSetId = -1;
		if(armourItems.Count > 0 && armourItems[0] != null)
		{
			curArmourSetId = (armourItems[0].GetInfo() as ArmourItemInfo).set;
		}
		
		armourItems.ForEach(item => 
		{
			if(item != null)
			{
				ArmourItemInfo itemInfo = item.GetInfo() as ArmourItemInfo;
				if(itemInfo.set == curArmourSetId)
				{
					curArmourCount ++;
				}
				itemInfo.bonuses.ForEach(bonus => ApplyBonus(bonus));
				item.enchantments.ForEach(ench => ench.GetLevelInfo().bonuses.ForEach(bonus => ApplyBonus(bonus)));
			}
		});
		
		if(curArmourCount == 5)
		{
			ArmourSetInfo setInfo = CodexItems.instance.GetArmourSet(curArmourSetId);
			foreach(Bonus bonus in setInfo.bonuses)
			{
				ApplyBonus(bonus);
			}
		}
		
		ResetAttackSpeed();
	}
	
	/// <summary>
	/// Only the six listed types change stats; others such as the special-attack types fall
	/// through. HealthPer scales the level's base health, not the running total: with level.health
	/// 200 and amount 10 it adds 20, however many fixed bonuses came before.
	/// </summary>
	private void ApplyBonus(Bonus bonus)
	{
		switch(bonus.type)
		{
			case Bonus.Type.Armour:
				armour += bonus.amount;
				break;
			case Bonus.Type.AttackCrit:
				critChance += bonus.amount;
				break;
			case Bonus.Type.AttackSpeed:
				baseAttackSpeed += bonus.amount;
				break;
			case Bonus.Type.HealthFixed:
				startHealth += bonus.amount;
				break;
			case Bonus.Type.HealthPer:
				startHealth += level.health * (bonus.amount/100f);
				break;
			case Bonus.Type.StunChance:
				stunBonusChance += bonus.amount;
				stunBonusLength += bonus.amount2;
				break;
		}
	}
	
	protected override void GenerateOutfit()
	{
	}

	/// <summary>
	/// Any current sword is destroyed before the null check, so a null weaponDef removes the sword
	/// and leaves swordInfo as it was. The new sword takes the hero's layer so the portrait
	/// camera's layer mask includes it, then sits in the right hand at its heroOffset, or at the
	/// origin if there is none.
	/// </summary>
	public void GenerateWeapon(ItemDef weaponDef)
	{
	    if(sword != null)
		{
	        Destroy(sword.gameObject);
		}
		
		if(weaponDef == null)
		{
			return;
		}
		
		swordInfo = CodexItems.instance.GetSword(weaponDef.itemId);
	    
		sword = (Instantiate(Resources.Load("Prefabs/Forest/Weapons/Swords/" + swordInfo.model), Vector3.zero, Quaternion.identity) as GameObject).GetComponent<Sword>();
		sword.Init(weaponDef);
		
		foreach(Transform t in sword.GetComponentsInChildren<Transform>(true))
		{
			t.gameObject.layer = mainBody.layer;
		}
		sword.transform.parent = rightHand;
		sword.transform.localPosition = (sword.heroOffset != null) ? sword.heroOffset.localPosition : Vector3.zero;
		sword.transform.localRotation = (sword.heroOffset != null) ? sword.heroOffset.localRotation : Quaternion.identity;
	    sword.transform.localScale = Vector3.one;
	}
	
	public void ReactToEquipWeapon()
	{
		StartCoroutine(COReactToEquipWeapon());
	}
	/// <summary>
	/// Holds the weapon-select bool for 0.3 s so the animator can pick up the transition before it
	/// is cleared.
	/// </summary>
	private IEnumerator COReactToEquipWeapon()
	{
		anim.SetBool("WarriorWeaponSelect", true);
		yield return new WaitForSeconds(0.3f);
		anim.SetBool("WarriorWeaponSelect", false);
	}
	#endregion
	#region override health events
	protected override void HandleOnHealthUpdated(int health, float percent, HealthUpdateInfo info)
	{
		base.HandleOnHealthUpdated(health, percent, info);
		
		// Only damage with a source updates the distance record and raises OnHeroAttacked, and the
		// message is sent only while that source is still alive.
		if(info.source != null)
		{
			// THIS CALC MUST BE COMPUTED EVERY TIME HEALTH UPDATE HAPPENS ESPECIALLY FOR HERO'S ATTACKER
			// DO NOT CHANGE THIS, OTHERWISE ITEM TARGETING WILL NOT WORK!!!
			float distance = Vector3.Distance(transform.position, info.source.transform.position);
			if(distance > longestDamageDistance)
			{
				longestDamageDistance = distance;
				lastSetLongDist = Time.time;
			}
			// DO NOT CHANGE THIS, OTHERWISE ITEM TARGETING WILL NOT WORK!!!
			
			if(info.source.health.isAlive)
			{
				Messenger<Attacker>.postMessage(GameMessageType.OnHeroAttacked, info.source);
			}
		}
	}

	protected override void Die(HealthUpdateInfo info)
	{
		base.Die(info);
	}
	#endregion
	#region actions & location
	/// <summary>
	/// In thumbstick mode the base arrival check is replaced by SlowDownAtTarget, since the
	/// destination keeps moving ahead of the hero.
	/// </summary>
	protected override void CheckCloseDestination()
	{
		switch(controlMode)
		{
			case ControlMode.TARGET:
				base.CheckCloseDestination();
				break;
			case ControlMode.THUMBSTICK:
				SlowDownAtTarget();
				break;
		}
	}
 	private bool isControlled = false;
	private Vector3 prevDir = new Vector3();

	private GameObject debugBall1, debugBall2;
	private bool isStopAttack;

	public void StartThumb()
	{
		if(isAttacking)
		{
			isIgnoringTargets = true;
			StopAttack();
			ResetTarget();
			UpdateHelpers();
		}
		isAvgCountActive = false;
	}
	/// <summary>
	/// Direction and the controlled flag are stored even while control is disabled, so ReleaseThumb
	/// uses the latest input. Otherwise the destination is set 1.5 times dir ahead: at the origin
	/// with dir (1,0,0) both destinations become (1.5,0,0); a longer dir moves it further.
	/// </summary>
	public void SetThumbDirection(Vector3 dir, float speed)
	{
		isControlled = true;
		prevDir = dir;
		
		if(!isControlEnabled)
		{
			return;
		}
		else
		{
			maxSpeed = speed;
		}
		
		Debug.DrawLine(transform.position, transform.position + dir, Color.red, 0, false);
		
		if(controlMode == ControlMode.THUMBSTICK)
		{
			StartThumb();
			
			currentDestination = ultimateDestination = transform.position + dir * 1.5f;
			
			UpdateHelpers();
		}
	}
	/// <summary>
	/// Putting the destination just 0.1 times the last direction ahead stops the hero almost in
	/// place while keeping its facing.
	/// </summary>
	public void ReleaseThumb()
	{
		isControlled = false;
		isIgnoringTargets = false;
		
		currentDestination = transform.position + prevDir * 0.1f;
	}
	protected override void CheckNextAction()
	{
		switch(controlMode)
		{
			case ControlMode.TARGET:
				base.CheckNextAction ();
				break;
			case ControlMode.THUMBSTICK:
				// NOTHING
				break;
		}
	}
	protected override void LookAtDestination()
	{
		switch(controlMode)
		{
			case ControlMode.TARGET:
				base.LookAtDestination();
				break;
			case ControlMode.THUMBSTICK:
				// With the stick released the hero keeps its heading; while steering it turns with
				// lookDamp 15.
				if(isControlled)
				{
					lookDamp = 15f;
					base.LookAtDestination();
				}
				break;
		}
	}
	protected override void Update () 
	{
		if(debugBall1 != null)
		{
			debugBall1.transform.position = currentDestination;
		}
		if(debugBall2 != null)
		{
			debugBall2.transform.position = ultimateDestination;
		}

		Debug.DrawLine(transform.position, currentDestination, Color.red, 1, false);
		
		// v is the flat XZ distance to the final destination, ignoring height: from (0,5,0) to
		// (3,0,4) it is 5.
		float x1, z1, v;
		x1 = transform.position.x - ultimateDestination.x;
		z1 = transform.position.z - ultimateDestination.z;
		v = Mathf.Sqrt(x1*x1 + z1*z1);
		
		if(controlMode == ControlMode.THUMBSTICK)
		{
			isAvgCountActive = false;
		}
		
		base.Update();

		switch(state)
		{
			case CharacterState.ACTIVE:

				// On arriving within 1 unit the tap marker is hidden and targets are checked once,
				// because the visibility test lets this run only while the marker is still shown.
				if(v < 1f)
				{
					if(marker.isVisible)
					{
						CheckTargets();
						marker.Hide();
					}
				}
				// Drives the attack's Alt blend value with (sin(2t)+0.99)/2, which ranges from
				// about -0.005 to 0.995.
				anim.SetFloat(sword.GetAttackName(swordAttackType) + "Alt", (Mathf.Sin(Time.time*2)+0.99f)/2);
				break;
			case CharacterState.INTRO:
				
				// The intro ends on reaching the launch target or on acquiring a target, whichever
				// is first.
				if(distanceToDestination < 1f || currentTarget != null)
				{
					state = CharacterState.ACTIVE;
				}
				
				break;
		}
		
		switch(state)
		{
			case CharacterState.ACTIVE:
				
		        //recalculate gameplay cam stuff
		        Ray ray = new Ray(transform.position + Vector3.up * 2, Vector3.down);
		        RaycastHit hit;
		        // Casts down from 2 units above the hero, up to 500 units, against the Floor
		        // layer; the hit collider's parent must carry a TerrainSection. intra is the
		        // hero's share of the way between the section's start and end: with d1 = 3 and d2
		        // = 9 it is 0.25, so the scroll is cumulativeLength + 0.25 × camLength.
		        if(Physics.Raycast(ray, out hit, 500, 1 << LayerMask.NameToLayer("Floor")))
		        {
		            TerrainSection section = hit.collider.transform.parent.GetComponent<TerrainSection>();
		            Vector3 sectionStart = section.transform.position;
		            Vector3 sectionEnd = sectionStart - section.transform.TransformDirection(section.nextPosition);
		            float d1, d2;
		            
		            d1 = Vector3.Distance(transform.position, sectionStart);
		            d2 = Vector3.Distance(transform.position, sectionEnd);
		            
		            float intra = d1/(d1+d2);
		            
					switch(controlMode)
					{
						case ControlMode.TARGET:	
							gameplayCam.SetConstHeight(-2f);
				            gameplayCam.SetCamLookForwardOffset(7.5f);
				            gameplayCam.SetCamPosForwardOffset(3.6f);
				            gameplayCam.SetScrollPosition(section.cumulativeLength + section.camLength * intra);
				            gameplayCam.SetZoom(walkSpeed/maxSpeed);
							
							break;
						case ControlMode.THUMBSTICK:	
				            gameplayCam.SetConstHeight(0f);
				            gameplayCam.SetCamLookForwardOffset(8.5f);
				            gameplayCam.SetCamPosForwardOffset(6.5f);
				            gameplayCam.SetScrollPosition(section.cumulativeLength + section.camLength * intra);
				            gameplayCam.SetZoom(walkSpeed/maxSpeed);
				            break;
					}
		        }        
				
				break;
		}
        
        navDirection.LookAt(currentDestination);
		if(Camera.main != null)
		{
			followHolder.forward = Camera.main.transform.forward;
		}
	}
	public bool CanUseItem(ItemDef itemDef)
	{
		return health.isAlive;
	}
	
	public bool ShouldQueueUseItem()
	{
		return state == CharacterState.ACTIVE;
	}
	
	/// <summary>
	/// Accepts a special attack only while ACTIVE, stores the bonus for the later trigger callbacks
	/// and spawns the matching prop. It returns true for any bonus type while ACTIVE, even a type
	/// that spawns nothing.
	/// </summary>
	public bool StartSpecialAttack(Bonus bonus)
	{
		Debug.Log("StartSpecialAttack - bonus:" + bonus.type + ", state:" + state);
		if(state == CharacterState.ACTIVE)
		{
			specialAttackBonus = bonus;
			
			switch(specialAttackBonus.type)
			{
				case Bonus.Type.StunBomb:
					ThrowDown(Spawner2.SpawnByName(StunBomb.GetThrowDownName(), transform.position, Quaternion.identity));
					break;
				case Bonus.Type.Discombobulator:
					ThrowDown(Spawner2.SpawnByName(Discombobulate.GetThrowDownName(), transform.position, Quaternion.identity));
					break;
				case Bonus.Type.FireStrike:
					ThrowDown(Spawner2.SpawnByName(FireStrike.GetThrowDownName(), transform.position, Quaternion.identity));
					break;
				case Bonus.Type.DragonStrike:
					ThrowDown(Spawner2.SpawnByName(DragonStrike.GetThrowDownName(), transform.position, Quaternion.identity));
					break;
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Switches to THROWING, cancels the current attack and holds the prop in the left hand while
	/// the throw animation plays; TriggerThrowDownAction and TriggerEndThrowDownAction read the
	/// bonus stored by StartSpecialAttack.
	/// </summary>
	private void ThrowDown(GameObject effect)
	{
		Debug.Log("ThrowDown");
		if(state == CharacterState.ACTIVE)
		{
			state = CharacterState.THROWING;
			
			StopAttack();
			ResetTarget();
			
			effect.transform.parent = leftHand;
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localScale = Vector3.one;
			
			Debug.Log("  start throw anim");
			anim.SetBool("isThrowingItem", true);
		}
	}
	private void TriggerThrowDownAction()
	{
		GameObject go;
		float d, d2;
		HexVector hex;
		List<HexVector> explosionHexes, neighbourhoodHexes, secondRingHexes, thirdRingHexes;
		List<Attackable> affectedAttackables;
		Hex hex2;
		List<Attacker> attackers;
		switch(specialAttackBonus.type)
		{
			// Stun bomb: only Character defenders whose target point lies strictly within amount
			// units are stunned, always for 5; Discombobulator affects every defender within
			// amount.
			case Bonus.Type.StunBomb:
				go = Spawner2.SpawnByName(StunBomb.GetEffectName(), transform.position, Quaternion.identity);
				go.GetComponent<StunBomb>().Init(specialAttackBonus.amount);
				
				foreach(Attacker attacker in GameSceneManager.instance.defensiveAttackers)
				{
					if(attacker is Character)
					{
						d = Vector3.Distance(transform.position, attacker.targetPosition.position);
						if(d < specialAttackBonus.amount)
						{
							(attacker as Character).BeStunned(5);
						}
					}
				}
				break;
			case Bonus.Type.Discombobulator:
				go = Spawner2.SpawnByName(Discombobulate.GetEffectName(), transform.position, Quaternion.identity);
				go.GetComponent<Discombobulate>().Init(specialAttackBonus.amount);
				
				foreach(Attacker attacker in GameSceneManager.instance.defensiveAttackers)
				{
					d = Vector3.Distance(transform.position, attacker.targetPosition.position);
					if(d < specialAttackBonus.amount)
					{
						attacker.BeDiscombobulated();
					}
				}
				break;
			case Bonus.Type.FireStrike:
				go = Spawner2.SpawnByName(FireStrike.GetEffectName(), transform.position, Quaternion.identity);
				go.GetComponent<FireStrike>().Init(specialAttackBonus.amount2);

				// FireStrike covers the hero's hex and its neighbours. When amount2 exceeds 5,
				// every hex reached by three neighbour steps from the first ring is added too,
				// with FindAll keeping duplicates out.
				hex = HexGrid.GetHexVectorAtLocation(transform.position, Space.World);
				explosionHexes = new List<HexVector>{hex};
				neighbourhoodHexes = hex.GetNeighbouringHexes();
				explosionHexes.AddRange(neighbourhoodHexes);
				
				if(specialAttackBonus.amount2 > 5)
				{
					foreach(HexVector firstRingHex in neighbourhoodHexes)
					{
						secondRingHexes = firstRingHex.GetNeighbouringHexes();
						
						foreach(HexVector secondRingHex in secondRingHexes)
						{
							thirdRingHexes = secondRingHex.GetNeighbouringHexes();
							foreach(HexVector thirdRingHex in thirdRingHexes)
							{
								if(explosionHexes.FindAll(obj => obj == thirdRingHex).Count == 0)
								{
									explosionHexes.Add(thirdRingHex);
								}
							}
						}
					}
				}
					
				affectedAttackables = new List<Attackable>();
				// Hexes are the outer loop, so an attackable occupying several explosion hexes is
				// depleted once per matching hex and listed once per hit in affectedAttackables.
				foreach(HexVector hexL in explosionHexes)
				{
					hex2 = GameSceneManager.instance.terrain.hexGrid.GetHexAtHexVector(hexL);
					if(hex2 != null)
					{
						foreach(Attackable attackable in GameSceneManager.instance.GetAttackables())
						{
							if(attackable.GetHexLocations().Contains(hex2))
							{
								attackable.health.Deplete(
									new HealthUpdateInfo{
										sourceType = HealthDamageSource.EXPLOSION,
										source = this,
										amount = specialAttackBonus.amount,
										damageType = HealthDamageType.FIRE
									});
								affectedAttackables.Add(attackable);
							}
						}
					}
				}
				// Defenders missed by the hex pass are hit if within amount2 + 0.5 units. The loop
				// walks a copy, so it is unaffected if the defender collection changes while
				// damage is applied.
				attackers = new List<Attacker>(GameSceneManager.instance.defensiveAttackers);
				
				foreach(Attacker defender in attackers)
				{
					if(!affectedAttackables.Contains(defender))
					{
						d2 = Vector3.Distance(transform.position, defender.targetPosition.position);
						if(d2 < specialAttackBonus.amount2+0.5f)
						{
							defender.health.Deplete(
								new HealthUpdateInfo{
									sourceType = HealthDamageSource.EXPLOSION,
									source = this,
									amount = specialAttackBonus.amount,
									damageType = HealthDamageType.FIRE
								});
						}
					}
				}
				break;
			case Bonus.Type.DragonStrike:
				go = Spawner2.SpawnByName(DragonStrike.GetEffectName(), transform.position, Quaternion.identity);
				go.GetComponent<DragonStrike>().Init(specialAttackBonus.amount2);
				
				attackers = new List<Attacker>(GameSceneManager.instance.defensiveAttackers);
				
				foreach(Attacker attacker in attackers)
				{
					// Only Dragon and RareDragon defenders within amount2 + 0.5 units take the
					// DRAGONSTRIKE damage.
					if(attacker.placeableId == PlaceableInfo.Type.Dragon || attacker.placeableId == PlaceableInfo.Type.RareDragon)
					{
						d2 = Vector3.Distance(transform.position, attacker.targetPosition.position);
						
						if(d2 < specialAttackBonus.amount2+0.5f)
						{
							attacker.health.Deplete(
								new HealthUpdateInfo{
									sourceType = HealthDamageSource.EXPLOSION,
									source = this,
									amount = specialAttackBonus.amount,
									damageType = HealthDamageType.DRAGONSTRIKE
								});
						}
					}
				}
				break;
		}
	}
	private void TriggerEndThrowDownAction()
	{
		// Returns to ACTIVE only from THROWING, so a hero that died mid-throw stays DYING. A
		// queued item use goes before the normal target check.
		if(state == CharacterState.THROWING)
		{
			state = CharacterState.ACTIVE;
		}
		
		anim.SetBool("isThrowingItem", false);
		if(!CheckQueuedUseItem())
		{
			CheckTargets();
		}
	}
	#endregion
	#region combat
	public void TriggerSwordEffect()
	{
	}
	public void TriggerDealSpecialAttackDamage()
	{
		if(state == CharacterState.INACTIVE)
		{
			return;
		}
		
		// Only FireStrike deals damage here: defenders strictly within amount2 units lose amount,
		// with no damageType set.
		switch(specialAttackBonus.type)
		{
			case Bonus.Type.FireStrike:
				Spawner2.SpawnByName(FireStrike.GetEffectName(), transform.position, Quaternion.identity);
				
				foreach(Attacker attacker in GameSceneManager.instance.defensiveAttackers)
				{
					float distance = Vector3.Distance(transform.position, attacker.targetPosition.position);
					if(distance < specialAttackBonus.amount2)
					{
						attacker.health.Deplete(
							new HealthUpdateInfo{
								sourceType = HealthDamageSource.EXPLOSION,
								source = this,
								amount = specialAttackBonus.amount});
					}
				}
				break;
		}
	}
	public void TriggerEndSpecialAttack()
	{
		if(state == CharacterState.INACTIVE)
		{
			return;
		}
		
		anim.SetBool("MainMaleCriticalAttackV1", false);
		
		ResetTarget();
		CheckTargets();
	}
	
	public void StartManualAttack()
	{
		StartHeroAttack(GetTargetInFront(activeTargets));
	}
	/// <summary>
	/// In TARGET mode the hero swing starts only if the base call succeeded; in THUMBSTICK mode it
	/// starts whenever isAttacking is set, whatever the base returned.
	/// </summary>
	protected override bool StartAttack(Attackable target)
	{
		bool result = base.StartAttack(target);
		
		switch(controlMode)
		{
			case ControlMode.TARGET:
				if(result)
				{
					StartHeroAttack(target);
				}
				return result;
				
			case ControlMode.THUMBSTICK:
				if(isAttacking)
				{
					StartHeroAttack(target);
				}
				return result;
			default:
				return false;
		}
	}
	protected override void AssignTarget(Attackable target)
	{
		// In thumbstick mode targets are never assigned automatically, so the hero attacks only
		// what the player steers into.
		switch(controlMode)
		{
			case ControlMode.TARGET:
				base.AssignTarget(target);
				break;
		}
	}
	
	/// <summary>
	/// A null target still plays one swing but sets isStopAttack, so TriggerFinishAttackAnim ends
	/// the attack when that swing finishes.
	/// </summary>
	private void StartHeroAttack(Attackable target)
	{
		if(target != null)
		{
			Messenger<Attackable>.postMessage(GameMessageType.OnHeroAttack, target);
			currentTarget = target;
			
			isAttacking = true; 
		}
		else
		{
			isStopAttack = true;
		}
		
		anim.speed = attackSpeed;
		anim.SetBool(sword.GetAttackName(swordAttackType), true);
	}
	
	protected override void ResetAttackSpeed()
	{
		base.ResetAttackSpeed();
		
		if(isAttacking)
		{
			anim.speed = attackSpeed;
		}
	}
	
	protected override void StopAttack()
	{
		base.StopAttack();
		
		ResetAnimSpeed();
		
		if(sword != null)
			anim.SetBool(sword.GetAttackName(swordAttackType), false);
	}
	protected override void TriggerDealAttackAnim()
	{
		if(state != CharacterState.ACTIVE)
		{
			return;
		}
		
		// The hit sound is "sword_" plus the lower-cased material type. A crit doubles the sword
		// damage, e.g. 40 becomes 80, and spawns the crit effect instead of the sword's strike
		// effect. A stun roll affects only Character targets, for stunBonusLength.
		if(currentTarget != null)
		{			
			audio.PlayOneShot(AudioCache.GetClip("sword_" + currentTarget.materialType.ToString().ToLower()));
			
			// deplete					
			bool isCrit = GetCrit();
			bool isStun = GetStun();
			
			float dam = sword.GetDamage()*(isCrit ? 2 : 1);

			currentTarget.health.Deplete(new HealthUpdateInfo{sourceType = sword.damageSource, source = this, amount = dam, isCrit = isCrit});
			
			if(isStun && currentTarget is Character)
			{
				(currentTarget as Character).BeStunned(stunBonusLength);
			}
			
			if(isCrit)
			{
				Spawner2.Spawn(meleeCritStrikeEffect, sword.strikePosition.position, Quaternion.identity);
			}
			else 
			{
				if(sword.strikeEffect != null)
				{
					Spawner2.Spawn(sword.strikeEffect, sword.strikePosition.position, Quaternion.identity);
				}
			}
		}
	}

	protected override void TriggerFinishAttackAnim()
	{
		if(state == CharacterState.INACTIVE)
		{
			return;
		}
		
		if(isStopAttack)
		{
			StopAttack();
			isStopAttack = false;
		}
		
		// After a target-less swing in TARGET mode, the marker is moved to the last queued tap
		// position and hidden.
		if(
			(controlMode == ControlMode.TARGET)
			&& (currentTarget == null)
			&& state == CharacterState.ACTIVE
		)
		{
			marker.Place(queueMarkerPosition, overrideTarget);
			marker.Hide();
		}
	}
	protected override void ChaseTarget(Attackable target)
	{
		// giving this control to the hero
	}
	public void AddHelper(Character unit)
	{
		helperUnits.Add(unit);
		AssignFollowLocation(unit);
	}
	protected void UpdateHelpers()
	{
		helperUnits.ForEach(unit => unit.FollowPositionIfNotAttacking(ultimateDestination)); 
	}
	
	public void RemoveHelper(Character unit)
	{
		helperUnits.Remove(unit);
		foreach(HeroFollowLocation hfl in followLocations)
		{
			if(hfl.occupier == unit) hfl.SetOccupier(null);
		}
	}
	
	/// <summary>
	/// Picks a free follow location by priority rank: for rank 0 through 3, the first free location
	/// whose priorities entry at that rank equals the unit's type wins. With A listing the type at
	/// rank 1 and B at rank 0, B wins because all locations are checked at rank 0 first. Each
	/// location needs at least four priorities; without a match the unit gets no location.
	/// </summary>
	protected void AssignFollowLocation(Character character)
	{
		// get available locations
		List<HeroFollowLocation> locations = new List<HeroFollowLocation>();
		foreach(HeroFollowLocation hfl in followLocations)
		{
			if(hfl.occupier == null)
			{
				locations.Add(hfl);
			}
		}
		
		int i = 0;
		int j = 0;
		
		int foundIndex = -1;
		
		for(i = 0;foundIndex == -1 && i < 4;i++)
		{
			j = 0;
			while(foundIndex == -1 && j < locations.Count)
			{
				if(locations[j].priorities[i] == character.type)
				{
					foundIndex = j;
				}
				else
				{
					j ++;
				}
			}
		}
		
		if(foundIndex > -1)
		{
			locations[foundIndex].SetOccupier(character);
			character.SetDefaultLocation(locations[foundIndex].transform);
		}
	}
	#endregion
	#region protected methods
	/// <summary>
	/// Death stops combat, freezes physics, hides the marker and switches to the death animation
	/// and camera in one frame.
	/// </summary>
	protected override IEnumerator DieCo()
	{
		StopAttack();
		ResetAllTargets();
		
		rigidbody.isKinematic = true;
		
		DisableAttack();
		
		state = CharacterState.DYING;

		marker.Hide();
		
		anim.SetBool(deathAnimId, true);
		
		gameplayCam.SetMode(GameplayCam.Mode.DEATH);
		
		yield break;
	}
	#endregion
	#region control
	/// <summary>
	/// Also retunes the camera and enables floor tap input only for TARGET mode; ChangeControlMode
	/// below sets the field alone and leaves camera and input as they were.
	/// </summary>
	public void SetControlMode(ControlMode controlMode)
	{
		this.controlMode = controlMode;
		
		gameplayCam.SetHeroControlMode(controlMode);
		gameplayCam.GetComponent<FloorInput>().Toggle(controlMode == ControlMode.TARGET);
	}
	public ControlMode GetControlMode()
	{
		return controlMode;
	}
	/// <summary>
	/// Taps apply only while ACTIVE in TARGET mode. A tap more than 0.1 units away cancels the
	/// attack, re-paths and moves the helpers; a tap at the hero just hides the marker.
	/// </summary>
	public void UpdateMarker(Vector3 newPos, Vector3 oldPos)
	{
		if(state != CharacterState.ACTIVE)
		{
			return;
		}
		
		if(controlMode == ControlMode.THUMBSTICK)
		{
			return;
		}
		
		queueMarkerPosition = newPos;
		
		float distance = Vector3.Distance(transform.position, newPos);
		
		if(distance > 0.1f)
		{
			if(isAttacking)
			{
				isIgnoringTargets = true;
			}
			
			rigidbody.isKinematic = false;
			StopAttack();
			ResetTarget();
			UpdatePathfinding(newPos);
			
			UpdateHelpers();
			
			audio.PlayOneShot(AudioCache.GetClip("marker_tap"), 0.2f);
		}
		else
		{
			marker.Hide();
		}
	}
	protected override void UpdatePathfinding(Vector3 goalPosition)
	{
		if(controlMode == ControlMode.THUMBSTICK)
		{
			return;
		}
		
		base.UpdatePathfinding(goalPosition);
	}
	/// <summary>
	/// A null click clears the override target. A target already among activeTargets is attacked at
	/// once; any other target is walked to instead.
	/// </summary>
	public void UpdateClickTarget(Attackable clickTarget)
	{
		overrideTarget = clickTarget;
		
		if(overrideTarget == null)
		{
			return;
		}

		if(activeTargets.Contains(clickTarget))
		{
			StartAttack(clickTarget);
		}
		else
		{
			UpdatePathfinding(clickTarget.transform.position);
		}
	}
	#endregion
	#region hero ui
	public void ToggleVillageEditCam(bool isVis)
	{
		villageEditCam.SetActive(isVis);
	}
	#endregion
	#region render
	private bool isDoRender;
	public bool hasRendered;
	
	public void DoRender()
	{
		StartCoroutine("RenderHeroIconCam");
	}

	/// <summary>
	/// Draws one frame of the hero into the shared hero render texture, with the camera and its
	/// light limited to the hero's layer, then turns the camera off again. hasRendered shows a
	/// portrait exists.
	/// </summary>
	public override void LateUpdate()
	{
		base.LateUpdate();

		if(isDoRender)
		{
			headCam.gameObject.SetActive(true);
			headCam.GetComponentInChildren<Light>().cullingMask = 1 << gameObject.layer;
			
			headCam.cullingMask = 1 << gameObject.layer;
			headCam.targetTexture = GlobalAssetManager.GetInstance().heroRenderTexture;
			headCam.Render();
			headCam.targetTexture = null;
			
			headCam.gameObject.SetActive(false);
			hasRendered = true;
			
			isDoRender = false;
		}
	}
	
	
	/// <summary>
	/// Waits while the component compares equal to null under Unity's equality, then one more
	/// frame, so LateUpdate renders with the current outfit and weapon in place.
	/// </summary>
	private IEnumerator RenderHeroIconCam()
	{
		while(this == null)
		{
			yield return null;
		}
		yield return null;
		
		isDoRender = true;
	}
	
	#endregion
	
	public void ChangeControlMode(ControlMode mode)
	{
	    this.controlMode = mode;
	}
}
