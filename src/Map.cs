/*
 * Runs the game's map scene, which has a world view of region buttons and the player's own
 * defences and a region view of locations, expeditions and scouted enemy defences. Update moves
 * between the two views through four timed zoom phases. Start reads the starting layer from
 * GameSceneSettings, and RefreshMap sets which buttons are visible and draws that layer. OnEnable
 * and OnDisable attach and detach one shared input handler and several client data events. The
 * public Prompt methods queue tutorial hints as boolean flags, and HandleOnAllWindowsClosed serves
 * one of them each time every window has closed. Scouting asks the server for enemy defences and
 * caches the reply in GameSceneSettings by region.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Client;
using Client.Data;
using Client.Data.Codex;

public class Map : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so instance is null before this object wakes and
	/// after it is destroyed; the property's setter does nothing.
	/// </summary>
	static Map m_Instance;
	public static Map instance { get { return m_Instance; } private set {} }
	
	public UICurrencyText goldCostTest1;
	public UICurrencyText goldCostTest2;
	public UICurrencyText goldCostTest3;

	/// <summary>
	/// The view being shown. DrawRegionContent, Start and GoToRegion map REGION_A and REGION_B to
	/// the region ids "a" and "b".
	/// </summary>
	public enum Layer
	{
		WORLD,
		REGION_A,
		REGION_B	
	}

	public GameObject myDefenceIconPrefab = null;
	public GameObject addDefenceIconPrefab = null;
	public GameObject playerDefenceIconPrefab = null;
	public GameObject locationIconPrefab = null;
	public GameObject expeditionIconPrefab = null;
	public GameObject regionPrefab = null;

	public InputElement background = null;
	public InputElement myVillageButton = null;
	public MyVillageMapIcon myVillageMapIcon = null;
	public InputElement velriraButton = null;
	
	public DailyCrystalRewardButton dailyCrystalRewardButton = null;
	
	public InputElement myVillageShortcutButton = null;
	public InputElement velriraShortcutButton = null;	
	
	public InputElement returnToWorldIconButton = null;
	public InputElement heroButton = null;
	public InputElement mailButton = null;
	public tk2dTextMesh mailCountLabel = null;
	public NotificationIconPing mailNotification = null;
	public InputElement chatButton = null;
	public GameObject chatNotification = null;
	public InputElement guildButton = null;
	public GameObject guildNotification = null;
	public InputElement questsButton = null;
	
	public GeekSprite questsNotification = null;
	public GeekSprite questsNotificationLeft = null;
	public GeekSprite questsNotificationRight = null;
	
	public NotificationIconPing mapQuestIconPing = null;
	public tk2dTextMesh questsNotificationLabel = null;
	
	public InputElement troopsButton = null;
	public InputElement merchantsButton = null;
	public InputElement leaderboardButton = null;
	public InputElement eventButton = null;
	public CurrentPromoInfo currentPromoInfo = null;
	public GameObject eventNotification = null;
	public InputElement settingsButton = null;
	public InputElement locationEditorButton = null;
	public GeekSprite scoutIcon = null;
	public InputElement scoutButton = null;
	public TrophyInfo trophyInfo = null;
	public ArmyRatingInfo armyRatingInfo = null;	
	
	public UICurrencyText scoutButtonGoldCost = null;

	MissionInfo currentMission = null;

	public GameNotificationUI gameNotificationUI = null;
	
	public Transform tempMyDefenceLocation = null;
	/// <summary>
	/// Icons for scouted enemy defences. Each DrawPlayerIcons call destroys and rebuilds all of
	/// them.
	/// </summary>
	public List<PlayerMapIcon> playerMapIcons = null;
	public Transform worldMapIcons = null;
	
	/// <summary>
	/// Points at regionAMapIcons or regionBMapIcons, whichever region is in view. Every icon drawn
	/// for a region is parented here, so it must be set before any region Draw method runs.
	/// </summary>
	Transform currentRegionMapIcons;
	public Transform regionAMapIcons = null;
	public Transform regionBMapIcons = null;
	
	public List<RegionButton> regionButtons = null;
	
	private List<LocationMapIcon> locationIcons = new List<LocationMapIcon>();
	private List<ExpeditionMapIcon> expeditionIcons = new List<ExpeditionMapIcon>();
	
	/// <summary>
	/// Rebuilt by DrawMyDefencesWorld, one icon per defence, and by DrawMyDefencesRegion, at most
	/// one icon. ShowMyDefenceHint and HandleOnAllWindowsClosed read element 0, so both need the
	/// list to be non-empty.
	/// </summary>
	public List<MyDefenceMapIcon> myDefenceMapIcons = null;
	
	/// <summary>
	/// Holds region objects other than location and expedition icons, such as the intro mine site.
	/// DrawRegionContent destroys them each time it runs.
	/// </summary>
	private List<GameObject> regionContentIcons = new List<GameObject>();	
	
	/// <summary>
	/// Written only by DrawWorldContent, DrawRegionContent and Start. The hint and prompt methods
	/// check it to decide whether the arrow can point at world-view buttons.
	/// </summary>
	Layer mapLayer = Layer.WORLD;
	
	public TopInfo topInfo = null;

	public ScrollArea scrollAreaWorld;
	public ScrollArea scrollAreaRegionA;
	public ScrollArea scrollAreaRegionB;
	ScrollArea currentScrollAreaRegion;
	
	public MeshRenderer scrollAreaRegionMap;
	
	public MapCurrentLabel mapCurrentLabel;

	public RegionInfo currentRegion = null; 
	
	bool isNewLevel = false;
	bool isNewHQLevel = false;
	bool isMineNewLevel = false;
	
	// Hints
	bool isThrowRateUs = false;
	
	/// <summary>
	/// Each flag is set by a public Prompt method and cleared when HandleOnAllWindowsClosed or a
	/// DoPrompt method acts on it. Several flags can be pending at once, and they are served one at
	/// a time in a fixed order.
	/// </summary>
	bool isPromptPostFirstMission = false;
	bool isPromptPostRegister = false;
	bool isPromptBuildArmoury = false;
	bool isPromptSecondMission = false;
	bool isPromptEquipDagger = false;
	bool isPromptRegister = false;
	bool isPromptCheckQuests = false;
	bool isShowMerilasHint = false;
	bool isPromptUpgradeHeadquarters = false;
	bool isPromptUpgradeMine = false;
	bool isPromptArmouryCraft = false;
	bool isPromptArmouryCraftCommonChainmail = false;
	bool isPromptHeroEquip = false;
	bool isPromptHeroEquipCommonChainmail = false;
	bool isPromptBuildArchitect = false;
	bool isPromptGuilds = false;
	bool isPromptMerilasMine = false;
	bool isPromptPurchaseSickle = false;
	bool isPromptRecruitTroop = false;
	bool isPromptPurchaseFireStrike = false;
	/// <summary>
	/// Passed to the next market or profile window that opens. OpenMerchants, OpenMyProfile and
	/// OpenTroops reset it to NONE.
	/// </summary>
	HintArrow.Type curHintType = HintArrow.Type.NONE;
	
	/// <summary>
	/// Phase 1 zooms the world in and phase 2 brings the region in. Phase 3 pulls the region out
	/// and phase 4 settles the world. Each phase's end starts the next phase or none, and Update
	/// checks the flags in an else-if chain, so at most one phase animates per frame.
	/// </summary>
	bool isZooming1 = false;
	bool isZooming2 = false;
	bool isZooming3 = false;
	bool isZooming4 = false;
	
	float startZoom1Time = 0.0f;
	float startZoom2Time = 0.0f;
	float startZoom3Time = 0.0f;
	float startZoom4Time = 0.0f;
	
	/// <summary>
	/// Phase lengths in seconds: 0.8 for the halves that leave a view and 0.4 for the halves that
	/// settle the new one.
	/// </summary>
	float endZoom1TimeLength = 0.8f;
	float endZoom2TimeLength = 0.4f;
	float endZoom3TimeLength = 0.8f;
	float endZoom4TimeLength = 0.4f;
	
	float regionZoomOffsetX = 0.0f;
	float regionZoomOffsetY = 0.0f;
	
	/// <summary>
	/// The positions Update interpolates between during the phases. GoToRegion, GoToWorld and the
	/// end of phase 3 fill them before a phase flag is set.
	/// </summary>
	Vector3 scrollAreaWorldStartPos;
	Vector3 scrollAreaWorldEndPos;
	
	Vector3 scrollAreaRegionStartPos;
	Vector3 scrollAreaRegionEndPos;
	
	/// <summary>
	/// The world scales from 1 up to 1.3 while zooming in and from 1.3 back to 1 on return. The
	/// region scales from 0.8 to 1 on entry and from 1 to 0.8 on exit.
	/// </summary>
	float scrollAreaWorldEndScale = 1.3f;
	float scrollAreaWorldStartScale = 1.3f;
	float scrollAreaRegionStartScale = 0.8f;
	float scrollAreaRegionEndScale = 0.8f;	

	/// <summary>
	/// Set by the latest FetchDefencesToAttack call and read later by HandleFetchComplete, which
	/// charges gold only once the fetch succeeds. The amount charged is whatever value is here when
	/// the reply arrives.
	/// </summary>
	int scoutCost = 0;

	/// <summary>
	/// True between a DOWN and the following UP on any button that HandleinputAction accepts.
	/// </summary>
	[HideInInspector]
	public bool isButtonInteracting = false;

	/// <summary>
	/// Cached in OnEnable so that OnDisable unsubscribes from the same instance it subscribed to.
	/// </summary>
	private WindowManager2 windowManager = null;
	/// <summary>
	/// The hint arrow setup saved when the settings window opens. HandleOnAllWindowsClosed restores
	/// it once, and only when no queued prompt takes its place.
	/// </summary>
	private HintSetup previousHintSetup = null;

	int showM_PDCount;

	/// <summary>
	/// Registers the singleton before any Start runs. Both region scroll areas are hidden so the
	/// world view is the default until Start picks another layer.
	/// </summary>
	void Awake () {
		m_Instance = this;

		RenderSettings.ambientLight = GameColours.AMBIENT_LIGHT_NORMAL_A;

		scrollAreaRegionA.gameObject.SetActive (false);
		scrollAreaRegionB.gameObject.SetActive (false);
	}
	
	void OnDestroy() {
		m_Instance = null;
	}
	
	/// <summary>
	/// Order matters here. Tutorial dialogues are queued first, then the layer is chosen and drawn,
	/// then the hints that need the drawn icons run, and the badge checks run last so they see the
	/// current data.
	/// </summary>
	void Start() 
	{		
		// Music plays unless the "isMusicOn" preference is 0; an unset preference defaults to 1,
		// which means on. iTween fades the volume from 0 to 1 over 2 seconds.
		if(PlayerPrefs.GetInt("isMusicOn",1) == 1) {
			audio.volume = 1;
			iTween.AudioFrom(gameObject,0,1,2);
			audio.Play();	
		}
		
		// These notifications and the event button start hidden. RefreshMap, the Check methods and
		// the timed update turn them on when the data calls for it.
		mailNotification.gameObject.SetActive(false);
		chatNotification.SetActive(false);
		guildNotification.SetActive(false);
		
		eventNotification.SetActive(false);
		eventButton.gameObject.SetActive(false);
		
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		ClientManager.client.userData.inventory.ReprocessItemStacks();

		if (!GlobalAssetManager.GetInstance().hero.hasRendered) GlobalAssetManager.GetInstance().hero.DoRender();
		ClientManager.ToggleNoConnection(true);
		SceneLoader.GetInstance ().OnNextSceneLoaded ();
		
		locationEditorButton.gameObject.SetActive(false);

		ClientManager.client.userData.missions.CheckForNewMissions();

		// set all children to UI layer
		int newLayer = LayerMask.NameToLayer("UI");
		// Passing true includes inactive children, so objects that are shown later are already on
		// the UI layer.
		foreach(Transform child in topInfo.GetComponentsInChildren<Transform>(true)) {
			child.gameObject.layer = newLayer;
		}

		// hints
		if(!ClientManager.client.isLoggedIn && ClientManager.client.userData.defences.GetDefencesCount() == 0) {
			// A guest with no defences yet sees an intro dialogue, and when it closes the arrow
			// points at the first region button.
			DialogueManager.ShowDialogue("ST_0","OK",ScaleAlignment.CENTER,delegate() {
				ShowMerilasHint();
			});
		}
		else {
			// Otherwise any arrow left from the previous scene is cleared, and the hint chosen
			// depends on how many missions are complete. With none or one complete, a first active
			// mission in READY_TO_COMPLETE points straight at the quests button. These branches
			// read activeMissions[0], so at least one active mission must exist.
			GlobalAssetManager.GetInstance().HideHintArrow();
			if(ClientManager.client.userData.village.IsEmpty()) {
			} else {
				if(ClientManager.client.userData.missions.missionsCompleted.Count == 0) {		
					if(ClientManager.client.userData.missions.activeMissions[0].state == MissionDef.State.READY_TO_COMPLETE) {
						ShowQuestsHint();
					} else {
						DialogueManager.ShowDialogue("V_PHQ2","OK",ScaleAlignment.CENTER,delegate() {
							ShowQuestsHint();
						});
					}
				} 
				else if(ClientManager.client.userData.missions.missionsCompleted.Count == 1) {
					if(ClientManager.client.userData.missions.activeMissions[0].state == MissionDef.State.READY_TO_COMPLETE) {
						ShowQuestsHint();
					} else {
						// After one completed mission, the makers hint is shown only when an
						// armoury exists and the hero's weapon has item id 412.
						if(ClientManager.client.userData.village.GetArmoury() != null && ClientManager.client.userData.profile.hero.GetWeapon().itemId == 412) {
							DialogueManager.ShowDialogue("M_PA","OK",ScaleAlignment.CENTER,delegate() {
								ShowMakersHint();
							});
						}
					}
				} 
				else {
					// With two or more missions complete, a region "a" defence that has placeables
					// but no attacks yet leads to the region hint. The hint appears only if the
					// player is still on the world layer when the dialogue closes, because the
					// code below may switch to a region.
					if(ClientManager.client.userData.defences.GetDefenceByRegion("a").data.placeables.Count > 0 && ClientManager.client.userData.stats.attackRank.total == 0) {
						DialogueManager.ShowDialogue("M_PD2","OK",ScaleAlignment.CENTER,delegate() {
							if(mapLayer == Layer.WORLD) {
								ShowMerilasHint();
							}
						});
					}
				}
			}
		}
				
		// final ranked up victory
		if(ClientManager.client.userData.stats.attackRank.total == 1 && PlayerPrefs.GetInt("hasSeenFinalDialogue5",0) == 0) {
			// The "hasSeenFinalDialogue5" preference makes this dialogue show once per device.
			// Forcing lastMapLayer to WORLD before it is read below makes this launch open on the
			// world view.
			PlayerPrefs.SetInt("hasSeenFinalDialogue5",1);
			GameSceneSettings.lastMapLayer = Layer.WORLD;
			DialogueManager.ShowDialogue("T_C","OK",ScaleAlignment.CENTER,delegate() {
				ShowVelriRaHint();
			});
		}

		// start mode
		mapLayer = GameSceneSettings.lastMapLayer;
		// currentRegion is looked up only for a region layer that has a stored region id. The
		// region cases below use it through AutoScout.
		if(mapLayer != Layer.WORLD && GameSceneSettings.lastRegion.Length > 0) {
			currentRegion = CodexWorld.instance.GetRegion(GameSceneSettings.lastRegion);
		}
		// For a region layer, the world area is hidden and the region area is shown at once, with
		// no zoom, and scouting starts before RefreshMap draws the region.
		switch(mapLayer) {
			case Layer.WORLD:
				
				break;
			case Layer.REGION_A:
				scrollAreaWorld.gameObject.SetActive(false);
				scrollAreaRegionA.gameObject.SetActive(true);
				scrollAreaRegionB.gameObject.SetActive(false);
				currentScrollAreaRegion = scrollAreaRegionA;
				currentRegionMapIcons = regionAMapIcons;
				
				AutoScout();
				break;
			case Layer.REGION_B:
				scrollAreaWorld.gameObject.SetActive(false);
				scrollAreaRegionA.gameObject.SetActive(false);
				scrollAreaRegionB.gameObject.SetActive(true);
				currentScrollAreaRegion = scrollAreaRegionB;
				currentRegionMapIcons = regionBMapIcons;
				AutoScout();
				break;
		}
		// RefreshMap draws the layer's content, which fills myDefenceMapIcons; the defence hint
		// below reads element 0 of that list.
		RefreshMap();

		// my defence (should be called AFTER refresh)
		if(ClientManager.client.userData.defences.GetDefencesCount() > 0 && ClientManager.client.userData.village.IsEmpty()) {
			// A player who owns a defence but has an empty village is pointed at the defence icon.
			DialogueManager.ShowDialogue("T_2","OK",ScaleAlignment.CENTER,delegate() {
				ShowMyDefenceHint();
			});
		}
		
		// Starts the once-a-second refresh of icons, badges and notifications.
		StartCoroutine(DoTimedUpdate());
		TrackingManager.Track("MapLoad",ClientManager.client.userData.resources.crystal.GetAmount());
		
		TrackingManager.TrackGAScreen("Map");
		
		// These checks come after drawing so the level, news, mail, event and mission badges
		// reflect the scene as drawn. The two ClientManager process calls run last.
		ClientManager.client.userData.resources.ProcessXpLevelChangeCheck();
		ClientManager.client.userData.profile.CheckNews();
		this.CheckLatestMail();
		this.CheckLatestChat();
		this.CheckLatestAllianceFeed();
		this.CheckLatestEvent();
		this.RefreshMissionNumber();

		ClientManager.ProcessOffline();
		ClientManager.ProcessNoConnection();
	}

	/// <summary>
	/// Every button feeds into HandleinputAction, which tells them apart by reference. Each += here
	/// has a matching -= in OnDisable, and a new subscription must be added to both so the handler
	/// is not left attached to client data after the map goes away.
	/// </summary>
	void OnEnable() {
		SessionHandler.onNewSession += HandleonNewSession;
		myVillageButton.inputAction += HandleinputAction;
		velriraButton.inputAction += HandleinputAction;
		trophyInfo.inputElement.inputAction += HandleinputAction;
		armyRatingInfo.inputElement.inputAction += HandleinputAction;
		dailyCrystalRewardButton.inputElement.inputAction += HandleinputAction;
		
		myVillageShortcutButton.inputAction += HandleinputAction;
		velriraShortcutButton.inputAction += HandleinputAction;
		returnToWorldIconButton.inputAction += HandleinputAction;
		locationEditorButton.inputAction += HandleinputAction;
		scoutButton.inputAction += HandleinputAction;
		heroButton.inputAction += HandleinputAction;
		mailButton.inputAction += HandleinputAction;
		chatButton.inputAction += HandleinputAction;
		guildButton.inputAction += HandleinputAction;
		questsButton.inputAction += HandleinputAction;
		troopsButton.inputAction += HandleinputAction;
		merchantsButton.inputAction += HandleinputAction;
		leaderboardButton.inputAction += HandleinputAction;
		eventButton.inputAction += HandleinputAction;
		currentPromoInfo.inputElement.inputAction += HandleinputAction;
		settingsButton.inputAction += HandleinputAction;
		foreach(RegionButton btn in regionButtons) {
			btn.inputElement.inputAction += HandleinputAction;
		}
		ClientManager.client.userData.village.OnUpdated += HandleOnVillageUpdated;
		ClientManager.client.userData.resources.onUpdateXPLevel += HandleonUpdateXPLevel;
		ClientManager.client.User.onNewMail += HandleOnNewMail;
		ClientManager.client.userData.onUpdated += HandleOnUserDataUpdated;
		ClientManager.client.OnLogin += HandleOnLogin;
		ClientManager.client.userData.resources.gold.onUpdateAmount += HandleonUpdateGoldAmount;
		
		ClientManager.client.userData.missions.onCheckTriggered += HandleonMissionsCheckTriggered;
		
		WindowManager2.GetInstance ().OnAllWindowsClosed += HandleOnAllWindowsClosed;
		windowManager = WindowManager2.GetInstance ();
		
		// The subscriptions above are made first, so any level change raised during these checks
		// reaches HandleonUpdateXPLevel. TriggerCheckXPLevel then opens the level-up window for
		// any pending level.
		ClientManager.client.userData.resources.CheckXP();
		TriggerCheckXPLevel();
		ClientManager.client.userData.village.CheckLevelNotifications();
		
		StartCoroutine(ClientManager.client.userData.profile.CheckNews());
		
		FreezerStoreManager.instance.TriggerCheckPurchases();
		
		CodexGeneral.OnUpdate += HandleCodexGeneralUpdated;
	}

	void HandleonNewSession() {
		
	}

	void OnApplicationPause(bool pause) {

	}

	/// <summary>
	/// Mirrors OnEnable. It detaches from the cached windowManager rather than looking the manager
	/// up again.
	/// </summary>
	void OnDisable() {
		SessionHandler.onNewSession -= HandleonNewSession;
		myVillageButton.inputAction -= HandleinputAction;
		velriraButton.inputAction -= HandleinputAction;
		trophyInfo.inputElement.inputAction -= HandleinputAction;
		armyRatingInfo.inputElement.inputAction -= HandleinputAction;
		dailyCrystalRewardButton.inputElement.inputAction -= HandleinputAction;
		
		myVillageShortcutButton.inputAction -= HandleinputAction;
		velriraShortcutButton.inputAction -= HandleinputAction;
		returnToWorldIconButton.inputAction -= HandleinputAction;
		locationEditorButton.inputAction -= HandleinputAction;
		scoutButton.inputAction -= HandleinputAction;
		heroButton.inputAction -= HandleinputAction;
		mailButton.inputAction -= HandleinputAction;
		chatButton.inputAction -= HandleinputAction;
		guildButton.inputAction -= HandleinputAction;
		questsButton.inputAction -= HandleinputAction;
		troopsButton.inputAction -= HandleinputAction;
		merchantsButton.inputAction -= HandleinputAction;
		leaderboardButton.inputAction -= HandleinputAction;
		eventButton.inputAction -= HandleinputAction;
		currentPromoInfo.inputElement.inputAction -= HandleinputAction;
		settingsButton.inputAction -= HandleinputAction;
		foreach(RegionButton btn in regionButtons) {
			btn.inputElement.inputAction -= HandleinputAction;
		}
		ClientManager.client.userData.village.OnUpdated -= HandleOnVillageUpdated;
		ClientManager.client.userData.resources.onUpdateXPLevel -= HandleonUpdateXPLevel;
		ClientManager.client.User.onNewMail -= HandleOnNewMail;
		ClientManager.client.userData.onUpdated -= HandleOnUserDataUpdated;
		ClientManager.client.OnLogin -= HandleOnLogin;
		ClientManager.client.userData.resources.gold.onUpdateAmount -= HandleonUpdateGoldAmount;
		ClientManager.client.userData.missions.onCheckTriggered -= HandleonMissionsCheckTriggered;
		
		windowManager.OnAllWindowsClosed -= HandleOnAllWindowsClosed;
		
		CodexGeneral.OnUpdate -= HandleCodexGeneralUpdated;
	}

	/// <summary>
	/// A mission check can change the ready and new counts, so the quest badge is redrawn.
	/// </summary>
	void HandleonMissionsCheckTriggered ()
	{
		RefreshMissionNumber();
	}
	
	void HandleOnVillageUpdated ()
	{
		ClientManager.client.userData.village.CheckLevelNotifications();
	}
	
	void HandleCodexGeneralUpdated ()
	{
		ClientManager.client.userData.resources.ProcessXpLevelChangeCheck();
	}

	/// <summary>
	/// Serves at most one queued prompt per call, in a fixed priority. The first seven flags each
	/// show their dialogue or window and return, so lower flags wait until the next time all
	/// windows close. Clearing a flag before its dialogue opens keeps that dialogue's own close
	/// from firing it again.
	/// </summary>
	void HandleOnAllWindowsClosed ()
	{
		if(isPromptPostFirstMission) {
			isPromptPostFirstMission = false;
			DialogueManager.ShowDialogue("M_EA1","OK",ScaleAlignment.CENTER,delegate() {
				ShowAvatarHint();
			});
			return;
		}
		else if(isPromptBuildArmoury) {
			isPromptBuildArmoury = false;
			DialogueManager.ShowDialogue("M_P0","OK",ScaleAlignment.CENTER,delegate() {
				ShowEnterVillageHint();
			});
			return;
		}
		else if(isPromptSecondMission) {
			isPromptSecondMission = false;
			DialogueManager.ShowDialogue("V_ES2","OK",ScaleAlignment.CENTER,delegate() {
				ShowMyDefenceHint();
			});
			return;
		}
		else if(isPromptPostRegister) {
			isPromptPostRegister = false;
			DialogueManager.ShowDialogue("ST_PR","OK",ScaleAlignment.CENTER,delegate() {
				DialogueManager.ShowDialogue("ST_PR1","OK",ScaleAlignment.CENTER,delegate() {
					ShowMyDefenceHint();
				});
			});
			return;
		}
		else if(isPromptEquipDagger) {
			isPromptEquipDagger = false;
			ShowAvatarHint();
			return;
		}
		else if(isPromptRegister) {
			isPromptRegister = false;
			WindowManager2.GetInstance().OpenWindowOverlay<RegisterMenu>();
			return;
		}
		else if(isThrowRateUs) {
			isThrowRateUs = false;
			WindowManager2.GetInstance().OpenWindowOverlay<RateGamePreMenu>();
			return;
		}
		else {
			// The DoPrompt calls do not return, so a later hint in this block can replace the
			// arrow they set. On a region layer they point at the back button and keep their flag,
			// so the prompt comes back once the player is on the world view.
			DoPromptUpgradeHeadquarters();
			if(isPromptUpgradeMine) {
				isPromptUpgradeMine = false;
				myDefenceMapIcons[0].QueueHint(HintArrow.Type.UPGRADE_MINE);
				ShowMyDefenceHint();
				return;
			}
			DoPromptArmouryCraft();
			DoPromptArmouryCraftCommonChainmail();		
			
			if(isPromptHeroEquip) {
				isPromptHeroEquip = false;
				ShowAvatarHint();
				return;
			}
			if(isPromptHeroEquipCommonChainmail) {
				isPromptHeroEquipCommonChainmail = false;
				ShowAvatarHint();
				return;
			}

			if(isPromptGuilds) {
				isPromptGuilds = false;
				ShowGuildsHint();
				return;
			}

			if(isPromptPurchaseSickle) {
				isPromptPurchaseSickle = false;
				ShowMarketHint();
				return;
			}
			if(isPromptPurchaseFireStrike) {
				isPromptPurchaseFireStrike = false;
				ShowMarketHint();
				return;
			}
			if(isPromptRecruitTroop) {
				isPromptRecruitTroop = false;
				ShowTroopsHint();
				return;
			}
			// This flag does not return, so the architect and region hints below still run after
			// the defence hint.
			if(isPromptMerilasMine) {
				isPromptMerilasMine = false;
				ShowMyDefenceHint();
			}
			DoPromptBuildArchitect ();
			
			if(mapLayer == Layer.WORLD) {
				// The region hint waits while the player is inside a region and keeps its flag
				// until windows close on the world layer.
				if(isShowMerilasHint) {
					isShowMerilasHint = false;
					ShowMerilasHint();
					return;
				}
			}
		}
		
		// Reached only when no branch above returned. It restores the arrow that was hidden when
		// settings opened, then forgets it so it is restored only once.
		if(previousHintSetup != null) GlobalAssetManager.GetInstance().ShowHintArrow(previousHintSetup);
		previousHintSetup = null;
	}
	
	/// <summary>
	/// For a guest with an empty village, a change whose old amount is between 1 and 29 inclusive
	/// starts two dialogues that end at the village hint. For example, an old amount of 25 triggers
	/// them, but 30 or 0 does not. Every gold change also re-checks missions.
	/// </summary>
	void HandleonUpdateGoldAmount (int oldAmount, int newAmount, bool isInstant)
	{
		if(!ClientManager.client.isLoggedIn && ClientManager.client.userData.village.IsEmpty()) {
			if(oldAmount < 30 && oldAmount > 0) {
				DialogueManager.ShowDialogue("M_GC","OK",ScaleAlignment.CENTER,delegate() {		
					DialogueManager.ShowDialogue("V_PR","OK",ScaleAlignment.CENTER,delegate() {		
						ShowEnterVillageHint();	
					});
				});
			}	
		}

		ClientManager.client.userData.missions.TriggerCheck();
	}
	
	/// <summary>
	/// After login, a player with a village gets any tutorial arrow hidden.
	/// </summary>
	void HandleOnLogin ()
	{
		if(!ClientManager.client.userData.village.IsEmpty()) {
			GlobalAssetManager.GetInstance().HideHintArrow();
		}
	}

	/// <summary>
	/// Village-dependent buttons need a non-empty village, and the social buttons also need login.
	/// Troops needs a barracks and army rating needs a training camp. The promo button needs the
	/// promo level from CodexGeneral. After the buttons are set, the current layer's content is
	/// drawn.
	/// </summary>
	void RefreshMap ()
	{
		topInfo.gameObject.SetActive(!ClientManager.client.userData.village.IsEmpty());
		trophyInfo.gameObject.SetActive(ClientManager.client.isLoggedIn);
		mailButton.gameObject.SetActive(ClientManager.client.isLoggedIn && !ClientManager.client.userData.village.IsEmpty());
		chatButton.gameObject.SetActive(ClientManager.client.isLoggedIn && !ClientManager.client.userData.village.IsEmpty());
		guildButton.gameObject.SetActive(ClientManager.client.isLoggedIn && !ClientManager.client.userData.village.IsEmpty());
		questsButton.gameObject.SetActive(!ClientManager.client.userData.village.IsEmpty());
		troopsButton.gameObject.SetActive(ClientManager.client.userData.village.GetBarracks() != null);
		armyRatingInfo.gameObject.SetActive(ClientManager.client.userData.village.GetTrainingCamp() != null);
		// This guildButton assignment runs after the earlier one and so decides the button's
		// state; it adds the minimum guild level to the login and village conditions.
		guildButton.gameObject.SetActive(ClientManager.client.isLoggedIn && !ClientManager.client.userData.village.IsEmpty() && ClientManager.client.userData.resources.xpStatus.currentLevel.id >= CodexGeneral.instance.minGuildLevel);
		merchantsButton.gameObject.SetActive(ClientManager.client.isLoggedIn && !ClientManager.client.userData.village.IsEmpty());
		leaderboardButton.gameObject.SetActive(ClientManager.client.isLoggedIn && !ClientManager.client.userData.village.IsEmpty());
		eventButton.gameObject.SetActive(CodexGeneral.instance.GetActiveEvent() != null && CodexGeneral.instance.GetActiveEvent().IsRunning());
		currentPromoInfo.gameObject.SetActive(ClientManager.client.userData.resources.xpStatus.currentLevel.id >= CodexGeneral.instance.promoButtonLevel);
		
		switch(mapLayer) {
			case Layer.WORLD: DrawWorldContent(); break;
			case Layer.REGION_A: DrawRegionContent("a"); break;
			case Layer.REGION_B: DrawRegionContent("b"); break;
		}
		// The location editor button is turned on only here, for logged-in users whose
		// creatorPrivilege is above 0. Start hides it first.
		if(ClientManager.client.isLoggedIn) {
			if(ClientManager.client.User.creatorPrivilege > 0) {
				locationEditorButton.gameObject.SetActive(true);
			}
		}

	}

	/// <summary>
	/// Marks a pending level-up and redraws, since several buttons depend on level.
	/// TriggerCheckXPLevel consumes the mark.
	/// </summary>
	void HandleonUpdateXPLevel ()
	{
		isNewLevel = true;
		RefreshMap();
	}
	
	/// <summary>
	/// Handles each pending level-up once. The flag is cleared first, then tracking events are sent
	/// with the new level id and the level-up overlay opens. totalPlayTime is multiplied by 1000 as
	/// a long for the timing event.
	/// </summary>
	public void TriggerCheckXPLevel() {
		if(isNewLevel) {
			isNewLevel = false;
			int newLevel = ClientManager.client.userData.resources.xpStatus.currentLevel.id;
			TrackingManager.Track("LevelUp",newLevel);
			TrackingManager.TrackGAEvent("Player","Level Up","Level "+newLevel);
			TrackingManager.TrackTiming("Player2",ClientManager.client.userData.profile.totalPlayTime*1000L,"Level "+newLevel);
			
			TrackingManager.TrackUnity("LevelUp", new Dictionary<string,object>() { {"level", newLevel} });
			TrackingManager.TrackAdjust("LevelUp"+newLevel,new Dictionary<string,string>() { {"level", newLevel.ToString()} });
			
			WindowManager2.GetInstance().OpenWindowOverlay<LevelUpMenu>();
		}
	}
	
	public void TriggerCheckMineXPLevel() {
		
	}

	/// <summary>
	/// Input is ignored while any window is open and during zoom phases 1 and 2, but phases 3 and 4
	/// still accept it. While a hint arrow targets an element, only that element, settings and
	/// return-to-world respond. DOWN only sets isButtonInteracting. UP compares the element with
	/// each known button in turn, and region buttons are matched last.
	/// </summary>
	void HandleinputAction (InputElement element, InputElement.InputAction action, IInput input)
	{
		if(WindowManager2.GetInstance().currentWindow != null) return;
		if(isZooming1 || isZooming2) return;
		if(element != settingsButton && element != returnToWorldIconButton && GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element) return;
			
		if(action == InputElement.InputAction.DOWN) {
			isButtonInteracting = true;
		} else if(action == InputElement.InputAction.UP) {
			isButtonInteracting = false;
			if (element == locationEditorButton) {
				WindowManager2.GetInstance().OpenWindow<LocationLoadMenu>();
			} else if (element == scoutButton) {
				// Scouting records a Rescout event for the current region, then starts a paid,
				// non-automatic fetch.
				ClientManager.client.userData.missions.ProgressOnRequirementEvent(Requirement.Type.Rescout,currentRegion.id);
				FetchDefencesToAttack(false);
			} else if (element == myVillageShortcutButton || element == myVillageButton) {
				GoToVillage();
			} else if (element == heroButton) {
				OpenMyProfile();
			} else if (element == mailButton) {
				// Opening mail stops the ping and stores the current mail sequence id as read, so
				// CheckLatestMail stays quiet until a different id arrives.
				mailNotification.StopPing();
				ClientManager.client.userData.profile.SetLastReadMail(ClientManager.client.User.currentMailSeqId);
				WindowManager2.GetInstance().OpenWindow<MailMenu>();
			} else if (element == chatButton) {
				OpenChat();
			} else if(element == guildButton) {
				OpenGuild();
			} else if(element == questsButton) {
				OpenMissions();
			} else if(element == troopsButton) {
				OpenTroops();
			} else if(element == merchantsButton) {
				OpenMerchants();
			} else if(element == leaderboardButton) {
				OpenLeaderboard();
			} else if(element == eventButton) {
				OpenEvent();
			} else if(element == currentPromoInfo.inputElement) {
				OpenPromo();
			} else if(element == settingsButton) {
				// Saving the current hint lets HandleOnAllWindowsClosed restore it after the
				// options window closes.
				previousHintSetup = GlobalAssetManager.GetInstance().currentHintSetup;
				GlobalAssetManager.GetInstance().HideHintArrow();
				WindowManager2.GetInstance().OpenWindow<OptionsMenu>();
			} else if(element == velriraButton || element == velriraShortcutButton) {
				OpenVelrira();
			} else if(element == trophyInfo.inputElement) {
				OpenTrophies();
			} else if(element == armyRatingInfo.inputElement) {
				OpenArmyRating();
			} else if(element == dailyCrystalRewardButton.inputElement) {
				OpenDailyCrystalReward();
			} else if (element == returnToWorldIconButton) {
				GlobalAssetManager.GetInstance().HideHintArrow();
				GoToWorld();
			} else {
				foreach(RegionButton regionButton in regionButtons) {
					if(regionButton.inputElement == element) {
						// A region whose requirements are not met shows its coming-soon text
						// instead of zooming in.
						if(Requirement.HasRequirements(ClientManager.client.userData, regionButton.region.requirements)) {
							GoToRegion(regionButton);
						} else {
							WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams () {
								title = regionButton.region.name,
								message = regionButton.region.GetComingSoonText(),
								but1Text = "OK",
								but1Colour = Color.white
							});
						}
						break;
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// An empty village shows a dialogue first and loads the village scene when it closes.
	/// Otherwise the scene loads at once.
	/// </summary>
	void GoToVillage() {
		if(ClientManager.client.userData.village.IsEmpty()) {
			DialogueManager.ShowDialogue("V_PR","OK",ScaleAlignment.CENTER,delegate() {
				SceneLoader.GetInstance().LoadScene("Village");
			});
		} else {
			SceneLoader.GetInstance().LoadScene("Village");
		}
	}
	
	/// <summary>
	/// Each defence icon is collapsed and the arrow and quest ping are cleared before the missions
	/// overlay opens.
	/// </summary>
	void OpenMissions() {
		foreach(MyDefenceMapIcon icon in myDefenceMapIcons) {
			icon.Toggle(false);
		}
		GlobalAssetManager.GetInstance().HideHintArrow();
		mapQuestIconPing.StopPing();
		WindowManager2.GetInstance().OpenWindowOverlay<MissionsMenu>();
	}
	
	/// <summary>
	/// The barracks window opens on the recruit tab. curHintType is reset without being passed to
	/// it.
	/// </summary>
	void OpenTroops() {
		WindowManager2.GetInstance().OpenWindow<VillageBarracksMenu>(new VillageBarracksMenuParams () {
			initPanelType = VillageBarracksTabItem.Type.RECRUIT
		});
		curHintType = HintArrow.Type.NONE;
	}
	
	void OpenMerchants() {
		WindowManager2.GetInstance().OpenWindowOverlay<MarketMenu>(new MarketMenuParams() {
			source = "Map - Sidebar",
			hintType = curHintType
		});
		curHintType = HintArrow.Type.NONE;
	}
	
	void OpenLeaderboard() {
		WindowManager2.GetInstance().OpenWindowOverlay<LeaderboardsMenu>(new LeaderboardsMenuParams() {
			region = "a"
		});
	}
	
	void OpenEvent() {
		eventNotification.SetActive(false);
		WindowManager2.GetInstance().OpenWindowOverlay<EventMenu>(new EventMenuParams() {
			eventInfo = CodexGeneral.instance.GetActiveEvent()
		});
	}
	
	void OpenPromo() {
		WindowManager2.GetInstance ().OpenWindowOverlay<PromoMenu> (new PromoMenuParams () {
			promo = ClientManager.client.currentPromo
		});
	}
	
	void OpenMyProfile () {
		WindowManager2.GetInstance().OpenWindow<MyProfileMenu>(new MyProfileMenuParams() {
			hintType = curHintType
		});
		curHintType = HintArrow.Type.NONE;
	}
	
	void OpenChat() {
		WindowManager2.GetInstance().OpenWindow<PreChatMenu>();
	}
	
	void OpenGuild() {
		GlobalAssetManager.GetInstance().HideHintArrow();
		
		if(ClientManager.client.userData.IsInAlliance()) {
			WindowManager2.GetInstance().OpenWindowOverlay<GuildPlayerMenu>();
		} else {
			WindowManager2.GetInstance().OpenWindowOverlay<GuildMenu>();
		}
	}

	void OpenVelrira ()
	{
		WindowManager2.GetInstance().OpenWindowOverlay<VelriraMenu>();
	}
	
	void OpenTrophies() {
		DialogueManager.ShowDialogue("M_TR","OK");
	}
	
	void OpenArmyRating() {
		DialogueManager.ShowDialogue("M_AR","OK");
	}

	void OpenDailyReward ()
	{
		WindowManager2.GetInstance().OpenWindowOverlay<DailyRewardMenu>();
	}

	/// <summary>
	/// Opens the crystal reward overlay when the day's crystal reward is above 0, and the plain
	/// daily reward overlay otherwise.
	/// </summary>
	void OpenDailyCrystalReward ()
	{
		if(ClientManager.client.userData.profile.GetDailyCrystalReward() > 0) {
			WindowManager2.GetInstance().OpenWindowOverlay<DailyCrystalRewardMenu>();
		} else {
			OpenDailyReward();
		}
	}



 	/// <summary>
 	/// Each hint method follows a target transform and gives an offset from it. A RIGHT rotation
 	/// uses a negative x offset and a LEFT rotation a positive one, which places the arrow beside
 	/// the target on the matching side.
 	/// </summary>
 	public void ShowMarketHint()
	{
		GlobalAssetManager.GetInstance().ShowHintArrow(merchantsButton,HintArrow.DELAY,merchantsButton.transform,HintArrow.Rotation.RIGHT,new Vector3(-20f,0f,-6f),new Vector3(2f,0f,0f),Vector3.one);
	}

	public void ShowGuildsHint()
	{
		GlobalAssetManager.GetInstance().ShowHintArrow(guildButton,HintArrow.DELAY,guildButton.transform,HintArrow.Rotation.LEFT,new Vector3(25f,0f,-6f),new Vector3(-2f,0f,0f),Vector3.one);
	}

	public void ShowAvatarHint()
	{
		GlobalAssetManager.GetInstance().ShowHintArrow(heroButton,HintArrow.DELAY,heroButton.transform,HintArrow.Rotation.LEFT,new Vector3(25f,0f,-6f),new Vector3(-2f,0f,0f),Vector3.one);
	}
	
	/// <summary>
	/// Shown only on the world layer, where region buttons are visible. It targets
	/// regionButtons[0], so that list must not be empty.
	/// </summary>
	public void ShowMerilasHint()
	{
		if(mapLayer == Layer.WORLD) {
			GlobalAssetManager.GetInstance().ShowHintArrow(regionButtons[0].inputElement,HintArrow.DELAY,regionButtons[0].transform,HintArrow.Rotation.RIGHT,new Vector3(-20f,0f,0f),new Vector3(2f,0f,0f),Vector3.one);
		}		
	}
	
	public void ShowIntroMineHint(GameObject iconGO)
	{
		// Unlike the other hints, this one passes null as the input element and follows the given
		// icon object.
		GlobalAssetManager.GetInstance().ShowHintArrow(null,HintArrow.DELAY,iconGO.transform,HintArrow.Rotation.LEFT,new Vector3(20f,0f,0f),new Vector3(-2f,0f,0f),Vector3.one);
	}

	public void ShowQuestsHint()
	{
		GlobalAssetManager.GetInstance().ShowHintArrow(questsButton,HintArrow.DELAY,questsButton.transform,HintArrow.Rotation.LEFT,new Vector3(15f,0f,0f),new Vector3(-2f,0f,0f),Vector3.one);
	}
	
	/// <summary>
	/// Points at the village button and queues the enter-hint menu on the village icon, which
	/// carries the tutorial on after the tap.
	/// </summary>
	public void ShowEnterVillageHint() {
		ShowVillageHint();

		myVillageMapIcon.QueueEnterHintMenu();
	}
	
	public void ShowBackHint() {
		GlobalAssetManager.GetInstance().ShowHintArrow(returnToWorldIconButton,HintArrow.DELAY,returnToWorldIconButton.transform,HintArrow.Rotation.LEFT,new Vector3(16f,0f,0f),new Vector3(2f,0f,0f),Vector3.one);
	}
	
	/// <summary>
	/// Needs at least one defence icon drawn, since it targets element 0.
	/// </summary>
	public void ShowMyDefenceHint()
	{
		GlobalAssetManager.GetInstance().ShowHintArrow(myDefenceMapIcons[0].inputElement,HintArrow.DELAY,myDefenceMapIcons[0].transform,HintArrow.Rotation.RIGHT,new Vector3(-20f,12f,0f),new Vector3(2f,0f,0f),Vector3.one);
	}
	
	void ShowVillageHint() {
		GlobalAssetManager.GetInstance().ShowHintArrow(myVillageButton.GetComponent<InputElement>(),HintArrow.DELAY,myVillageButton.transform,HintArrow.Rotation.RIGHT,new Vector3(-20f,14f,0f),new Vector3(-2f,0f,0f),Vector3.one);
	}

	public void ShowMakersHint ()
	{
		ShowVillageHint();

		myVillageMapIcon.QueueBuildingsHintMenu(HintArrow.Type.CRAFT_LORIAN_DAGGER);
	}
	
	public void ShowTroopsHint ()
	{
		GlobalAssetManager.GetInstance().ShowHintArrow(troopsButton,HintArrow.DELAY,troopsButton.transform,HintArrow.Rotation.RIGHT,new Vector3(-15f,0f,0f),new Vector3(2f,0f,0f),Vector3.one);
	}
	
	public void ShowVelriRaHint ()
	{
		HintArrow.Rotation rot = HintArrow.Rotation.LEFT;
		Vector3 targetOffset = new Vector3(20f,0f,0f);
		
		GlobalAssetManager.GetInstance().ShowHintArrow(velriraButton,HintArrow.DELAY,velriraButton.transform,rot,targetOffset,new Vector3(-2f,0f,0f),Vector3.one);
	}
	
	void ShowScoutHint () {
		GlobalAssetManager.GetInstance().ShowHintArrow(scoutButton,HintArrow.DELAY,scoutButton.transform,HintArrow.Rotation.RIGHT,new Vector3(-20f,0f,0f),new Vector3(2f,0f,0f),Vector3.one);
	}
	
	/// <summary>
	/// Blocked with a dialogue when the player owns defences but has an empty village. Otherwise it
	/// records the region in GameSceneSettings, sets up both animations and starts phase 1. outLoc
	/// is the region's mine in world-area local space: the world slides by 60% of it, and the
	/// region starts 50% of it away from (0,-20). For example, outLoc (10,5) with the world at
	/// (0,0) ends the world at (-6,-3), and the region moves from (5,-17.5) to (0,-20).
	/// </summary>
	private void GoToRegion(RegionButton regionButton) {
		GlobalAssetManager.GetInstance().HideHintArrow();
		if(ClientManager.client.userData.defences.GetDefencesCount() > 0 && ClientManager.client.userData.village.IsEmpty()) {

			DialogueManager.ShowDialogue("ST_2");
			return;	
		}
		
		currentRegion = regionButton.region;
		GameSceneSettings.region = currentRegion;
		
		float zoomDuration = 0.3f;
		regionZoomOffsetX = -1.5f;
		regionZoomOffsetY = 0.6f;
					
		// zoom in to mine
		isZooming1 = true;
		mapCurrentLabel.Disappear();
		startZoom1Time = Time.time;
			
		scrollAreaWorldStartPos = scrollAreaWorld.transform.localPosition;
		scrollAreaWorldEndPos = scrollAreaWorld.transform.localPosition;
			
		Vector3 outLoc = scrollAreaWorld.transform.InverseTransformPoint(regionButton.mineLocation.position);
		scrollAreaWorldEndPos.x -= outLoc.x*0.6f;
		scrollAreaWorldEndPos.y -= outLoc.y*0.6f;

		// Only ids "a" and "b" choose a scroll area; any other id keeps the area set earlier.
		if(currentRegion.id == "a") {
			currentScrollAreaRegion = scrollAreaRegionA;
			currentRegionMapIcons = regionAMapIcons;
		} else if(currentRegion.id == "b") {
			currentScrollAreaRegion = scrollAreaRegionB;
			currentRegionMapIcons = regionBMapIcons;
		}
			
		currentScrollAreaRegion.transform.localPosition = new Vector3(0f,-20f,currentScrollAreaRegion.transform.localPosition.z);
			
		scrollAreaRegionStartPos = currentScrollAreaRegion.transform.localPosition;
		scrollAreaRegionStartPos.x += outLoc.x*0.5f;
		scrollAreaRegionStartPos.y += outLoc.y*0.5f;
			
		scrollAreaRegionEndPos = currentScrollAreaRegion.transform.localPosition;
	}
	
	/// <summary>
	/// Starts phase 3. The region's end position pushes it further along its entry offset: end =
	/// current + 1.6 × the start saved on entry. For example, current (0,-20) and saved start
	/// (5,-17.5) give an end of (8,-48). If the scene opened straight into a region, the saved
	/// start is still (0,0,0), so the end equals the current position.
	/// </summary>
	private void GoToWorld() {
		// strt zoom out
		isZooming3 = true;
		mapCurrentLabel.Disappear();
		startZoom3Time = Time.time;
			
		scrollAreaRegionEndPos = currentScrollAreaRegion.transform.localPosition;
		scrollAreaRegionEndPos.x += scrollAreaRegionStartPos.x*1.6f;
		scrollAreaRegionEndPos.y += scrollAreaRegionStartPos.y*1.6f;
			
		scrollAreaRegionStartPos = currentScrollAreaRegion.transform.localPosition;
	}

	/// <summary>
	/// Runs once the world view has settled. With no defences the region hint shows, then any
	/// queued headquarters, armoury and architect prompts run.
	/// </summary>
	void CheckWorldViewHint ()
	{
		if(ClientManager.client.userData.defences.GetDefencesCount() == 0) ShowMerilasHint();
		DoPromptUpgradeHeadquarters();
		DoPromptArmouryCraft();
		DoPromptBuildArchitect();
	}
	
	/// <summary>
	/// Any new-mail event starts the red ping, whatever the amount.
	/// </summary>
	void HandleOnNewMail (int amount)
	{
		mailNotification.StartPing (Color.red);
	}
	
	/// <summary>
	/// Re-initialises each defence icon whose region matches an updated defence. Icons for regions
	/// without a defence are left as they are.
	/// </summary>
	void HandleOnUserDataUpdated ()
	{
		foreach(UserDefenceDef def in ClientManager.client.userData.defences.GetDefences()) {
			foreach(MyDefenceMapIcon icon in myDefenceMapIcons) {
				if(icon.myDefence.regionId == def.regionId) {
					icon.Init(def);
				}
			}
		}
	}
	
	/// <summary>
	/// Runs only for a logged-in player who owns a defence in the current region. Cached scouted
	/// defences are drawn without a request. With none cached and gold to award for cleared scouts,
	/// it records a ClearScout event and opens ClearedScoutsMenu, fetching when that menu closes.
	/// Otherwise it fetches at once.
	/// </summary>
	void AutoScout() {
		if(ClientManager.client.isLoggedIn && ClientManager.client.userData.defences.GetDefenceByRegion(currentRegion.id) != null) {
			int sec = 0;
			if(currentRegion.id == "a") sec = ClientManager.client.userData.profile.lastScouted.sec;
			else if(currentRegion.id == "b") sec = ClientManager.client.userData.profile.lastScoutedB.sec;
			
				List<UserDefenceDef> defences = GameSceneSettings.GetScoutedDefencesByRegion(currentRegion.id);
				if(defences.Count > 0) {
					// use kept defences
					DrawPlayerIcons(defences);
				} else if(GameSceneSettings.clearedScoutGoldToAward > 0) {
					ClientManager.client.userData.missions.ProgressOnRequirementEvent(Requirement.Type.ClearScout,currentRegion.id,-1);
					
					WindowManager2.GetInstance().OpenWindowOverlay<ClearedScoutsMenu>(new ClearedScoutsMenuParams() {
						regionId = currentRegion.id,
						closeFunc = delegate() {
							FetchDefencesToAttack(true);
						}
					});
				} else {
					FetchDefencesToAttack(true);
				}
		}
	}

	/// <summary>
	/// Automatic calls cost 0, and manual calls cost the region's level-based gold price. With
	/// enough gold or no cost, the request carries the region's scout amount, the attack rank
	/// amount and the owners already cached for the region. Automatic fetches go straight to the
	/// client and reply to HandleFetchComplete1. Manual fetches go through a "Searching" overlay
	/// that resolves to HandleFetchComplete. The last-scouted time is set when the request is sent,
	/// not on reply.
	/// </summary>
	void FetchDefencesToAttack (bool isAuto)
	{
		Debug.Log("FetchDefencesToAttack - isAuto:"+isAuto);
		GlobalAssetManager.GetInstance().HideHintArrow();
		
		scoutCost = currentRegion.GetScoutGoldCostByLevel();
		if(isAuto) scoutCost = 0;
		
		if(scoutCost <= 0 || ClientManager.client.userData.resources.gold.CanSpend(scoutCost)) {
			List<FreezerRequest> requests = new List<FreezerRequest>();
			List<string> existingCaptures = new List<string>();
			foreach(UserDefenceDef captured in GameSceneSettings.GetScoutedDefencesByRegion(currentRegion.id)) {
				existingCaptures.Add(captured.owner);
			}
			
			requests.Add(new FetchDefencesToAttackRequest(currentRegion.scoutAmount, currentRegion.id, ClientManager.client.userData.stats.attackRank.amount, existingCaptures));
			if(isAuto) {
				ClientManager.client.Send (requests[0] as FetchDefencesToAttackRequest, HandleFetchComplete1);
			} else {
				WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(new TinyMessageMenuParams () {
					message = "Searching",
					requests = requests,
					resolveFunc = HandleFetchComplete
				});
			}
			ClientManager.client.userData.profile.SetLastScouted(currentRegion.id);
			GameSceneSettings.hasAttackedSinceScout = false;
		} else {
			// When gold is short, the overlay asks for the difference; a cost of 50 with 20 held
			// asks for 30. Confirming retries with the same isAuto value.
			WindowManager2.GetInstance(WindowManagerType.CORE).OpenWindowOverlay<NotEnoughGoldMenu>(new NotEnoughGoldMenuParams () {
				goldNeeded = scoutCost - ClientManager.client.userData.resources.gold.GetAmount(),
				goldMessage = "scout for other players",
				confirmFunc = delegate () {
					FetchDefencesToAttack(isAuto);
				}
			});

		}

		// Tracking runs on every path, including the not-enough-gold path.
		TrackingManager.Track("ScoutPVP");
		
		TrackingManager.TrackGAEvent("Map","Scout PvP",currentRegion.id.ToString());
		TrackingManager.TrackUnity("ScoutPvP",new Dictionary<string,object>() { {"region", currentRegion.id} });
	}
	/// <summary>
	/// Converts a direct client reply into HandleFetchComplete's json, success and message form. An
	/// error's description is upper-cased for the alert.
	/// </summary>
	private void HandleFetchComplete1 (FetchDefencesToAttackRequest req, AuthWWW.Result res) 
	{
		JSONWrapper json = res.json;
		string message = string.Empty;
		bool success = false;
		
		if(res.error == null) {
			message = "Scouted!";
			success = true;
		} else {
			message = res.error.desc.ToUpper();
			success = false;
		}

		HandleFetchComplete(json, success, message);
	}

	/// <summary>
	/// On success, gold is charged only now, and only when scoutCost is above 0. The "users" and
	/// "alliances" arrays are matched to "defences" by index, so each needs at least as many
	/// entries as there are defences. The defences are drawn and then cached for the region, which
	/// lets AutoScout redraw them later without a request.
	/// </summary>
	private void HandleFetchComplete (JSONWrapper json, bool success, string message)
	{
		if(success) {
			if(scoutCost > 0) ClientManager.client.userData.SubmitCommand(new SpendGoldCommand() { amount = scoutCost, log = "Scouted "+currentRegion.name+" using "+scoutCost+" Gold" });
			
	
			List<string> users = new List<string>();
			json.Get ("users",ref users);
			
			List<string> alliances = new List<string>();
			json.Get ("alliances",ref alliances);

			List<UserDefenceDef> defences = new List<UserDefenceDef>();
			json.Get<UserDefenceDef>("defences", ref defences);
			
			int count = 0;
			for(int i = 0; i < defences.Count; i++) {
				defences[i].owner = users[count];
				defences[i].alliance = alliances[count];
				count++;
			}
		
			DrawPlayerIcons(defences);
			
			GameSceneSettings.SetScoutedDefences(currentRegion.id, defences);
		} else {
			WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>(new AlertMenuParams () {
				title = "OOPS",
				message = message,
				but1Text = "OK"
			});
		}
	}
	
	/// <summary>
	/// Sets the layer and saves it so the scene reopens on the world view. The village button shows
	/// only when the player has defences, and the region-only buttons are hidden.
	/// </summary>
	private void DrawWorldContent() {
		mapLayer = Layer.WORLD;
		mapCurrentLabel.Refresh("WORLD");
		GameSceneSettings.lastMapLayer = mapLayer;
		
		myVillageButton.gameObject.SetActive(ClientManager.client.userData.defences.GetDefences().Count > 0);
		scoutButton.gameObject.SetActive(false);
		velriraShortcutButton.gameObject.SetActive(false);
		myVillageShortcutButton.gameObject.SetActive(false);

		returnToWorldIconButton.gameObject.SetActive(false);
		
		DrawRegions();
		DrawMyDefencesWorld();
	}
	
	private void DrawRegions()
	{
		foreach(RegionButton rb in regionButtons) {
			rb.Init(CodexWorld.instance.GetRegion(rb.regionId));
		}
	}
	
	/// <summary>
	/// Sets the layer from the id; ids other than "a" and "b" leave it unchanged. It saves the
	/// layer and region id so the scene reopens here. Every earlier location, expedition and intro
	/// mine object is destroyed. Then it draws either the locations, if the player owns a defence
	/// in the region, or the intro mine site, and then the player's own defence.
	/// </summary>
	private void DrawRegionContent(string regionId) {
		if(regionId == "a") mapLayer = Layer.REGION_A;
		else if(regionId == "b") mapLayer = Layer.REGION_B;
		GameSceneSettings.lastMapLayer = mapLayer;
		GameSceneSettings.lastRegion = currentRegion.id;
		
		mapCurrentLabel.Refresh(currentRegion.name);
		
		foreach(LocationMapIcon locMapIcon in locationIcons) {
			Destroy(locMapIcon.gameObject);
		}
		locationIcons.Clear();
		foreach(ExpeditionMapIcon expMapIcon in expeditionIcons) {
			Destroy(expMapIcon.gameObject);
		}
		expeditionIcons.Clear();
		foreach(GameObject go in regionContentIcons) {
			Destroy(go);
		}
		regionContentIcons.Clear();
		
		if(ClientManager.client.userData.defences.GetDefenceByRegion(regionId) != null) {
			DrawLocations();
		} else {
			DrawIntroMine(regionId);
		}
		DrawMyDefencesRegion();
		
		// Expeditions and the scout button need login and a defence in this region. The gold cost
		// label shows only for a logged-in player when the cost is above 0.
		if(ClientManager.client.isLoggedIn && ClientManager.client.userData.defences.GetDefenceByRegion(currentRegion.id) != null) {
			DrawExpeditions(currentRegion);
		}
		
		scoutButton.gameObject.SetActive(ClientManager.client.isLoggedIn && ClientManager.client.userData.defences.GetDefenceByRegion(currentRegion.id) != null);
		scoutButtonGoldCost.gameObject.SetActive(false);
		if(ClientManager.client.isLoggedIn) {
			int goldCost = currentRegion.GetScoutGoldCostByLevel();
			if(goldCost <= 0) {
				// hide cost
				scoutButtonGoldCost.gameObject.SetActive(false);
			} else {
				// show cost
				scoutButtonGoldCost.gameObject.SetActive(true);
				scoutButtonGoldCost.UpdateValue(goldCost);
			}
		}
		returnToWorldIconButton.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Creates one icon per expedition at its codex position with z 0 and scale 1, and tracks each
	/// one so the timed update refreshes it and the next region draw destroys it.
	/// </summary>
	void DrawExpeditions (RegionInfo region) {
		foreach(ExpeditionInfo expInfo in region.expeditions) {		
			GameObject go = (GameObject)Instantiate(expeditionIconPrefab);
			go.transform.parent = currentRegionMapIcons;
			go.transform.localPosition = new Vector3(expInfo.position.x,expInfo.position.y,0f);
			go.transform.localScale = Vector3.one;
			ExpeditionMapIcon mapIcon = go.GetComponent<ExpeditionMapIcon>();
			expeditionIcons.Add(mapIcon);
			mapIcon.Init(expInfo);
		}
	}
	
	/// <summary>
	/// Skips any intro mine location and any location whose visibility requirements the player does
	/// not meet.
	/// </summary>
	private void DrawLocations() {
		foreach(LocationInfo locInfo in CodexLocations.instance.GetLocationsByRegion(currentRegion.id)) {
			if(CodexWorld.instance.IsLocationIntroMine(locInfo.id) || !Requirement.HasRequirements(ClientManager.client.userData, locInfo.visReq)) continue;
			GameObject go = (GameObject)Instantiate(locationIconPrefab);
			go.transform.parent = currentRegionMapIcons;
			go.transform.localPosition = new Vector3(locInfo.position.x,locInfo.position.y,0f);
			go.transform.localScale = Vector3.one;
			LocationMapIcon mapIcon = go.GetComponent<LocationMapIcon>();
			locationIcons.Add(mapIcon);
			mapIcon.Init(locInfo);
		}
	}
	
	
	/// <summary>
	/// Destroys the previous defence icons and creates one per defence, each at local zero under
	/// the mineLocation of the region button whose region id matches. Every defence's region
	/// therefore needs a region button.
	/// </summary>
	private void DrawMyDefencesWorld() {
		foreach(MyDefenceMapIcon mapIcon in myDefenceMapIcons) {
			Destroy(mapIcon.gameObject);	
		}
		myDefenceMapIcons.Clear();
		
		foreach(UserDefenceDef def in ClientManager.client.userData.defences.GetDefences()) {	
			GameObject go = (GameObject)Instantiate(myDefenceIconPrefab);
			RegionButton rb = regionButtons.Find(delegate(RegionButton obj) {
				return obj.region.id == def.regionId;
			});
			go.transform.parent = rb.mineLocation;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			
			MyDefenceMapIcon mapIcon = go.GetComponent<MyDefenceMapIcon>();
			
			myDefenceMapIcons.Add(mapIcon);
			mapIcon.Init(def);
		}
	}
	
	/// <summary>
	/// Places an unowned purchase site at the origin of the region's icons. It builds an unsaved
	/// CORRUPTED-faction defence whose terrain uses the first level's section count and the
	/// region's sections, attaches it to the intro mine location's info, and initialises the icon.
	/// The hint arrow appears only in region "a".
	/// </summary>
	void DrawIntroMine(string id) {
		// draw site for clicking then a dialog confirm purchase
		GameObject go = (GameObject)Instantiate(addDefenceIconPrefab);
		go.transform.parent = currentRegionMapIcons;
		go.transform.localPosition = new Vector3(0f,0f,0f);
		go.transform.localScale = Vector3.one;

		IntroMineMapIcon mapIcon = go.GetComponent<IntroMineMapIcon>();
		regionContentIcons.Add(go);
		
		LocationInfo locInfo = CodexLocations.instance.GetLocationById(currentRegion.introMineLocation);
		UserDefenceDef defence = new UserDefenceDef();
		defence.data = new DefenceDataDef();
		defence.factionType = FactionType.CORRUPTED;
		defence.regionId = currentRegion.id;
		defence.data.CreateTerrain(defence.regionId,currentRegion.levels[0].numSections,currentRegion.sections);
		locInfo.defence = defence;
		mapIcon.Init(locInfo);

		if(currentRegion.id == "a") {
			ShowIntroMineHint(go);
		}
	}
	
	/// <summary>
	/// Draws at most one icon, for the player's defence in the current region, at that region's
	/// fixed mine position.
	/// </summary>
	private void DrawMyDefencesRegion() {
		foreach(MyDefenceMapIcon mapIcon in myDefenceMapIcons) {
			Destroy(mapIcon.gameObject);	
		}
		myDefenceMapIcons.Clear();

		if(ClientManager.client.userData.defences.GetDefenceByRegion(currentRegion.id) != null) {
			UserDefenceDef def = ClientManager.client.userData.defences.GetDefenceByRegion(currentRegion.id);
			
			GameObject go = (GameObject)Instantiate(myDefenceIconPrefab);
			go.transform.parent = currentRegionMapIcons;
			go.transform.localPosition = RegionInfo.GetMyMinePosition(currentRegion.id);
			go.transform.localScale = Vector3.one;

			MyDefenceMapIcon mapIcon = go.GetComponent<MyDefenceMapIcon>();
			
			myDefenceMapIcons.Add(mapIcon);
			mapIcon.Init(def);
		}
	}
	
	/// <summary>
	/// Replaces all enemy icons. A defence with a stored mapPosition reuses it. Others go on a ring
	/// of radius 30 to 40 centred at (0,-15), starting at a random angle in [-10,10] degrees and
	/// stepping by 360/count ± 10 each time. With 4 defences each step is 80 to 100 degrees. Angle
	/// 0 with radius 30 gives (0,15), and angle 90 with radius 40 gives (40,-15). The generated
	/// spot is written back to the def as truncated ints, so a later draw of the same def keeps it.
	/// </summary>
	void DrawPlayerIcons(List<UserDefenceDef> defences) {		
		playerMapIcons.ForEach(delegate(PlayerMapIcon obj) {
			Destroy(obj.gameObject);
		});
		playerMapIcons.Clear();
		
		int index = 0;
		
		int total = defences.Count;
		float minAngle = 360f/total - 10f;
		float maxAngle = 360f/total + 10f;
		
		float minRad = 30f;
		float maxRad = 40f;
		float currentAngle = UnityEngine.Random.Range(-10f,10f);
		
		int playerCount = defences.Count;
		if(playerCount > 3) playerCount = 3;


		for(int i = 0; i < defences.Count; i++) {
			
			UserDefenceDef def = defences[i];			
			
			GameObject go = (GameObject)Instantiate(playerDefenceIconPrefab);
			go.transform.parent = currentRegionMapIcons;
			
			if(def.mapPosition != null) {
				go.transform.localPosition = new Vector3(def.mapPosition.x, def.mapPosition.y,0f);
			} else {
				float newRadius = UnityEngine.Random.Range(minRad,maxRad);
								
				Vector3 position = new Vector3(Mathf.Sin(currentAngle*Mathf.Deg2Rad)*newRadius, Mathf.Cos(currentAngle*Mathf.Deg2Rad)*newRadius-15f, 0f);
				
				go.transform.localPosition = position;
				def.mapPosition = new MapPosition { x = (int)position.x, y = (int)position.y };
			}
			
			go.transform.localScale = Vector3.one;
			
			PlayerMapIcon mapIcon = go.GetComponent<PlayerMapIcon>();

			// The second argument grows by 0.3 for each icon: 0, 0.3, 0.6 and so on.
			mapIcon.Init(def.owner, (float)index*(0.3f), defences[i], def.alliance);
			
			playerMapIcons.Add(mapIcon);
			currentAngle += UnityEngine.Random.Range(minAngle, maxAngle);
			index++;
		}
	}
	/// <summary>
	/// Shows the quests hint at once, unlike the other Prompt methods, which only queue a flag.
	/// </summary>
	public void PromptCheckQuests ()
	{
		ShowQuestsHint();
	}

	
	public void PromptShowMerilas ()
	{
		isShowMerilasHint = true;
	}
	
	public void PromptUpgradeHeadquarters () {
		isPromptUpgradeHeadquarters = true;
	}

	/// <summary>
	/// On the world layer, it clears the flag, queues the building hint on the village icon and
	/// points at the village. On a region layer, it points at the back button and keeps the flag
	/// for later.
	/// </summary>
	void DoPromptUpgradeHeadquarters ()
	{
		if(isPromptUpgradeHeadquarters) {
			if(mapLayer == Layer.WORLD) {
				isPromptUpgradeHeadquarters = false;
				myVillageMapIcon.QueueBuildingsHintMenu(HintArrow.Type.UPGRADE_HEADQUARTERS);
				ShowVillageHint();
			} else {
				ShowBackHint();
			}
		}
	}
	
	public void PromptUpgradeMine () {
		isPromptUpgradeMine = true;
	}
	
	public void PromptArmouryCraft () {
		isPromptArmouryCraft = true;
	}
	
	public void PromptArmouryCraftCommonChainmail () {
		isPromptArmouryCraftCommonChainmail = true;
	}

	void DoPromptArmouryCraft () {
		if(isPromptArmouryCraft) {
			if(mapLayer == Layer.WORLD) {
				isPromptArmouryCraft = false;
				myVillageMapIcon.QueueBuildingsHintMenu(HintArrow.Type.ARMOURY_CRAFT);
				ShowVillageHint();
			} else {
				ShowBackHint();
			}
		}
	}
	
	void DoPromptArmouryCraftCommonChainmail () {
		if(isPromptArmouryCraftCommonChainmail) {
			if(mapLayer == Layer.WORLD) {
				isPromptArmouryCraftCommonChainmail = false;
				myVillageMapIcon.QueueBuildingsHintMenu(HintArrow.Type.ARMOURY_CRAFT_COMMON_CHAINMAIL);
				ShowVillageHint();
			} else {
				ShowBackHint();
			}
		}
	}
	
	/// <summary>
	/// Prompts that also set curHintType hand it to the next market, profile or troops window
	/// opened from the sidebar.
	/// </summary>
	public void PromptHeroEquip () {
		isPromptHeroEquip = true;
		curHintType = HintArrow.Type.HERO_EQUIP;
	}
	
	public void PromptHeroEquipCommonChainmail () {
		isPromptHeroEquipCommonChainmail = true;
		curHintType = HintArrow.Type.HERO_EQUIP_COMMON_CHAINMAIL;
	}
	
	public void PromptBuildArchitect () {
		isPromptBuildArchitect = true;
		curHintType = HintArrow.Type.BUILD_ARCHITECT;
	}
	
	/// <summary>
	/// On the world layer, it stores BUILD_ARCHITECT in GameSceneSettings.currentHintType and
	/// points at the village entry. Elsewhere it points at the back button and keeps the flag.
	/// </summary>
	void DoPromptBuildArchitect() {
		if(isPromptBuildArchitect) {
			if(mapLayer == Layer.WORLD) {
				isPromptBuildArchitect = false;
				GameSceneSettings.currentHintType = HintArrow.Type.BUILD_ARCHITECT;
				ShowEnterVillageHint();
			} else {
				ShowBackHint();
			}
		}
	}
	
	public void PromptPurchaseSickle () {
		isPromptPurchaseSickle = true;
		curHintType = HintArrow.Type.PURCHASE_SICKLE;
	}
	
	public void PromptPurchaseFireStrike () {
		isPromptPurchaseFireStrike = true;
		curHintType = HintArrow.Type.PURCHASE_FIRESTRIKE;
	}
	
	public void PromptRecruitTroop () {
		isPromptRecruitTroop = true;
		curHintType = HintArrow.Type.RECRUIT_TROOP;
	}
	
	public void PromptMerilasMine () {
		isPromptMerilasMine = true;
	}

	
	public void PromptPostFirstMission() {
		isPromptPostFirstMission = true;
	}
	
	public void PromptGuilds() {
		isPromptGuilds = true;
	}
	
	/// <summary>
	/// Needs a region "a" defence; without one the prompt is not queued. When it is queued,
	/// FakeLoot is called on that defence straight away.
	/// </summary>
	public void PromptPostRegister() {
		if(ClientManager.client.userData.defences.GetDefenceByRegion("a") == null) return;
		isPromptPostRegister = true;
		ClientManager.client.userData.defences.GetDefenceByRegion("a").FakeLoot();
	}
	
	public void PromptBuildArmoury() {
		isPromptBuildArmoury = true;
	}
	
	public void PromptSecondMission() {
		isPromptSecondMission = true;
	}
	public void PromptEquipDagger() {
		isPromptEquipDagger = true;
	}
	
	public void PromptRegister() {
		isPromptRegister = true;
	}
	/// <summary>
	/// Colours the three badge sprites green when any mission is ready to complete, or red when
	/// there are new missions, and pings in both cases. Otherwise the badge is white with black
	/// text and no ping. The label shows the count of active missions, not the count of ready ones.
	/// </summary>
	void RefreshMissionNumber() {
		Color colour = questsNotification.config.color;
		Color colour2 = questsNotification.config.color;
		Color col2 = Color.white;
		
		if(ClientManager.client.userData.missions.GetMissionsReadyToComplete() > 0) {
			colour2 = Color.green;
			mapQuestIconPing.StartPing(colour2);
		} else if(ClientManager.client.userData.missions.GetNewMissionCount() > 0) {
			colour2 = Color.red;
			mapQuestIconPing.StartPing(colour2);
		} else {
			colour2 = Color.white;
			col2 = Color.black;
			mapQuestIconPing.StopPing();
		}
		
		questsNotification.config.color = colour2;
		questsNotification.RegenerateMesh();
		
		questsNotificationLeft.config.color = colour2;
		questsNotificationLeft.RegenerateMesh();
		
		questsNotificationRight.config.color = colour2;
		questsNotificationRight.RegenerateMesh();
		
		questsNotificationLabel.text = ClientManager.client.userData.missions.activeMissions.Count.ToString();
		questsNotificationLabel.color = col2;
		questsNotificationLabel.Commit();
	}

	
	/// <summary>
	/// Pings when the last-read id differs from the current mail sequence id. An equal id does not
	/// stop a running ping here.
	/// </summary>
	void CheckLatestMail() {
		if(ClientManager.client.userData.profile.lastReadMail != ClientManager.client.User.currentMailSeqId) {
			mailNotification.StartPing (Color.red);
		}
	}
	
	void CheckLatestChat() {
	}	
	
	void CheckLatestAllianceFeed() {
	}
	
	/// <summary>
	/// Shows the event notification when an active event's id differs from the last opened event.
	/// With no active event, the notification is left as it is.
	/// </summary>
	void CheckLatestEvent() {
		EventInfo eventInfo = CodexGeneral.instance.GetActiveEvent();
		if(eventInfo != null) {
			eventNotification.gameObject.SetActive(ClientManager.client.userData.profile.lastOpenedEvent != eventInfo.id);
		}
	}
	
	/// <summary>
	/// Loops once a second for as long as Unity keeps the coroutine running, which ends when this
	/// object is deactivated or destroyed. It also refreshes icons whose state depends on time.
	/// </summary>
	IEnumerator DoTimedUpdate() {
		while(true) {
			foreach(MyDefenceMapIcon icon in myDefenceMapIcons) {
				icon.Refresh();
			}
			foreach(ExpeditionMapIcon icon in expeditionIcons) {
				icon.Refresh();
			}
			foreach(RegionButton button in regionButtons) {
				button.Refresh();
			}
			trophyInfo.Refresh();
			armyRatingInfo.Refresh();
			
			this.CheckLatestMail();
			this.CheckLatestChat();
			this.CheckLatestAllianceFeed();
			this.CheckLatestEvent();
			this.RefreshMissionNumber();
			dailyCrystalRewardButton.CheckDailyReward();
			currentPromoInfo.Refresh();
			
			yield return new WaitForSeconds(1f);
		}
	}
	
	/// <summary>
	/// Returns scoutGap minus the seconds since lastScouted. For example, a gap of 300 with 120
	/// seconds elapsed gives 180, and the result turns negative once the gap has passed.
	/// </summary>
	int GetTimeLeftToScout() {
		return currentRegion.scoutGap - (ClientManager.client.serverAdjustedUTC.sec-ClientManager.client.userData.profile.lastScouted.sec);
	}
	
	
	/// <summary>
	/// Advances at most one zoom phase per frame. perc is elapsed time over the phase length and is
	/// clamped to 1 on the finishing frame so the final pose is exact. The end of phase 1 draws the
	/// region and swaps the scroll areas, and the end of phase 3 draws the world and sets up phase
	/// 4.
	/// </summary>
	void Update()
	{	
		float perc;
		
		// For example, 0.4 s into the 0.8 s phase gives perc 0.5, and easeInQuad then covers 25%
		// of the distance.
		if(isZooming1) {
			perc = (Time.time - startZoom1Time)/endZoom1TimeLength;
			
			if(perc >= 1.0f) {
				perc = 1.0f;
				isZooming1 = false;
				
				isZooming2 = true;
				startZoom2Time = Time.time;
				
				DrawRegionContent(currentRegion.id);
				mapCurrentLabel.Appear();
				
				currentScrollAreaRegion.gameObject.SetActive(true);
				scrollAreaWorld.gameObject.SetActive(false);
			}
				
			Vector3 pos = scrollAreaWorld.gameObject.transform.localPosition;
			pos.x = easeInQuad(scrollAreaWorldStartPos.x,scrollAreaWorldEndPos.x,perc);
			pos.y = easeInQuad(scrollAreaWorldStartPos.y,scrollAreaWorldEndPos.y,perc);
			scrollAreaWorld.gameObject.transform.localPosition = pos;
			
			Vector3 scale = scrollAreaWorld.gameObject.transform.localScale;
			scale.x = easeInQuad(1f,scrollAreaWorldEndScale,perc);
			scale.y = easeInQuad(1f,scrollAreaWorldEndScale,perc);
			scrollAreaWorld.gameObject.transform.localScale = scale;
		} else if(isZooming2) {
			perc = (Time.time - startZoom2Time)/endZoom2TimeLength;
			
			if(perc >= 1.0f) {
				perc = 1.0f;
				isZooming2 = false;
				
				// Runs within the same frame, before the final pose below is applied.
				OnRegionTransitionComplete();
			}
				
			Vector3 pos = currentScrollAreaRegion.gameObject.transform.localPosition;
			pos.x = easeOutQuad(scrollAreaRegionStartPos.x,scrollAreaRegionEndPos.x,perc);
			pos.y = easeOutQuad(scrollAreaRegionStartPos.y,scrollAreaRegionEndPos.y,perc);
			currentScrollAreaRegion.gameObject.transform.localPosition = pos;
			
			Vector3 scale = currentScrollAreaRegion.gameObject.transform.localScale;
			scale.x = easeOutQuad(scrollAreaRegionStartScale,1f,perc);
			scale.y = easeOutQuad(scrollAreaRegionStartScale,1f,perc);
			currentScrollAreaRegion.gameObject.transform.localScale = scale;
		} else if(isZooming3) {
			perc = (Time.time - startZoom3Time)/endZoom3TimeLength;
			
			if(perc >= 1.0f) {
				perc = 1.0f;
				isZooming3 = false;
				
				isZooming4 = true;
				startZoom4Time = Time.time;
					
				DrawWorldContent();
				mapCurrentLabel.Appear();
					
				scrollAreaWorld.gameObject.SetActive(true);
				currentScrollAreaRegion.gameObject.SetActive(false);
					
				// Phase 4 starts from wherever phase 1 left the world area, still at scale 1.3,
				// and returns it to the origin.
				scrollAreaWorldStartPos = scrollAreaWorld.gameObject.transform.localPosition;
				scrollAreaWorldEndPos = Vector3.zero;
			}
				
			Vector3 pos = currentScrollAreaRegion.gameObject.transform.localPosition;
			pos.x = easeInQuad(scrollAreaRegionStartPos.x,scrollAreaRegionEndPos.x,perc);
			pos.y = easeInQuad(scrollAreaRegionStartPos.y,scrollAreaRegionEndPos.y,perc);
			currentScrollAreaRegion.gameObject.transform.localPosition = pos;
			
			Vector3 scale = currentScrollAreaRegion.gameObject.transform.localScale;
			scale.x = easeInQuad(1f,scrollAreaRegionEndScale,perc);
			scale.y = easeInQuad(1f,scrollAreaRegionEndScale,perc);
			currentScrollAreaRegion.gameObject.transform.localScale = scale;
		} else if(isZooming4) {
			perc = (Time.time - startZoom4Time)/endZoom4TimeLength;
			
			if(perc >= 1.0f) {
				perc = 1.0f;
				isZooming4 = false;
				CheckWorldViewHint();
			}
			
			Vector3 pos = scrollAreaWorld.gameObject.transform.localPosition;
			pos.x = easeOutQuad(scrollAreaWorldStartPos.x,scrollAreaWorldEndPos.x,perc);
			pos.y = easeOutQuad(scrollAreaWorldStartPos.y,scrollAreaWorldEndPos.y,perc);
			scrollAreaWorld.gameObject.transform.localPosition = pos;
			
			Vector3 scale = scrollAreaWorld.gameObject.transform.localScale;
			scale.x = easeOutQuad(scrollAreaWorldStartScale,1f,perc);
			scale.y = easeOutQuad(scrollAreaWorldStartScale,1f,perc);
			scrollAreaWorld.gameObject.transform.localScale = scale;
		}
		
		// GetKey stays true while Escape is held, so the quit call repeats on every frame until
		// the scene changes.
		if(Input.GetKey(KeyCode.Escape)) {
			GameManager.instance.QuitGame();
		}
	}
	
	/// <summary>
	/// Scouting starts only after the zoom-in finishes. A logged-in player with no attacks yet sees
	/// the PvP dialogue, and closing it sets "seenScoutHint2" to 1; that preference is not checked
	/// here.
	/// </summary>
	void OnRegionTransitionComplete ()
	{
		AutoScout();
		
		if(ClientManager.client.isLoggedIn && ClientManager.client.userData.stats.attackRank.total == 0) {
			DialogueManager.ShowDialogue("R_PVP","OK",ScaleAlignment.CENTER,delegate() {
				PlayerPrefs.SetInt("seenScoutHint2",1);
			});
		}
	}
	
	/// <summary>
	/// The easing helpers map value 0 to start and value 1 to end. With start 0 and end 8 at value
	/// 0.5, easeInCubic gives 1.
	/// </summary>
	float easeInCubic(float start, float end, float value){
		end -= start;
		return end * value * value * value + start;
	}
	 
	/// <summary>
	/// value is shifted to value-1 first; with start 0 and end 8 at value 0.5 it becomes -0.5, and
	/// the result is 8 × (1 - 0.125) = 7.
	/// </summary>
	float easeOutCubic(float start, float end, float value){
		value--;
		end -= start;
		return end * ( value * value * value + 1 ) + start;
	} 
	
	/// <summary>
	/// With start 0 and end 10 at value 0.5 this gives 2.5, slow at first.
	/// </summary>
	float easeInQuad(float start, float end, float value){
		end -= start;
		return end * value * value + start;
	} 
	
	/// <summary>
	/// With start 0 and end 10 at value 0.5 this gives -10 × 0.5 × (-1.5) = 7.5, fast at first and
	/// slow at the end.
	/// </summary>
	float easeOutQuad(float start, float end, float value){
		end -= start;
		return -end * value * (value -2) + start;
	} 
	
}
