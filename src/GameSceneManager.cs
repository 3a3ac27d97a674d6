/*
 * Runs one game scene in four modes chosen by GameSceneSettings: a defence editor, an attack on a
 * defence, a replay, and a troop-against-troop camp raid. Awake reads the settings and prepares
 * fog, credits, completion requirements and tutorial flags. Start runs Load, which builds the
 * terrain and spawns every PlaceableDef, and then StartMode, which sets up the UI, the hero and
 * the spawn caches. During play, death, item and timer events update the attacker lists, the loot
 * and the requirements. Whichever of TriggerAttackComplete or TriggerAttackFail comes first ends
 * the run, and ProcessEndScreen waits on both end flags before opening the result menus.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Client;
using Client.Data;
using Client.Data.Codex;

// game terrain, player controls, defence and attackers
public class GameSceneManager : MonoBehaviour
{
    /// <summary>
    /// Most camp-raid troops one side can have on the field at once. CalculateRaidCampHomePos also
    /// uses it as the slot count, so home positions are spread over six slots even when a team has
    /// fewer troops.
    /// </summary>
    private const int CAMP_RAID_MAX_TROOP_COUNT = 6;

    /// <summary>
    /// ACTIVE is the first member, so runState starts as ACTIVE without being assigned.
    /// TriggerAttackComplete and TriggerAttackFail only go on while it is ACTIVE, and EndGame moves
    /// it to VICTORY or DEFEAT, so only the first end trigger takes effect.
    /// </summary>
    public enum RunState
    {
        ACTIVE,
        VICTORY,
        DEFEAT
    }

    public GameTerrain terrain;
    public CameraManager cameraManager;
    public EditorInput editorInput;
    public GameplayCam gameplayCam;

    public Light editorLight;
    public Light gameplayLight;

    public EditorUI editorUI;
    public GameUI gameUI;
    public CampRaidUI campRaidUI;

    /// <summary>
    /// Tap marker for the hero. StartMode creates it in GAME mode before CreateHero, which needs it
    /// for hero.InitDefence.
    /// </summary>
    private Marker marker;

    /// <summary>
    /// When set, called troops are placed by a downward ray from this transform. When null,
    /// GetHelpPosition uses a point near the hero.
    /// </summary>
    private Transform helpLocation;

    /// <summary>
    /// Every placeable spawned through GeneratePlaceable. Credits, category counts, proximity
    /// bonuses, activation and the saved definition list in UpdateDefenceRun are all read from it.
    /// </summary>
    private List<Placeable> placeableList = new List<Placeable>();

    /// <summary>
    /// Troops the player has called in that are still alive. OnHeroAttack and OnHeroAttacked pass
    /// the hero's target to each of them, and HandleOnHelpDie removes them.
    /// </summary>
    protected List<Character> helpCharacters = new List<Character>();

    /// <summary>
    /// Living camp-raid units on each side. A side loses when this list and its team's
    /// remainingTroops are both empty.
    /// </summary>
    protected List<Character> campRaidAttackingUnits = new List<Character>();
    protected List<Character> campRaidDefensiveUnits = new List<Character>();
    protected CampRaidTeamInstance campRaidAttackingTeam;
    protected CampRaidTeamInstance campRaidDefensiveTeam;

    private Client.Data.Codex.MissionInfo missionInfo;

    /// <summary>
    /// The defence being edited or attacked. Its data.placeables is the spawn list for Load, and in
    /// edit mode UpdateDefenceRun replaces that list after every change.
    /// </summary>
    private DefenceDef defenceRun;

    public GameAudio gameAudio;

    public GameObject coinPrefab;
    public GameObject crystalPrefab;
    public GameObject arcliteShardPrefab;
    public GameObject itemCollectionPrefab;

    public GameObject healthNotificationPrefab;
    public GameObject healthNotificationBigPrefab;

    private RunState runState;

    /// <summary>
    /// Found in Load inside the section whose id contains "End_R". Its death applies a completion
    /// requirement, and victory and repair move the camera and visuals to it.
    /// </summary>
    private GoldMine goldMine;

    /// <summary>
    /// The two gates ProcessEndScreen waits for: a result to show is available (local or from the
    /// server), and the end sequence has finished.
    /// </summary>
    private bool isCompleteAttackBack;
    private bool isEndSequenceFinished;

    /// <summary>
    /// Attack result objects. PvE builds them locally from collected loot, and in PvP
    /// HandleCompleteAttackComplete replaces the report with the server's copy.
    /// </summary>
    private Client.Data.Codex.AttackUserResult attackerUserResult;
    private Client.Data.Codex.AttackUserResult defenderUserResult;
    private Client.Data.Codex.AttackReport attackReport;

    /// <summary>
    /// Running sum of the gold cost of each troop called and each item used. A PvP win reports it
    /// in the loot statistics, together with the scout cost.
    /// </summary>
    private int totalAttackGoldSpent;

    /// <summary>
    /// Set by hand placement and read and cleared by the next HandleOnAllWindowsClosed call in the
    /// PLAYER editor. This starts the drag step of the tutorial only right after a placement.
    /// </summary>
    private bool hasJustPlacedPlaceable;

    /// <summary>
    /// Team used for the editor preview models. Only the EDIT branch of Awake sets it.
    /// </summary>
    private TeamInfo teamInfo;

    /// <summary>
    /// When false, requirements are still marked done, but CheckLocationRequirements never ends the
    /// run.
    /// </summary>
    private bool isCompleteRequirementsEnabled;
    private List<Client.Data.Codex.LocationCompleteRequirementDef> completeRequirements = new List<Client.Data.Codex.LocationCompleteRequirementDef>();

    private Client.Data.Codex.LocationInfo locationInfo;

    private WindowManager2 windowManager;

    /// <summary>
    /// Editor tutorial steps in order: move, duplicate, rotate, delete. initMoveLoc stores the
    /// first placeable's hex, so OnEditorInputUp can tell whether the player has actually dragged
    /// it.
    /// </summary>
    private bool isInitMove;
    private HexVector initMoveLoc;

    private bool isInitRotate;
    private bool isInitDuplicate;
    private bool isInitDelete;

    /// <summary>
    /// Dialogues queued for the next time all windows close. RemovePlaceable sets E_3b, and showing
    /// E_3b queues E_4.
    /// </summary>
    private bool isShowE4;
    private bool isShowE3b;

    /// <summary>
    /// Placeable kinds offered in the editor. CreateEditorPlaceables fills it and
    /// GenerateEditorPlaceableCache reads it.
    /// </summary>
    public List<Client.Data.Codex.PlaceableInfo> editorPlaceableStateList = new List<Client.Data.Codex.PlaceableInfo>();

    /// <summary>
    /// Per-category placeable counts. CalculateCategoryLimits rebuilds them, which happens only
    /// through RefreshPlaceableStats.
    /// </summary>
    private int towerCount;
    private int unitCount;
    private int trapCount;
    private int wallCount;

    private string apresSaveScene = string.Empty;

    /// <summary>
    /// attackableList holds only defence placeables still alive, because deaths remove them.
    /// allAttackableList keeps every placeable present at activation, so destroyed percentages and
    /// destroyed lists can be counted against the full set.
    /// </summary>
    private List<Attackable> attackableList = new List<Attackable>();
    private List<Attackable> allAttackableList = new List<Attackable>();
    /// <summary>
    /// Team for the hero, called troops and attacking camp-raid units. Awake overwrites its faction
    /// and colours.
    /// </summary>
    private TeamInfo attackingTeamInfo = new TeamInfo()
    {
        hairColour = GameColours.FOREST_UNIT_COLOUR_HAIR,
        colour1 = GameColours.FOREST_UNIT_COLOUR1,
        colour2 = GameColours.FOREST_UNIT_COLOUR2,
    };
    private TeamInfo defensiveTeamInfo = new TeamInfo()
    {
        type = TeamType.DEFENCE,
        hairColour = GameColours.FOREST_UNIT_COLOUR_HAIR,
        colour1 = GameColours.FOREST_UNIT_COLOUR1,
        colour2 = GameColours.FOREST_UNIT_COLOUR2,
    };
    /// <summary>
    /// Maps each called troop to its training-camp troop id. Deaths and defeat use it to remove the
    /// matching troop from the user's camp.
    /// </summary>
    protected Dictionary<Character, int> helpCharacterTroopIds = new Dictionary<Character, int>();
    /// <summary>
    /// Attackers grouped by team. AddAttacker and RemoveAttacker keep them in step, and hero death
    /// and EndGame deactivate every entry.
    /// </summary>
    public List<Attacker> offensiveAttackers = new List<Attacker>();
    public List<Attacker> defensiveAttackers = new List<Attacker>();

    /// <summary>
    /// Colliders split by side. Attacking units add theirs through AddAttacker, and defensive
    /// placeables, the gold mine and camp-raid defenders add theirs directly.
    /// </summary>
    public List<Collider> offensiveColliders = new List<Collider>();
    public List<Collider> defensiveColliders = new List<Collider>();

    /// <summary>
    /// Stays true until Load has spawned every placeable. While true, OnPlaceablesUpdated returns
    /// at once, so the stats are not recomputed for every single spawn.
    /// </summary>
    private bool isDefenceLoading = true;

    // Progression.
    private Client.Data.ResourceCollectionDef progressResourcesAttacker = new Client.Data.ResourceCollectionDef();
    /// <summary>
    /// Defender-side resources and items are only sent in CompleteAttackRequest. A PvP win adds one
    /// item entry to the defender list before sending.
    /// </summary>
    private Client.Data.ResourceCollectionDef progressResourcesDefender = new Client.Data.ResourceCollectionDef();
    /// <summary>
    /// Items picked up by the attacker. OnItemCollected stacks them up to each item's stack size,
    /// and CheckLootItemsLocationRequirement reads them.
    /// </summary>
    private List<Client.Data.ItemDef> progressItemsWonAttacker = new List<Client.Data.ItemDef>();
    private List<Client.Data.ItemDef> progressItemsWonDefender = new List<Client.Data.ItemDef>();

    /// <summary>
    /// Set in Awake for low-level first-time players. The potion tutorial fires once, when hero
    /// health drops below half, and is cleared there or when a HealthFixed item is used.
    /// </summary>
    private bool isDoingPotionTutorial;
    private bool isDoingTroopTutorial;

    /// <summary>
    /// Created in Load only for region "b". Gate device deaths and the victory repair act on it.
    /// </summary>
    private ElectricGate electricGate;

    /// <summary>
    /// Created at PvP start and queued as abandoned, so an attack that never finishes is reported
    /// that way. ProcessEndScreen updates it and processes it on win or defeat.
    /// </summary>
    private TrackingQueuePvPReport pvpReport;

    /// <summary>
    /// Real time at Awake. Start reports the rounded seconds between here and the end of StartMode
    /// as load time.
    /// </summary>
    private float startLoadTime;

    public Transform campRaidAttackerSpawnLoc;
    public Transform campRaidDefenderSpawnLoc;
    public Transform campRaidCentreLoc;

    /// <summary>
    /// Stops the periodic progress sends in UpdateCampRaidCo and makes EndCampRaidGame run only
    /// once.
    /// </summary>
    public bool hasCampRaidFinished;
    /// <summary>
    /// Set by the first completion reply. It stops the retry loop in ProcessCampRaidEndGame.
    /// </summary>
    private bool hasCampRaidResultBeenSent;

    /// <summary>
    /// Units used, units killed and items used in this attack. It is sent with
    /// CompleteAttackRequest and summarised in the PvE result menus.
    /// </summary>
    Client.Data.Codex.AttackActionLog attackActionLog = new Client.Data.Codex.AttackActionLog();

    /// <summary>
    /// Editor credit budget. Awake sets the capacity and zero amount, and RefreshPlaceableStats
    /// sets the amount to the total cost of all placed placeables.
    /// </summary>
    public Currency credits { get; private set; }
    public Hero3 hero { get; private set; }
    public GameMode mode { get; private set; }

    public GameInfoMode gameInfoMode { get; private set; }
    public EditInfoMode editInfoMode { get; private set; }

    /// <summary>
    /// Inactive preview models for each offered placeable kind, parented under editorCacheHolder.
    /// Only created in EDIT mode.
    /// </summary>
    public List<Placeable> editorPlaceableModelCacheList { get; private set; }
    public Transform editorCacheHolder { get; private set; }

    /// <summary>
    /// Set in Awake to the manager that woke last, so other scripts can reach this scene's manager.
    /// </summary>
    public static GameSceneManager instance
    {
        get;
        set;
    }

    private void Awake()
    {
        // Keeps the device screen from dimming during long edit or play sessions.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Start time for the load-time figure sent to tracking in Start.
        startLoadTime = Time.realtimeSinceStartup;

        instance = this;

		// pre-warm the spawn pools
		Spawner2.spawner.AddToCache((GameObject)Instantiate(Resources.Load("Prefabs/Forest/People/ForestArcher")) as GameObject, 30);
		Spawner2.spawner.AddToCache((GameObject)Instantiate(Resources.Load("Prefabs/Forest/People/ForestSoldier")) as GameObject, 30);
		Spawner2.spawner.AddToCache((GameObject)Instantiate(Resources.Load("Prefabs/Forest/Weapons/Arrows/Arrow1")) as GameObject, 60);
		Spawner2.spawner.AddToCache((GameObject)Instantiate(Resources.Load("Prefabs/Forest/People/ForestMage")) as GameObject, 30);
		Spawner2.spawner.AddToCache((GameObject)Instantiate(Resources.Load("Prefabs/Forest/People/ForestChampion")) as GameObject, 30);

		// get settings
		defenceRun = GameSceneSettings.defence;
        // Mode and editor kind are read once here. StartMode sets mode again to the same settings
        // value.
        mode = GameSceneSettings.mode;
        gameInfoMode = GameSceneSettings.gameInfoMode;
        editInfoMode = GameSceneSettings.editInfoMode;

        // setup fog
        RenderSettings.fog = true;
        // Linear fog fades between the start and end distances set per mode below.
        RenderSettings.fogMode = FogMode.Linear;

        locationInfo = GameSceneSettings.locationInfo;

        // GAME uses close fog, 13.4 to 29.4 units, and EDIT pushes it out to 34 to 50 units so
        // more of the map stays visible.
        switch (mode)
        {
            case GameMode.GAME:
                RenderSettings.fogStartDistance = 13.4f;
                RenderSettings.fogEndDistance = 29.4f;
                break;
            case GameMode.EDIT:
                RenderSettings.fogStartDistance = 34f;
                RenderSettings.fogEndDistance = 50f;

                // PLAYER editor budget is the defence level's maxCredits plus the user's bonus
                // credits, for example 500 + 50 = 550. The amount starts at 0 and is later set to
                // the summed cost of the placed items.
                if (editInfoMode == EditInfoMode.PLAYER)
                {
                    teamInfo = new TeamInfo()
                    {
                        type = TeamType.DEFENCE,
                        hairColour = GameColours.FOREST_UNIT_COLOUR_HAIR,
                        colour1 = GameColours.FOREST_UNIT_COLOUR1,
                        colour2 = GameColours.FOREST_UNIT_COLOUR2,
                    };

                    credits = new Currency(defenceRun.GetLevelInfo().maxCredits + ClientManager.client.userData.GetBonusCredits());
                    credits.SetAmount(0, true);
                }
                else
                {
                    // Other editors use the defence's own faction and a fixed capacity of 10000.
                    teamInfo = new TeamInfo()
                    {
                        type = TeamType.DEFENCE,
                        faction = defenceRun.factionType,
                        hairColour = GameColours.FOREST_UNIT_COLOUR_HAIR,
                        colour1 = GameColours.FOREST_UNIT_COLOUR1,
                        colour2 = GameColours.FOREST_UNIT_COLOUR2,
                    };

                    credits = new Currency(10000);
                    credits.SetAmount(0, true);
                }

                // The cache is built after CreateEditorPlaceables, because
                // GenerateEditorPlaceableCache walks the list that call fills.
                editorPlaceableModelCacheList = new List<Placeable>();

                // Holder for the preview models, parented to this manager so it goes away with the
                // scene.
                editorCacheHolder = new GameObject("EditorPlaceableCache").transform;
                editorCacheHolder.transform.parent = transform;

                CreateEditorPlaceables();
                GenerateEditorPlaceableCache();
                break;
        }

        if (mode == GameMode.GAME)
        {
            if (gameInfoMode == GameInfoMode.PVP)
            {
                // PVP and TEST get one requirement with default values. HandleOnGoldMineDefeated
                // applies a requirement that is also default-constructed, and CheckAgainst decides
                // whether the two match.
                completeRequirements.Add(
                    new Client.Data.Codex.LocationCompleteRequirementDef()
                    {
                        requirement = new Client.Data.Codex.LocationCompleteRequirement()
                    }
                );
                isCompleteRequirementsEnabled = true;
            }
            else if (gameInfoMode == GameInfoMode.TEST)
            {
                completeRequirements.Add(
                    new Client.Data.Codex.LocationCompleteRequirementDef()
                    {
                        requirement = new Client.Data.Codex.LocationCompleteRequirement()
                    }
                );
                isCompleteRequirementsEnabled = true;
            }
            else if (gameInfoMode == GameInfoMode.PVE)
            {
                // PVE copies each requirement of the location into a trackable def. Completion is
                // enabled only when there is at least one, and with no locationInfo the list stays
                // empty and disabled.
                if (locationInfo != null)
                {
                    completeRequirements = new List<Client.Data.Codex.LocationCompleteRequirementDef>();
                    foreach (Client.Data.Codex.LocationCompleteRequirement req in locationInfo.completeRequirements)
                    {
                        completeRequirements.Add(
                            new Client.Data.Codex.LocationCompleteRequirementDef()
                            {
                                requirement = req
                            }
                        );
                    }
                    isCompleteRequirementsEnabled = completeRequirements.Count > 0;
                }
            }
        }

        // Needs mode and defenceRun from above, because the light, fog and background colour
        // depend on both.
        UpdateEnvironmentals();
        // Defensive faction comes from the defence and attacking faction from the settings.
        // Colours are set for both teams.
        defensiveTeamInfo.faction = defenceRun.factionType;
        attackingTeamInfo.faction = GameSceneSettings.attackingFactionType;
        attackingTeamInfo.colour1 = GameColours.FOREST_UNIT_COLOUR1;
        attackingTeamInfo.colour2 = GameColours.FOREST_UNIT_COLOUR2;
        defensiveTeamInfo.colour1 = GameColours.FOREST_UNIT_COLOUR1;
        defensiveTeamInfo.colour2 = GameColours.FOREST_UNIT_COLOUR2;

        // Music defaults to on when the preference has never been saved.
        if (PlayerPrefs.GetInt("isMusicOn", 1) == 1)
        {
            if (mode == GameMode.EDIT)
            {
                gameAudio.StartAudio(GameAudio.Type.EDIT);
            }
            else
            {
                // Game music depends on the defence faction: CORRUPTED defences get their own
                // track.
                if (defenceRun.factionType == FactionType.CORRUPTED)
                {
                    gameAudio.StartAudio(GameAudio.Type.CORRUPTED);
                }
                else
                {
                    gameAudio.StartAudio(GameAudio.Type.NORMAL);
                }
            }
        }

        // Check whether player has already done potion hint.
		if (mode == GameMode.GAME)
		{
			// Potion hint only when it has not been done before, the player level id is 4 or
			// lower, and the first loadout item has id 650.
			if (PlayerPrefs.GetInt("hasDonePotionTut", 0) == 0)
			{
				// Only do it for low levels with the potion first in the loadout.
				if (ClientManager.client.userData.resources.xpStatus.currentLevel.id <= 4)
				{
					if (GameSceneSettings.loadoutItems.Count > 0 && GameSceneSettings.loadoutItems[0].itemId == 650)
					{
						isDoingPotionTutorial = true;
					}
				}
			}

			// Troop.
			if (PlayerPrefs.GetInt("hasDoneTroopTut", 0) == 0)
			{
				// Only do it for low levels with troops in the loadout.
				if (ClientManager.client.userData.resources.xpStatus.currentLevel.id <= 4)
				{
					// Troop hint uses the same once-only and low-level rules, but needs only a
					// non-empty troop loadout.
					if (GameSceneSettings.loadoutTroops.Count > 0)
					{
						isDoingTroopTutorial = true;
					}
				}
			}

            if (gameInfoMode == GameInfoMode.PVP)
            {
                // Records that the scouted defence has now been attacked.
                GameSceneSettings.hasAttackedSinceScout = true;

                // Report id is the MD5 of the server-adjusted seconds as text. It is queued as
                // abandoned and not a victory until an end screen updates it.
                pvpReport = new TrackingQueuePvPReport();
                pvpReport.id = ClientManager.client.serverAdjustedUTC.sec.ToString().MD5();
                pvpReport.attackerLevel = ClientManager.client.userData.resources.xpStatus.currentLevel.id;
                pvpReport.defenderLevel = ((UserDefenceDef)defenceRun).level;
                pvpReport.isVictory = false;
                pvpReport.isAbandoned = true;

                TrackingManager.QueuePvPReport(pvpReport);

                // A total attack rank of 0 means this is the user's first PvP attack, which fires
                // two external action calls once.
                if (ClientManager.client.userData.stats.attackRank.total == 0)
                {
                    StartCoroutine(ClientManager.instance.CallBullshitWelletecUrl2());

                    TapjoyHandler.ActionComplete("TAPJOY_FIRST_PVP_ACTION_ID");
                }
            }
            else if (gameInfoMode == GameInfoMode.PVE)
            {
                if (locationInfo != null)
                {
                    // Only location id 5 fires these PvE action calls.
                    if (locationInfo.id == 5)
                    {
                        StartCoroutine(ClientManager.instance.CallBullshitWelletecUrl1());

                        TapjoyHandler.ActionComplete("TAPJOY_LOCATION_ACTION_ID");
                    }
                }
            }
		}

	}

    /// <summary>
    /// Fills editorPlaceableStateList according to the editor kind. Other editor kinds leave the
    /// list empty.
    /// </summary>
    private void CreateEditorPlaceables()
    {
        editorPlaceableStateList = new List<Client.Data.Codex.PlaceableInfo>();

        if (editInfoMode == EditInfoMode.PLAYER)
        {
            ArchitectDef architectDef = ClientManager.client.userData.village.GetArchitect();

            // PLAYER editors get only placeables flagged isAutoAdd, and LOCATION editors get every
            // user placeable.
            List<Client.Data.Codex.PlaceableInfo> nonRequirePlaceables = CodexDefences.instance.GetUserPlaceables().FindAll(obj => obj.isAutoAdd);

            editorPlaceableStateList.AddRange(nonRequirePlaceables);
        }
        else if (editInfoMode == EditInfoMode.LOCATION)
        {
            editorPlaceableStateList.AddRange(CodexDefences.instance.GetUserPlaceables());
        }
    }

    /// <summary>
    /// Destroys the previous preview models, then builds one inactive model per offered placeable
    /// kind.
    /// </summary>
    private void GenerateEditorPlaceableCache()
    {
        foreach (Placeable placeable in editorPlaceableModelCacheList)
        {
            Destroy(placeable.gameObject);
        }
        editorPlaceableModelCacheList.Clear();

        foreach (Client.Data.Codex.PlaceableInfo obj in editorPlaceableStateList)
        {
            // In the PLAYER editor, kinds whose first level's requirements are not met get no
            // preview. The check reads GameSceneSettings.editInfoMode, not the field.
            bool reqsNotMet = !Requirement.HasRequirements(ClientManager.client.userData, obj.levels[0].requirements) && GameSceneSettings.editInfoMode == EditInfoMode.PLAYER;

            if (reqsNotMet)
            {
                continue;
            }
            else
            {
                GameObject go = Placeable.GetPrefab(obj.type);

                Attackable attackable = go.GetComponentInChildren<Attackable>();
                Placeable placeable = go.GetComponentInChildren<Placeable>();

                PlaceableDef def = Placeable.CreateDefinition(obj.type);
                def.type = obj.type;
                // Previews show the highest level currently available for the kind.
                def.level = obj.GetMaxAvailableLevel();

                placeable.Init(def);

                if (attackable != null)
                {
                    attackable.ApplyTeam(teamInfo);
                    // SetMode(true) puts the preview into its editor presentation, with the editor
                    // team colours.
                    attackable.SetMode(true);
                    attackable.SetHexEntity(placeable);
                }

                // Health bar, destructible parts and rigidbody are stripped so the preview is a
                // static model with no combat visuals.
                if (go.GetComponentInChildren<HealthBar>() != null)
                {
                    Destroy(go.GetComponentInChildren<HealthBar>().gameObject);
                }

                DestructibleObject destructibleObject = go.GetComponentInChildren<DestructibleObject>();
                if (destructibleObject != null)
                {
                    Destroy(destructibleObject.deadMesh);
                    Destroy(destructibleObject);
                }

                Destroy(go.GetComponentInChildren<Rigidbody>());

                // Parked under the holder and disabled until the editor needs it.
                placeable.targetObject.transform.parent = editorCacheHolder;
                placeable.targetObject.SetActive(false);

                editorPlaceableModelCacheList.Add(placeable);
            }
        }
    }

    /// <summary>
    /// Running out of time counts as a failed attack.
    /// </summary>
    private void OnGameTimeUp()
    {
        StartCoroutine(TriggerAttackFail());
    }

    /// <summary>
    /// Coroutine Start: loading and mode setup run in turn and must both finish before the load
    /// time is measured and the scene loader is told the scene is ready.
    /// </summary>
    private IEnumerator Start()
    {
        yield return StartCoroutine(Load());
        yield return StartCoroutine(StartMode(GameSceneSettings.mode));

        // Whole seconds since Awake, for example 3.6 s rounds to 4.
        int loadTime = Mathf.RoundToInt(Time.realtimeSinceStartup - startLoadTime);

        // Load tracking per mode. TEST runs are tracked only when testing one's own defence from
        // the PLAYER editor.
        switch (mode)
        {
            case GameMode.GAME:
                if (gameInfoMode == GameInfoMode.TEST)
                {
                    if (editInfoMode == EditInfoMode.PLAYER)
                    {
                        TrackingManager.Track("GameLoadOwn");
                        TrackingManager.TrackGAEvent("Game", "Start - Own", ((UserDefenceDef)defenceRun).regionId, loadTime);
                        TrackingManager.TrackUnity(
                            "GameLoadOwn",
                            new Dictionary<string, object> {
                                { "region", ((UserDefenceDef)defenceRun).regionId},
                            }
                        );
                    }
                }
                else if (gameInfoMode == GameInfoMode.PVP)
                {
                    TrackingManager.Track("GameLoadPvP", ((UserDefenceDef)defenceRun).level, ClientManager.client.userData.resources.xpStatus.currentLevel.id);
                    TrackingManager.TrackGAEvent("Game", "Start - PvP", ((UserDefenceDef)defenceRun).level + "-" + ClientManager.client.userData.resources.xpStatus.currentLevel.id, loadTime);

                    TrackingManager.TrackUnity(
                        "GameLoadPvP",
                        new Dictionary<string, object> {
                            { "mineLevel", ((UserDefenceDef)defenceRun).level},
                            { "attackerLevel", ClientManager.client.userData.resources.xpStatus.currentLevel.id},
                        }
                    );
                }
                else if (gameInfoMode == GameInfoMode.PVE)
                {
                    TrackingManager.Track("GameLoadPvE", locationInfo.id);
                    TrackingManager.TrackGAEvent("Game", "Start - PvE", locationInfo.id.ToString(), loadTime);

                    TrackingManager.TrackUnity(
                        "GameLoadPvE",
                        new Dictionary<string, object> {
                            { "location", locationInfo.id},
                        }
                    );
                }
                break;
            case GameMode.EDIT:
                if (editInfoMode == EditInfoMode.PLAYER)
                {
                    TrackingManager.Track("MineEditOwn");
                    TrackingManager.TrackGAEvent("Editor", "Start - Own", string.Empty, loadTime);

                    TrackingManager.TrackUnity(
                        "MineEditOwn",
                        new Dictionary<string, object> {
                            { "region", defenceRun.regionId},
                        }
                    );
                }
                break;
        }

        // Shadow distance is set once everything has been spawned.
        QualitySettings.shadowDistance = 37f;

        // Tells the scene loader this scene is built, after all setup and tracking.
        SceneLoader.GetInstance().OnNextSceneLoaded();
    }

    /// <summary>
    /// Event subscriptions for hero combat, item drops and collection, the game timer and window
    /// closing. OnDisable removes each of them.
    /// </summary>
    private void OnEnable()
    {
        Messenger<Attacker>.addListener(GameMessageType.OnHeroAttacked, OnHeroAttacked);
        Messenger<Attackable>.addListener(GameMessageType.OnHeroAttack, OnHeroAttack);

        Messenger<ItemGenerationInfo>.addListener(GameMessageType.OnItemsGenerated, OnItemsGenerated);
        Messenger<ItemCollectedInfo>.addListener(GameMessageType.OnItemCollected, OnItemCollected);

        Messenger.addListener(GameMessageType.OnGameTimeUp, OnGameTimeUp);

        WindowManager2.GetInstance().OnAllWindowsClosed += HandleOnAllWindowsClosed;

        // Kept so OnDisable can unsubscribe from the same window manager instance.
        windowManager = WindowManager2.GetInstance();
    }

    private void OnDisable()
    {
        // Turns back on the global audio listener that CreateHero switched off.
        GlobalSoundManager.instance.ToggleGlobalListener(true);
        // messengers
        Messenger<Attacker>.removeListener(GameMessageType.OnHeroAttacked, OnHeroAttacked);
        Messenger<Attackable>.removeListener(GameMessageType.OnHeroAttack, OnHeroAttack);

        Messenger<ItemGenerationInfo>.removeListener(GameMessageType.OnItemsGenerated, OnItemsGenerated);
        Messenger<ItemCollectedInfo>.removeListener(GameMessageType.OnItemCollected, OnItemCollected);

        Messenger.removeListener(GameMessageType.OnGameTimeUp, OnGameTimeUp);

        windowManager.OnAllWindowsClosed -= HandleOnAllWindowsClosed;

        // The hero exists only in GAME and REPLAY, so edit and camp-raid scenes skip unsubscribing
        // here.
        if (hero != null && hero.health != null)
        {
            hero.health.OnHealthLost -= HandleOnHeroHealthLost;
            hero.health.OnHealthUpdated -= HandleOnHeroHealthUpdated;
        }

        hero = null;
    }

    /// <summary>
    /// Drives the editor tutorial dialogues that must wait until every open window has closed.
    /// </summary>
    private void HandleOnAllWindowsClosed()
    {
        if (editInfoMode == EditInfoMode.PLAYER)
        {
            // E_3b is queued by RemovePlaceable at the delete step. Showing it queues E_4 for the
            // next close.
            if (isShowE3b)
            {
                isShowE3b = false;

                DialogueManager.ShowDialogue("E_3b");

                isShowE4 = true;
            }
            else if (isShowE4)
            {
                // E_4 is the last dialogue and marks the tutorial done in player prefs.
                isShowE4 = false;

                DialogueManager.ShowDialogue("E_4");

                instance.SetTutorialDone();
            }
            else if (instance.IsInTutorial() && GetDefence().data.placeables.Count == 1 && hasJustPlacedPlaceable)
            {
                isInitMove = true;
                initMoveLoc = GetDefence().data.placeables[0].position;

                DialogueManager.ShowDialogue("E_2", "OK", ScaleAlignment.CENTER, delegate() {
                    editorUI.HintDrag();
                });
            }

            // Cleared so later window closes do not restart the drag step.
            hasJustPlacedPlaceable = false;
        }
    }

    /// <summary>
    /// Duplicates an existing placeable from its definition, then advances the tutorial if the
    /// duplicate step was waiting.
    /// </summary>
    public void GeneratePlaceableByHandByInstance(PlaceableDef def)
    {
        // A fresh definition copying type, level and position. GeneratePlaceableByHand then places
        // it at the hex under the camera's look point.
        PlaceableDef placeableDef = Placeable.CreateDefinition(def.type);
        placeableDef.type = def.type;
        placeableDef.level = def.level;
        placeableDef.position = def.position;

        Placeable placeable = GeneratePlaceableByHand(placeableDef);

        if (isInitDuplicate)
        {
            isInitDuplicate = false;

            // The rotate hint is offered only for a direction the grid allows, trying left, then
            // right. If neither fits, the tutorial skips to delete.
            if (terrain.hexGrid.CanRotateHexEntity(placeable, -1))
            {
                HintRotateLeft();
            }
            else if (terrain.hexGrid.CanRotateHexEntity(placeable, 1))
            {
                HintRotateRight();
            }
            else
            {
                HintDelete();
            }
        }
    }

    /// <summary>
    /// Places a new item from the codex at level 0, under the camera's look point.
    /// </summary>
    public void GeneratePlaceableByHandByPlaceableInfo(Client.Data.Codex.PlaceableInfo placeableInfo)
    {
        PlaceableDef placeableDef = Placeable.CreateDefinition(placeableInfo.type);
        placeableDef.type = placeableInfo.type;
        placeableDef.level = 0;

        GeneratePlaceableByHand(placeableDef);
    }

    /// <summary>
    /// Places a new item from a saved state, keeping its stored level.
    /// </summary>
    public void GeneratePlaceableByHandByPlaceableState(PlaceableStateDef placeableStateDef)
    {
        PlaceableDef placeableDef = Placeable.CreateDefinition(placeableStateDef.placeableType);
        placeableDef.type = placeableStateDef.placeableType;
        placeableDef.level = placeableStateDef.level;

        GeneratePlaceableByHand(placeableDef);
    }

    /// <summary>
    /// Sets the position to the hex under the camera's look point, spawns the placeable, and
    /// selects it in the editor if spawning worked.
    /// </summary>
    protected Placeable GeneratePlaceableByHand(PlaceableDef def)
    {
        def.position = HexGrid.GetHexVectorAtLocation(editorInput.GetCameraLookLocation(), Space.World);

        Placeable placeable = GeneratePlaceable(def);
        if (placeable != null)
        {
            editorInput.SelectPlaceable(placeable, SectionEditorMode.PLACEABLE_SELECTED);

            // Read by HandleOnAllWindowsClosed to start the drag step of the tutorial.
            hasJustPlacedPlaceable = true;
        }

        return placeable;
    }

    /// <summary>
    /// Spawns a placeable from its definition, snaps it to the grid, registers it and returns it.
    /// Returns null when there is no prefab or no hex fits.
    /// </summary>
    public Placeable GeneratePlaceable(PlaceableDef def)
    {
        GameObject go = Placeable.GetPrefab(def.type);

        if (go == null)
        {
            return null;
        }

        Placeable placeable = go.GetComponentInChildren<Placeable>();

        bool isValid = true;

        // positionInfoDef.type 1 picks a random free hex, type 2 puts it at the gold mine's guard
        // location, and any other value keeps def.position.
        switch (def.positionInfoDef.type)
        {
            case 1:
                Hex hex;
                int safeCount = 0;
                // Tries up to 200 random walkable hexes until one has ownership 0. If none is
                // free, def.position stays as it was.
                do
                {
                    hex = terrain.hexGrid.GetRandomWalkableHex();
                    safeCount++;
                } while (hex.ownership != 0 && safeCount < 200);

                if (hex.ownership == 0)
                {
                    def.position = hex.pos;
                }

                // GateDevice resets the type to 0, so the saved definition keeps the chosen hex
                // and later spawns do not pick a new random one.
                if (def.type == Client.Data.Codex.PlaceableInfo.Type.GateDevice)
                {
                    def.positionInfoDef.type = 0;
                }
                break;
            case 2:
                // Guard-location placeables are moved onto that hex directly. isValid false skips
                // the nearest-fit search below, so their footprint is not checked.
                def.position = HexGrid.GetHexVectorAtLocation(goldMine.guardLocation.position, Space.World);

                Hex parentHex = terrain.hexGrid.GetHexAtHexVector(def.position);
                placeable.targetObject.transform.position = parentHex.grid.transform.TransformPoint(parentHex.loc);
                isValid = false;
                break;
        }

        if (isValid)
        {
            // Rotates the footprint offsets by def.rotation, so the search checks the hexes the
            // placeable will really cover.
            List<HexVector> rotatedOffsets = new List<HexVector>();
            placeable.baseOffsets.ForEach(delegate(HexVector obj)
            {
                rotatedOffsets.Add(obj.Rotate(def.rotation));
            });

            // Closest hex where the rotated footprint fits. With none, the prefab is destroyed and
            // null is returned, so callers must handle null.
            Hex closestHex = terrain.hexGrid.FindNearestHex(def.position, rotatedOffsets);
            if (closestHex == null)
            {
                Placeable.DestroyPrefab(placeable, true);
                return null;
            }
            def.position = closestHex.pos;

            placeable.targetObject.transform.position = closestHex.grid.transform.TransformPoint(closestHex.loc);
        }

        // Any change to the definition or its level runs OnPlaceablesUpdated, which only acts in
        // edit mode.
        def.onUpdated += OnPlaceableUpdated;
        def.onLevelUpdated += OnPlaceableUpdated;

        placeable.Init(def);

        Attackable attackable = placeable.GetComponent<Attackable>();
        attackable.ApplyTeam(defensiveTeamInfo);

        // Editor presentation only in EDIT with the PLAYER or LOCATION editor. Other editors show
        // placeables in their game state.
        bool isEditMode = mode == GameMode.EDIT && (editInfoMode == EditInfoMode.PLAYER || editInfoMode == EditInfoMode.LOCATION);
        attackable.SetMode(isEditMode);
        attackable.SetHexEntity(placeable);

        attackable.ApplyHexLocations(terrain.hexGrid.GetHexesByHexEntity(placeable));

        // Placeables flagged ignoreGrid take up grid hexes only in the editor, so during play they
        // block no hexes.
        if (!placeable.ignoreGrid || isEditMode)
        {
            terrain.hexGrid.AddHexEntity(placeable);
        }

        placeableList.Add(placeable);

        if (isEditMode)
        {
            attackable.ActivateForEditor();
        }

        // During Load this returns early, and Load refreshes once when it is done.
        OnPlaceablesUpdated();
        // Proximity bonuses are recomputed after every spawn, in every mode, because this call
        // does not depend on OnPlaceablesUpdated.
        PostProcessPlaceablesProximity();

        return placeable;
    }

    /// <summary>
    /// Sets every placeable's proximityBonus to -1, then each GateDevice gives its ProximityBonus
    /// stat to placeables on neighbouring owned hexes. Where gates overlap the highest value wins:
    /// gates of 10 and 15 next to one wall leave it at 15.
    /// </summary>
    private void PostProcessPlaceablesProximity()
    {
        foreach (Placeable placeable in placeableList)
        {
            placeable.myPlaceableDef.proximityBonus = -1f;
        }

        foreach (Placeable placeable1 in placeableList)
        {

            if (placeable1.myPlaceableDef.type == PlaceableInfo.Type.GateDevice)
            {
                float bonusPercent = placeable1.myPlaceableDef.GetLevel().GetStat(Client.Data.Codex.GenericStat.Type.ProximityBonus).amount1;

                List<HexVector> nearHexes = placeable1.hexPosition.GetNeighbouringHexes();
                foreach (HexVector vec in nearHexes)
                {
                    Hex hex = terrain.hexGrid.GetHexAtHexVector(vec);
                    if (hex != null && hex.ownership > 0)
                    {
                        // hex.ownership holds the uid of the placeable on that hex, and 0 means
                        // free.
                        Placeable otherPlaceable = GetPlaceableByOwnership(hex.ownership);
                        if (otherPlaceable != null)
                        {
                            if (bonusPercent > otherPlaceable.myPlaceableDef.proximityBonus)
                            {
                                otherPlaceable.myPlaceableDef.proximityBonus = bonusPercent;
                            }
                        }
                    }
                }
            }
        }
    }

    public List<Placeable> GetPlaceables()
    {
        return placeableList;
    }

    /// <summary>
    /// Linear search by uid. Returns null when no placeable has that id.
    /// </summary>
    public Placeable GetPlaceableByOwnership(int id)
    {
        return placeableList.Find(obj => obj.uid == id);
    }

    /// <summary>
    /// Order matters: unsubscribe, clear the grid hexes, destroy the object, then drop it from the
    /// list, so the refresh that follows sees the list without it.
    /// </summary>
    public void RemovePlaceable(Placeable placeable)
    {
        placeable.definition.onUpdated -= OnPlaceableUpdated;

        terrain.hexGrid.RemoveHexEntity(placeable);

        Placeable.DestroyPrefab(placeable);
        placeableList.Remove(placeable);

        OnPlaceablesUpdated();

        // At the tutorial's delete step, the deletion queues dialogue E_3b and hides the hint
        // arrow.
        if (isInitDelete)
        {
            isInitDelete = false;

            isShowE3b = true;

            GlobalAssetManager.GetInstance().HideHintArrow();
        }
    }

    /// <summary>
    /// Same teardown as RemovePlaceable for every placeable, with one refresh at the end.
    /// </summary>
    private void RemoveAllPlaceables()
    {
        foreach (Placeable placeable in placeableList)
        {
            placeable.definition.onUpdated -= OnPlaceableUpdated;

            terrain.hexGrid.RemoveHexEntity(placeable);
            Placeable.DestroyPrefab(placeable);
        }
        placeableList.Clear();

        OnPlaceablesUpdated();
    }

    /// <summary>
    /// Counts from the last CalculateCategoryLimits call. Unknown categories return 0.
    /// </summary>
    public int GetPlaceableCountByCategory(PlaceableInfo.Category category)
    {
        switch (category)
        {
            case PlaceableInfo.Category.Towers:
                return towerCount;
            case PlaceableInfo.Category.Units:
                return unitCount;
            case PlaceableInfo.Category.Traps:
                return trapCount;
            case PlaceableInfo.Category.Walls:
                return wallCount;
        }

        return 0;
    }

    private void OnPlaceableUpdated()
    {
        OnPlaceablesUpdated();
    }

    /// <summary>
    /// Edit-mode refresh after any change: credits, category counts, proximity, the saved placeable
    /// list, and a new sync id so the change is seen as new.
    /// </summary>
    public void OnPlaceablesUpdated()
    {
        if (isDefenceLoading)
        {
            return;
        }
        if (mode != GameMode.EDIT)
        {
            return;
        }

        RefreshPlaceableStats();
        PostProcessPlaceablesProximity();
        UpdateDefenceRun();

        defenceRun.IncSyncId();
    }

    /// <summary>
    /// Total credits is each placeable's level credit cost plus its extra credit costs. For
    /// example, placeables of 100 and 120 with 20 extra give 240.
    /// </summary>
    private void RefreshPlaceableStats()
    {
        int tot = 0;
        placeableList.ForEach(delegate(Placeable obj)
        {
            tot += obj.levelInfo.credits;
            tot += (obj.definition as PlaceableDef).GetAdditionalCreditCosts();
        });

        credits.SetAmount(tot, true);

        CalculateCategoryLimits();
    }

    /// <summary>
    /// Recounts from scratch, so removals are reflected. Categories outside the four cases are not
    /// counted.
    /// </summary>
    private void CalculateCategoryLimits()
    {
        towerCount = 0;
        unitCount = 0;
        trapCount = 0;
        wallCount = 0;

        foreach (Placeable placeable in placeableList)
        {
            switch (placeable.codex.category)
            {
                case PlaceableInfo.Category.Towers:
                    ++towerCount;
                    break;
                case PlaceableInfo.Category.Units:
                    ++unitCount;
                    break;
                case PlaceableInfo.Category.Traps:
                    ++trapCount;
                    break;
                case PlaceableInfo.Category.Walls:
                    ++wallCount;
                    break;
            }
        }
    }

    public void OnEditorInputDown(Placeable placeable)
    {
    }

    /// <summary>
    /// Tutorial drag step: a drop on a different hex than initMoveLoc moves on to dialogue E_3 and
    /// the duplicate hint. Any other drop repeats the drag hint.
    /// </summary>
    public void OnEditorInputUp(Placeable placeable)
    {
        if (isInitMove)
        {
            if (placeable != null && initMoveLoc != placeable.definition.position)
            {
                DialogueManager.ShowDialogue("E_3", "OK", ScaleAlignment.CENTER, delegate() {
                    HintDuplicate();
                });
                isInitMove = false;

                editorUI.HideLowerMessage();
                GlobalAssetManager.GetInstance().HideHintArrow();
                editorUI.ChangeMode(SectionEditorMode.PLACEABLE_SELECTED);
            }
            else
            {
                editorUI.HintDrag();
            }
        }
    }

    /// <summary>
    /// A rotation during the rotate step moves the tutorial on to the delete hint.
    /// </summary>
    public void OnEditorRotated()
    {
        if (isInitRotate)
        {
            HintDelete();

            isInitRotate = false;
        }
    }

    /// <summary>
    /// Each hint sets the step flag that the next matching editor action checks, then points an
    /// arrow at the button concerned.
    /// </summary>
    private void HintDuplicate()
    {
        isInitDuplicate = true;

        editorUI.UnhintDrag();

        GlobalAssetManager.GetInstance().ShowHintArrow(editorUI.duplicateButton, editorUI.duplicateButton.transform, HintArrow.Rotation.DOWN);
    }

    private void HintRotateLeft()
    {
        isInitRotate = true;

        GlobalAssetManager.GetInstance().ShowHintArrow(editorUI.rotateLeftButton, editorUI.rotateLeftButton.transform, HintArrow.Rotation.DOWN);
    }

    private void HintRotateRight()
    {
        isInitRotate = true;

        GlobalAssetManager.GetInstance().ShowHintArrow(editorUI.rotateRightButton, editorUI.rotateRightButton.transform, HintArrow.Rotation.DOWN);
    }

    private void HintDelete()
    {
        isInitDelete = true;

        GlobalAssetManager.GetInstance().ShowHintArrow(editorUI.deleteButton, editorUI.deleteButton.transform, HintArrow.Rotation.DOWN);
    }

    /// <summary>
    /// Fills spawner caches for everything this run may spawn, then builds them in one CreateCache
    /// call at the end. Every AddToCache must come before that call.
    /// </summary>
    private void ProcessSpawnCaches()
    {
        // Each placeable adds its own spawn needs first.
        placeableList.ForEach(delegate(Placeable obj)
        {
            Attackable attackable = obj.GetComponent<Attackable>();
            attackable.ProcessSpawnCache();
        });

        // One pair of mage effects per mage troop: GAME counts loadout mages, CAMP_RAID counts
        // mages on both sides. For example, 2 defender mages and 1 attacker mage cache 3 of each
        // effect.
        int mageTroopCount = 0;
        if (mode == GameMode.GAME)
        {
            mageTroopCount += GameSceneSettings.loadoutTroops.FindAll(obj => obj.type == Client.Data.Codex.UnitInfo.Type.Mage).Count;
        }
        else if (mode == GameMode.CAMP_RAID)
        {
            mageTroopCount += GameSceneSettings.campRaidReport.defTroops.FindAll(obj => obj.type == Client.Data.Codex.UnitInfo.Type.Mage).Count;
            mageTroopCount += GameSceneSettings.campRaidReport.attTroops.FindAll(obj => obj.type == Client.Data.Codex.UnitInfo.Type.Mage).Count;
        }
        for (int i = 0; i < mageTroopCount; i++)
        {
            Spawner2.spawner.AddToCache((GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/MageRangeStrikeEffect")) as GameObject, 1);
            Spawner2.spawner.AddToCache((GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/MageAoEEffect")) as GameObject, 1);
        }

        // Loadout item bonuses add their effects. Null loadout slots are skipped.
        GameSceneSettings.loadoutItems.ForEach(delegate(ItemDef itemDef)
        {
            if (itemDef != null)
            {
                Client.Data.Codex.ItemInfo itemInfo = itemDef.GetInfo();
                foreach (Bonus bonus in itemInfo.inGameBonuses)
                {
                    GameObject effect = null;
                    switch (bonus.type)
                    {
                        case Bonus.Type.HealthPer:
                        case Bonus.Type.HealthFixed:
                            effect = (GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/" + HealthReplenish.GetEffectName())) as GameObject;
                            Spawner2.spawner.AddToCache(effect, 1);
                            break;
                        case Bonus.Type.FireStrike:
                            effect = (GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/" + FireStrike.GetThrowDownName())) as GameObject;
                            Spawner2.spawner.AddToCache(effect, 1);
                            effect = (GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/" + FireStrike.GetEffectName())) as GameObject;
                            Spawner2.spawner.AddToCache(effect, 1);
                            break;
                        case Bonus.Type.DragonStrike:
                            effect = (GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/" + DragonStrike.GetThrowDownName())) as GameObject;
                            Spawner2.spawner.AddToCache(effect, 1);
                            effect = (GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/" + DragonStrike.GetEffectName())) as GameObject;
                            Spawner2.spawner.AddToCache(effect, 1);
                            break;
                        case Bonus.Type.StunBomb:
                            effect = (GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/" + StunBomb.GetThrowDownName())) as GameObject;
                            Spawner2.spawner.AddToCache(effect, 1);
                            effect = (GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/" + StunBomb.GetEffectName())) as GameObject;
                            Spawner2.spawner.AddToCache(effect, 1);
                            // Stun bombs also cache 10 stun indicators, and the discombobulator
                            // caches 6 of its indicator.
                            GameObject indicatorPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/StunnedIndicator")) as GameObject;
                            Spawner2.spawner.AddToCache(indicatorPrefab, 10);
                            break;
                        case Bonus.Type.Discombobulator:
                            effect = (GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/" + Discombobulate.GetThrowDownName())) as GameObject;
                            Spawner2.spawner.AddToCache(effect, 1);
                            effect = (GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/" + Discombobulate.GetEffectName())) as GameObject;
                            Spawner2.spawner.AddToCache(effect, 1);
                            GameObject indicatorPrefab2 = (GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/" + Discombobulate.GetIndicatorName())) as GameObject;
                            Spawner2.spawner.AddToCache(indicatorPrefab2, 6);
                            break;
                        case Bonus.Type.Cleanse:
                            effect = (GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/" + CleanseEffect.GetEffectName())) as GameObject;
                            Spawner2.spawner.AddToCache(effect, 1);
                            break;
                        case Bonus.Type.Shield:
                            effect = (GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/" + ShieldEffect.GetEffectName())) as GameObject;
                            Spawner2.spawner.AddToCache(effect, 1);
                            break;
                    }
                }
            }
        });

        // Sword bonuses and enchantment bonuses add their own effects through ApplyBonusCache.
        // Skipped when there is no hero.
        if (hero != null)
        {
            hero.swordInfo.bonuses.ForEach(delegate(Bonus bonus)
            {
                ApplyBonusCache(bonus);
            });

            hero.sword.itemDef.enchantments.ForEach(delegate(EnchantmentDef ench)
            {
                ench.GetLevelInfo().bonuses.ForEach(delegate(Bonus bonus)
                {
                    ApplyBonusCache(bonus);
                });
            });
        }

        // Process spawn cache.
        Spawner2.spawner.CreateCache();
    }

    /// <summary>
    /// Only StunChance needs a cached effect: eight stun indicators. Any other bonus type adds
    /// nothing.
    /// </summary>
    private void ApplyBonusCache(Bonus bonus)
    {
        GameObject effect;

        switch (bonus.type)
        {
            case Bonus.Type.StunChance:
                effect = (GameObject)Instantiate(Resources.Load("Prefabs/Forest/Effects/StunnedIndicator")) as GameObject;
                Spawner2.spawner.AddToCache(effect, 8);
                break;
        }
    }

    /// <summary>
    /// Switches the spawned defence and, outside camp raids, the hero into play, and fills the
    /// attackable and collider lists used while fighting.
    /// </summary>
    public void ActivateGame()
    {
        if (mode != GameMode.CAMP_RAID)
        {
            hero.gameObject.SetActive(true);
            hero.ApplyTeam(attackingTeamInfo);
            // A hero instance passed in the settings is used before the profile's own hero.
            if (GameSceneSettings.heroInstance != null)
            {
                hero.SetInstanceDef(GameSceneSettings.heroInstance);
            }
            else
            {
                hero.SetDef(ClientManager.client.userData.profile.hero);
            }
            
            hero.ActivateForGame();
            hero.health.OnHealthLost += HandleOnHeroHealthLost;
            hero.health.OnHealthUpdated += HandleOnHeroHealthUpdated;

            AddAttacker(hero);
        }

        // New lists for each activation, so entries from an earlier activation do not remain.
        attackableList = new List<Attackable>();
        allAttackableList = new List<Attackable>();
        placeableList.ForEach(delegate(Placeable obj) 
        {
            ((PlaceableDef)obj.definition).isDestroyed = false;

            Attackable attackable = obj.GetComponent<Attackable>();
            attackableList.Add(attackable);
            allAttackableList.Add(attackable);

            attackable.ActivateForGame();

            // Only targetable placeables add their colliders to the defensive list.
            if (attackable.collider != null)
            {
                if (attackable.isTargetable)
                {
                    defensiveColliders.Add(attackable.collider);
                }
            }

            // Placeables that can attack also join the attacker lists.
            if (attackable is Attacker)
            {
                AddAttacker(attackable as Attacker);
            }

            // HandleOnAttackableDie removes this subscription when it runs.
            attackable.OnDie += HandleOnAttackableDie;
        });

        if (electricGate != null)
        {
            electricGate.ActivateAll(defenceRun.factionType);
        }

        // The gold mine is a target too, so its collider joins the defensive list.
        if (goldMine != null)
        {
            defensiveColliders.Add(goldMine.collider);

            goldMine.ActivateForGame();
        }
    }

    public void ActivateCampRaid()
    {
    }

    /// <summary>
    /// Potion tutorial: the first time health drops below half, the game pauses and points at the
    /// first item icon. Exit sets timeScale back to 1.
    /// </summary>
    private void HandleOnHeroHealthUpdated(int health, float percent, HealthUpdateInfo info)
    {
        if (isDoingPotionTutorial && percent < 0.5f)
        {
            Time.timeScale = 0f;
            isDoingPotionTutorial = false;
            DialogueManager.ShowDialogue("GP_P", "OK", ScaleAlignment.CENTER, delegate()
            {
                GlobalAssetManager.GetInstance().ShowHintArrow(gameUI.itemIcons[0].inputElement, gameUI.itemIcons[0].transform, HintArrow.Rotation.RIGHT);
            });
        }
    }

    /// <summary>
    /// On hero death, defenders are told they won and attackers that they lost, then the run fails.
    /// </summary>
    private void HandleOnHeroHealthLost(GameObject go, HealthUpdateInfo info)
    {
        defensiveAttackers.ForEach(delegate(Attacker attacker)
        {
            attacker.EndGame(true);
        });

        offensiveAttackers.ForEach(delegate(Attacker attacker)
        {
            attacker.EndGame(false);
        });

        // Unsubscribed so a second health-lost event cannot trigger the fail twice.
        hero.health.OnHealthLost -= HandleOnHeroHealthLost;
        hero.health.OnHealthUpdated -= HandleOnHeroHealthUpdated;

        StartCoroutine(TriggerAttackFail());
    }

    /// <summary>
    /// Returns a copy, so callers can loop over it while deaths remove entries from the real list.
    /// </summary>
    public List<Attackable> GetAttackables()
    {
        return new List<Attackable>(attackableList);
    }

    /// <summary>
    /// Updates the requirements after a defence placeable dies, counting from the survivors that
    /// remain.
    /// </summary>
    private void HandleOnAttackableDie(Attackable target, HealthUpdateInfo info)
    {
        target.OnDie -= HandleOnAttackableDie;
        attackableList.Remove(target);

        Client.Data.Codex.LocationCompleteRequirement req;

        // Each death first applies a DefeatPlaceable requirement with the placeable type's name.
        req = new Client.Data.Codex.LocationCompleteRequirement();
        req.type = Client.Data.Codex.LocationCompleteRequirement.Type.DefeatPlaceable;
        req.targetType = target.placeableId.ToString();
        ApplyLocationRequirement(req);

        // Counts over survivors only: placeableCount is the same type as the dead one,
        // destroyableCount has isDestructible, and unitCount is the six unit types.
        int unitCount = 0;
        int terrainCount = attackableList.Count;
        int destroyableCount = 0;
        int placeableCount = 0;
        foreach (Attackable attackable in attackableList)
        {
            if (attackable.placeableId == target.placeableId)
            {
                placeableCount++;
            }

            if (((PlaceableDef)attackable.definition).GetInfo().isDestructible)
            {
                destroyableCount++;
            }
            switch (attackable.placeableId)
            {
                case Client.Data.Codex.PlaceableInfo.Type.Soldier:
                case Client.Data.Codex.PlaceableInfo.Type.Archer:
                case Client.Data.Codex.PlaceableInfo.Type.Mage:
                case Client.Data.Codex.PlaceableInfo.Type.Healer:
                case Client.Data.Codex.PlaceableInfo.Type.Champion:
                case Client.Data.Codex.PlaceableInfo.Type.CorruptedAgent:
                    unitCount++;
                    break;
            }
        }

		// A destroyed gate device cuts its connection on the electric gate.
		if (target.placeableId == Client.Data.Codex.PlaceableInfo.Type.GateDevice)
		{
            electricGate.DeactivateConnection();
		}

        if (locationInfo != null)
        {
            // Location 4 shows progress against three units. With 1 unit left the text reads "2/3
            // MINIONS DEFEATED!".
            if (locationInfo.id == 4 && unitCount > 0)
            {
                gameUI.RefreshLowerMessage((3 - unitCount) + "/3 MINIONS DEFEATED!", false, 2f, Color.white);
            }
        }

        // Last of its type gone: DefeatAllPlaceables for that type.
        if (placeableCount == 0)
        {
            req = new Client.Data.Codex.LocationCompleteRequirement();
            req.type = Client.Data.Codex.LocationCompleteRequirement.Type.DefeatAllPlaceables;
            req.targetType = target.placeableId.ToString();
            ApplyLocationRequirement(req);
        }

        // No units left: DefeatAllUnits. A defender spawned later clears it again through
        // ResetUnitRequirements.
        if (unitCount == 0)
        {
            req = new Client.Data.Codex.LocationCompleteRequirement();
            req.type = Client.Data.Codex.LocationCompleteRequirement.Type.DefeatAllUnits;
            ApplyLocationRequirement(req);
        }

        // Nothing destructible left: DefeatEverything.
        if (destroyableCount == 0)
        {
            req = new Client.Data.Codex.LocationCompleteRequirement();
            req.type = Client.Data.Codex.LocationCompleteRequirement.Type.DefeatEverything;
            ApplyLocationRequirement(req);
        }
    }

    public void ShowLowerMessage(string message, float length, Color col)
    {
        gameUI.RefreshLowerMessage(message, false, length, col);
    }

    private void OnItemsGenerated(ItemGenerationInfo info)
    {
        StartCoroutine(GenerateItems(info));
    }

    /// <summary>
    /// Adds a picked-up drop to the attacker's progress: id 100 to gold, 101 to crystal, and
    /// anything else to the item list.
    /// </summary>
    private void OnItemCollected(ItemCollectedInfo info)
    {
        switch (info.dropItem.itemId)
        {
            case 100:
                progressResourcesAttacker.gold.AddAmount(info.amount);
                break;
            case 101:
                progressResourcesAttacker.crystal.AddAmount(info.amount);
                break;
            default:
                Client.Data.Codex.ItemInfo itemInfo = CodexItems.instance.GetItem(info.dropItem.itemId);
                // Stackable items add one to the first entry of the same id that is below the
                // stack limit, or else start a new entry. With stack 3 and an entry holding 3, a
                // new entry is started.
                if (itemInfo.stack > 1)
                {
                    bool isFound = false;
                    foreach (ItemDef itemDef in progressItemsWonAttacker)
                    {
                        if (itemDef.itemId == info.dropItem.itemId && itemDef.amount < itemInfo.stack)
                        {
                            itemDef.amount++;
                            isFound = true;
                            break;
                        }
                    }
                    if (!isFound)
                    {
                        progressItemsWonAttacker.Add(new ItemDef()
                        {
                            itemId = info.dropItem.itemId
                        });
                    }
                }
                else
                {
                    progressItemsWonAttacker.Add(new ItemDef()
                    {
                        itemId = info.dropItem.itemId
                    });
                }
                break;
        }

        // Loot requirements are checked after every pickup.
        CheckLootItemsLocationRequirement();
    }

    /// <summary>
    /// Spawns the drops one at a time, 0.1 s apart, after the given delay, in shuffled order. The
    /// position is read before the wait, so the drop point stays fixed even if the source moves.
    /// </summary>
    private IEnumerator GenerateItems(ItemGenerationInfo info)
    {
        Vector3 pos = info.location.position;

        yield return new WaitForSeconds(info.delay);

        info.items.Shuffle();
        while (info.items.Count > 0)
        {
            DropItem item = info.items[0];

            GameObject prefab = null;
            // Ids 100, 101 and 107 have their own prefabs and a delayed pickup sound. Any other id
            // uses the generic item prefab.
            switch (item.itemId)
            {
                case 100:
                    prefab = coinPrefab;
                    StartCoroutine(PlayCollectableAudio("collect_gold"));
                    break;
                case 101:
                    prefab = crystalPrefab;
                    StartCoroutine(PlayCollectableAudio("collect_crystal"));
                    break;
                case 107:
                    prefab = arcliteShardPrefab;
                    StartCoroutine(PlayCollectableAudio("collect_crystal"));
                    break;
                default:
                    prefab = itemCollectionPrefab;
                    break;
            }

            // Raised 0.3 units above the drop point, using the prefab's own rotation.
            GameObject go = Spawner2.Spawn(prefab, pos + (Vector3.up * 0.3f), prefab.transform.rotation);
            Collectable collectable = go.GetComponent<Collectable>();
            collectable.Init(item);

            info.items.RemoveAt(0);

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Waits 0.8 s after spawning before playing the "_down" variant of the sound at volume 0.6.
    /// </summary>
    private IEnumerator PlayCollectableAudio(string id)
    {
        yield return new WaitForSeconds(0.8f);
        gameAudio.audio.PlayOneShot(AudioCache.GetClip(id + "_down"), 0.6f);
    }

    /// <summary>
    /// Overload for placeable units: always joins the defensive team, whatever teamType says, and
    /// is never added to the attacker lists.
    /// </summary>
    public GameObject GenerateUnit(PlaceableDef def, bool isCache, Vector3 pos, Quaternion rot, TeamType teamType, bool isColliderUnit, CharacterMobility mobility)
    {
		GameObject go = Placeable.GetPrefab(def.type);

		Character character = go.GetComponentInChildren<Character>();

        character.transform.position = pos;
        character.transform.rotation = rot;
        character.Init(mobility);

        character.ApplyTeam(defensiveTeamInfo);
		character.SetDef(def);

        character.ActivateForGame();

		return character.gameObject;
    }

    /// <summary>
    /// Overload for troops: isCache chooses Character.GetPrefab or Character.GetInstance, teamType
    /// picks the team colours, and isColliderUnit registers it through AddAttacker.
    /// </summary>
    public GameObject GenerateUnit(UnitDef def, bool isCache, Vector3 pos, Quaternion rot, TeamType teamType, bool isColliderUnit, CharacterMobility mobility)
    {
        Character character = null;

        if (isCache)
        {
            character = Character.GetPrefab(def.type).GetComponentInChildren<Character>();
        }
        else
        {
            character = Character.GetInstance(def.type).GetComponentInChildren<Character>();
        }

        character.transform.position = pos;
        character.transform.rotation = rot;
        character.Init(mobility);

        if (teamType == TeamType.ATTACK)
        {
            character.ApplyTeam(attackingTeamInfo);
            character.SetDef(def);
        }
        else
        {
            character.ApplyTeam(defensiveTeamInfo);
            character.SetDef(def);
        }

        character.ActivateForGame();

		if (isColliderUnit)
        {
            AddAttacker(character);
        }

        return character.gameObject;
    }

    /// <summary>
    /// Attackers are sorted by team. Only attack-side attackers add their collider here. A new
    /// defensive Character marks DefeatAllUnits undone, since a living defender exists again.
    /// </summary>
    private void AddAttacker(Attacker attacker)
    {
        if (attacker.team.type == TeamType.ATTACK)
        {
            offensiveAttackers.Add(attacker);
            offensiveColliders.Add(attacker.collider);
        }
        else if (attacker.team.type == TeamType.DEFENCE)
        {
            defensiveAttackers.Add(attacker);
            if (attacker is Character)
            {
                ResetUnitRequirements();
            }
        }
    }

    /// <summary>
    /// Removes the attacker from whichever team list holds it, then removes its collider from
    /// whichever collider list holds it.
    /// </summary>
    public void RemoveAttacker(Attacker attacker)
    {
        if (offensiveAttackers.Contains(attacker))
        {
            offensiveAttackers.Remove(attacker);
        }
        else if (defensiveAttackers.Contains(attacker))
        {
            defensiveAttackers.Remove(attacker);
        }

        if (offensiveColliders.Contains(attacker.collider))
        {
            offensiveColliders.Remove(attacker.collider);
        }
        else if (defensiveColliders.Contains(attacker.collider))
        {
            defensiveColliders.Remove(attacker.collider);
        }
    }

    /// <summary>
    /// Destroys the placeable object behind the unit's hex entity. The attacker lists are not
    /// changed here.
    /// </summary>
    public void DestroyUnit(Attacker unit)
    {
        Placeable.DestroyPrefab(unit.hexEntity as Placeable);
    }

    /// <summary>
    /// Spawns a camp-raid unit at its side's spawn point, with the centre location as its home.
    /// </summary>
    public Character GenerateCampRaidUnit(TeamType teamType, int slotId, UnitIndDef unitIndDef, bool isCache)
    {
        Vector3 pos;
        if (teamType == TeamType.ATTACK)
        {
            pos = campRaidAttackerSpawnLoc.position;
        }
        else
        {
            pos = campRaidDefenderSpawnLoc.position;
        }

        return GenerateCampRaidUnit(teamType, slotId, unitIndDef, isCache, campRaidCentreLoc.position, pos);
    }

    public Character GenerateCampRaidUnit(TeamType teamType, int slotId, UnitIndDef unitIndDef, bool isCache, Vector3 homePos, Vector3 pos)
    {
		// Logged as used before spawning, like GenerateHelp.
		attackActionLog.unitsUsed.Add(unitIndDef);

        Character unit = GenerateUnit(new UnitDef() { type = unitIndDef.type, level = unitIndDef.level }, isCache, pos, Quaternion.identity, teamType, true, CharacterMobility.MOBILE).GetComponentInChildren<Character>();

        unit.raidCampSlotId = slotId;
        unit.raidCampTroopId = unitIndDef.id;
        unit.OnDie += HandleOnCampRaidUnitDie;

        // Camp-raid units add their collider by hand, because AddAttacker only does so for the
        // attack side.
        if (teamType == TeamType.ATTACK)
        {
            offensiveColliders.Add(unit.collider);
            campRaidAttackingUnits.Add(unit);
        }
        else if (teamType == TeamType.DEFENCE)
        {
            defensiveColliders.Add(unit.collider);
            campRaidDefensiveUnits.Add(unit);
        }

        // The unit can attack at once and walks from its spawn point to its home position.
        unit.EnableAttack();
        unit.SetHomePosition(homePos);
        unit.ReturnToHomeLocation();

        return unit;
    }

    /// <summary>
    /// On a camp-raid death, the team records the loss and sends its next reserve troop into the
    /// same slot. Then it checks whether either side has run out.
    /// </summary>
    void HandleOnCampRaidUnitDie(Attackable go, HealthUpdateInfo info)
    {
        Character unit = go.GetComponent<Character>();
        unit.OnDie -= HandleOnCampRaidUnitDie;

        campRaidUI.FadeOutTroop(unit.team.type, unit.raidCampSlotId);

        UnitIndDef nextTroop = null;
        Character nextUnit = null;

        if (unit.team.type == TeamType.ATTACK)
        {
            campRaidAttackingUnits.Remove(unit);
            campRaidAttackingTeam.OnTroopDefeated(unit.raidCampTroopId);

            if (campRaidAttackingTeam.remainingTroops.Count > 0)
            {
                nextTroop = campRaidAttackingTeam.ActivateNextTroop();
                // The replacement's home is the slot's position. It starts behind that point:
                // attackers at z -0.3 minus up to 1, defenders at z -29 minus up to 1.
                Vector3 campPos = CalculateRaidCampHomePos(CAMP_RAID_MAX_TROOP_COUNT, 2f, unit.raidCampSlotId);
                nextUnit = GenerateCampRaidUnit(TeamType.ATTACK, unit.raidCampSlotId, nextTroop, true, campPos, new Vector3(campPos.x, 0f, -0.3f - UnityEngine.Random.Range(0f, 1f)));
            }
        }
        else if (unit.team.type == TeamType.DEFENCE)
        {
            campRaidDefensiveUnits.Remove(unit);
            campRaidDefensiveTeam.OnTroopDefeated(unit.raidCampTroopId);

            if (campRaidDefensiveTeam.remainingTroops.Count > 0)
            {
                nextTroop = campRaidDefensiveTeam.ActivateNextTroop();
                Vector3 campPos = CalculateRaidCampHomePos(CAMP_RAID_MAX_TROOP_COUNT, 2f, unit.raidCampSlotId);
                nextUnit = GenerateCampRaidUnit(TeamType.DEFENCE, unit.raidCampSlotId, nextTroop, true, campPos, new Vector3(campPos.x, 0f, -29f - UnityEngine.Random.Range(0f, 1f)));
            }
        }

        if (nextTroop != null)
        {
            campRaidUI.SetNewTroop(unit.team.type, unit.raidCampSlotId, nextTroop, nextUnit);
        }

        // A side has lost when it has no reserve troops and no living units. The attack side is
        // checked first, and the first result calls EndCampRaidGame.
        if (campRaidAttackingTeam.remainingTroops.Count == 0 && campRaidAttackingUnits.Count == 0)
        {
            Debug.Log("defence won!");
            EndCampRaidGame(TeamType.DEFENCE, false);
        }
        else if (campRaidDefensiveTeam.remainingTroops.Count == 0 && campRaidDefensiveUnits.Count == 0)
        {
            Debug.Log("attack won!");
            EndCampRaidGame(TeamType.ATTACK, false);
        }
    }

    /// <summary>
    /// Spawns a called troop for the attack next to the hero, links it to its camp troop id, makes
    /// it the hero's helper, and adds its gold cost to the spend total.
    /// </summary>
    public Character GenerateHelp(UnitIndDef unitIndDef, bool isCache)
    {
		attackActionLog.unitsUsed.Add(unitIndDef);

		Vector3 pos = GetHelpPosition();

        Character character = GenerateUnit(new UnitDef()
            {
                type = unitIndDef.type,
                level = unitIndDef.level
            },
            isCache, pos, Quaternion.identity, TeamType.ATTACK, true, CharacterMobility.MOBILE
        ).GetComponentInChildren<Character>();

        // Dictionary.Add throws if the same character is added twice. Each spawn returns its own
        // character.
        helpCharacterTroopIds.Add(character, unitIndDef.id);

        character.EnableAttack();
        character.OnDie += HandleOnHelpDie;

        hero.AddHelper(character);
        helpCharacters.Add(character);

        character.ReturnToDefaultLocation(false);

        // Calling a troop finishes the troop tutorial for good and hides its hint arrow.
        if (isDoingTroopTutorial)
        {
            PlayerPrefs.SetInt("hasDoneTroopTut", 1);
            isDoingTroopTutorial = false;

            GlobalAssetManager.GetInstance().HideHintArrow();
        }

        // Gold cost comes from the unit's codex entry at the troop's level. A unit with no gold
        // cost adds nothing.
        Client.Data.Codex.Cost goldCost = CodexUnits.instance.Get(unitIndDef.type).levels[unitIndDef.level].costs.Find(obj => obj.type == Client.Data.Codex.Cost.Type.Gold);
        if (goldCost != null)
        {
            totalAttackGoldSpent += goldCost.amount;
        }

        return character;
    }

    /// <summary>
    /// A called troop's death removes it from the helpers. In real PvE or PvP attacks it is also
    /// logged as killed and removed from the training camp.
    /// </summary>
    private void HandleOnHelpDie(Attackable go, HealthUpdateInfo info)
    {
        Character character = go.GetComponent<Character>();
        character.OnDie -= HandleOnHelpDie;

        helpCharacters.Remove(character);
        hero.RemoveHelper(character);

        if (mode == GameMode.GAME)
        {
			if (gameInfoMode == GameInfoMode.PVE || gameInfoMode == GameInfoMode.PVP)
			{
				int troopId = helpCharacterTroopIds[character];
				UnitIndDef troopDef = attackActionLog.unitsUsed.Find(obj => obj.id == troopId);

				if (troopDef != null)
				{
					attackActionLog.unitsKilled.Add(troopDef);
					ClientManager.client.userData.village.GetTrainingCamp().RemoveTroopById(troopId);
				}
			}
        }

        helpCharacterTroopIds.Remove(character);
    }

    /// <summary>
    /// Troops join in on whatever the hero attacks, and OnHeroAttacked does the same for whatever
    /// attacks the hero.
    /// </summary>
    private void OnHeroAttack(Attackable target)
    {
        foreach (Character character in helpCharacters)
        {
            character.AddTarget(null, target, AddAttackType.SIGHTED);
        }
    }

    private void OnHeroAttacked(Attackable target)
    {
        foreach (Character character in helpCharacters)
        {
            character.AddTarget(null, target, AddAttackType.SIGHTED);
        }
    }

    /// <summary>
    /// Crits use the big prefab. The number spawns one unit above the target point and faces the
    /// same way as the camera.
    /// </summary>
    public void ShowHealthUpdateNotification(Attackable target, HealthUpdateInfo info)
    {
        GameObject prefab = info.isCrit ? healthNotificationBigPrefab : healthNotificationPrefab;
        GameObject go = Spawner2.Spawn(prefab, target.targetPosition.position + Vector3.up, Quaternion.identity);
        GameHealthUpdateNotification script = go.GetComponent<GameHealthUpdateNotification>();
        script.Init(info);

        go.transform.forward = Camera.main.transform.forward;
    }

    public bool CanUseItem(ItemDef itemDef)
    {
        return hero.CanUseItem(itemDef);
    }

    /// <summary>
    /// Return value is the buffer that you need to add to the cooldown.
    /// </summary>
    /// <param name="itemDef"></param>
    /// <param name="isFromQueue"></param>
    public float UseLoadoutItem(ItemDef itemDef, bool isFromQueue)
    {
        Debug.Log("UseLoadoutItem - itemDef:" + itemDef.GetInfo().name + ", isFromQueue:" + isFromQueue);
        // Applies each in-game bonus of the item. The result is -2 when the use failed, -1 when it
        // worked with no duration, and the duration plus 0.5 otherwise.
        Client.Data.Codex.ItemInfo itemInfo = itemDef.GetInfo();

        // Each bonus case overwrites isValid, so with several bonuses only the last one decides.
        // Only Shield and AttackSpeed set a length.
        bool isValid = true;
        float length = -1f;

        itemInfo.inGameBonuses.ForEach(delegate(Bonus bonus)
        {
            switch (bonus.type)
            {
                case Bonus.Type.HealthFixed:
                    // Using a HealthFixed item ends the potion tutorial for good, whether or not
                    // the drink succeeds.
                    GlobalAssetManager.GetInstance().HideHintArrow();

                    isDoingPotionTutorial = false;

                    PlayerPrefs.SetInt("hasDonePotionTut", 1);
                    isValid = hero.DrinkPotion(bonus);
                    break;
                case Bonus.Type.FireStrike:
                    isValid = hero.StartSpecialAttack(bonus);
                    break;
                case Bonus.Type.DragonStrike:
                    isValid = hero.StartSpecialAttack(bonus);
                    break;
                case Bonus.Type.HealingTotem:
                    isValid = CreateHealingTotem(bonus);
                    break;
                case Bonus.Type.StunBomb:
                    isValid = hero.StartSpecialAttack(bonus);
                    break;
                case Bonus.Type.Discombobulator:
                    isValid = hero.StartSpecialAttack(bonus);
                    break;
                case Bonus.Type.Cleanse:
                    isValid = hero.DrinkPotion(bonus);
                    break;
                case Bonus.Type.Shield:
                    isValid = hero.DrinkPotion(bonus);
                    length = bonus.amount;
                    break;
                case Bonus.Type.AttackSpeed:
                    isValid = hero.DrinkPotion(bonus);
                    length = bonus.amount2;
                    break;
            }
        });

        if (isValid)
        {
            // The market listing's gold cost is used first, and the item's own cost is the
            // fallback. Either adds to totalAttackGoldSpent.
            Client.Data.Codex.MarketItemInfo marketItem = CodexMarket.instance.GetItemByItemId(itemDef.itemId);
            Client.Data.Codex.Cost gold = null;
            if (marketItem != null)
            {
                gold = marketItem.costs.Find(obj => obj.type == Client.Data.Codex.Cost.Type.Gold);
            }

            if (gold == null)
            {
                gold = itemInfo.costs.Find(obj => obj.type == Client.Data.Codex.Cost.Type.Gold);
            }

            if (gold != null)
            {
                totalAttackGoldSpent += gold.amount;
            }
            if (isValid)
            {
                if (mode == GameMode.GAME)
				{
                    // Only real PvE and PvP attacks take the item from the inventory and log it.
                    // TEST and other modes keep it.
                    if (gameInfoMode == GameInfoMode.PVE || gameInfoMode == GameInfoMode.PVP)
                    {
                        ClientManager.client.userData.inventory.RemoveAmountOfItem(itemDef.itemId, 1);
                        attackActionLog.itemsUsed.Add(itemDef);
                    }
                }
            }

            // This is for the in-game menu buffer.
            if (length > 0f)
            {
                // For example a Shield of amount 5 returns 5.5.
                length += 0.5f;
            }

            // Tracking is skipped for test runs.
            if (gameInfoMode != GameInfoMode.TEST)
            {
                TrackingManager.Track("UseLoadoutItem", itemDef.itemId);
                TrackingManager.TrackGAEvent("Game", "Use Item", itemDef.itemId.ToString());

                TrackingManager.TrackUnity(
                    "UseLoadoutItem",
                    new Dictionary<string, object> {
                        { "itemId", itemDef.itemId},
                    }
                );
            }

            return length;
        }
        else
        {
            // A failed use is queued on the hero to try again, unless this call came from that
            // queue, which keeps a failing item from queueing itself again.
            if (!isFromQueue)
            {
                hero.QueueUseItem(itemDef);
            }
        }

        return -2f;
    }

    /// <summary>
    /// Places a healing totem on the floor 0.7 units in front of the hero along world z. Always
    /// reports success.
    /// </summary>
    private bool CreateHealingTotem(Bonus bonus)
    {
        GameObject go = Spawner2.SpawnByName("HealingTotem", Vector3.zero, Quaternion.identity);

        Ray ray = new Ray(hero.transform.position + (Vector3.forward * 0.7f), Vector3.down);
        RaycastHit hit;
        Vector3 finalPos;
        // Ray down up to 500 units on the Floor layer only. With no hit, the totem stays at the
        // ray's start point.
        if (Physics.Raycast(ray, out hit, 500, 1 << LayerMask.NameToLayer("Floor")))
        {
            finalPos = hit.point;
        }
        else
        {
            finalPos = ray.origin;
        }

        go.transform.position = finalPos;

        go.GetComponent<HealingTotem>().Init(bonus);

        return true;
    }

    public void SetCurrentHelpLocation(Transform location)
    {
        helpLocation = location;
    }

    /// <summary>
    /// Without a help location the ray starts 2 up and 2 forward along world z from the hero: a
    /// hero at (0,0,0) gives origin (0,2,2). It then drops onto the Floor layer, or returns the
    /// origin if it hits nothing.
    /// </summary>
    public Vector3 GetHelpPosition()
    {
        Ray ray;
        if (helpLocation == null)
        {
            ray = new Ray(hero.transform.position + (Vector3.up * 2f) - (Vector3.back * 2f), Vector3.down);
        }
        else
        {
            ray = new Ray(helpLocation.position, Vector3.down);
        }

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 500, 1 << LayerMask.NameToLayer("Floor")))
        {
            return hit.point;
        }

        return ray.origin;
    }

    /// <summary>
    /// Starts a test attack on the defence being edited by reloading the Game scene in GAME mode
    /// with TEST info mode.
    /// </summary>
    public void PlayLevel()
    {
        ClearUp();

        GameSceneSettings.defence = defenceRun;
        GameSceneSettings.mode = GameMode.GAME;

        if (editInfoMode == EditInfoMode.GUILD_MEMBER)
        {
            ClientManager.client.userData.missions.ProgressOnRequirementEvent(Client.Data.Codex.Requirement.Type.TestGuildMemberRun, string.Empty, -1, 1);
        }

        GameSceneSettings.gameInfoMode = GameInfoMode.TEST;

        SceneLoader.GetInstance().LoadScene("Game");
    }

    /// <summary>
    /// Switches the UI and camera to the mode. All three UI roots start hidden, and each branch
    /// turns on the one it needs.
    /// </summary>
    private IEnumerator StartMode(GameMode mode)
    {
        this.mode = mode;
        cameraManager.SwitchTo(mode);

        editorUI.gameObject.SetActive(false);
        gameUI.gameObject.SetActive(false);
        campRaidUI.gameObject.SetActive(false);

        if (mode == GameMode.EDIT)
        {
            // Full editing, with hex grids shown, only in the PLAYER and LOCATION editors.
            bool isFullEdit = (editInfoMode == EditInfoMode.PLAYER || editInfoMode == EditInfoMode.LOCATION);

            terrain.ToggleHexGrids(isFullEdit);

            editorUI.gameObject.SetActive(true);
            editorUI.Init(isFullEdit, editInfoMode == EditInfoMode.ATTACKABLE, editInfoMode == EditInfoMode.PLAYER || editInfoMode == EditInfoMode.GUILD_MEMBER);

            gameUI.gameObject.SetActive(false);

            editorInput.ResetSelected();
            editorInput.Init(isFullEdit, terrain.totalCamLength);
        }
        else if (mode == GameMode.GAME)
        {
            // The marker must exist before CreateHero, because the hero is initialised with it.
            CreateHeroMarker();

            yield return StartCoroutine(CreateHero());

            terrain.ToggleHexGrids(true);

            editorUI.gameObject.SetActive(false);

            gameplayCam.Init(hero, terrain.totalCamLength);

            // Caches are built before ActivateGame, so anything spawned on activation can use the
            // pools.
            ProcessSpawnCaches();
            ActivateGame();

            // Attack time limit comes from the defence region's level entry.
            gameUI.Init(hero, ClientManager.client.userData.resources.xpStatus.currentLevel.partySlots, GameSceneSettings.loadoutTroops, GameSceneSettings.loadoutItems, mode, gameInfoMode, CodexWorld.instance.GetRegion(defenceRun.regionId).levels[defenceRun.level].attackTime);
            gameUI.gameObject.SetActive(true);

            StartCoroutine(PlayHeroIntro());
        }
        else if (mode == GameMode.REPLAY)
        {
            yield return StartCoroutine(CreateHero());

            terrain.ToggleHexGrids(false);

            editorUI.gameObject.SetActive(false);

            gameUI.gameObject.SetActive(true);

            ProcessSpawnCaches();
            ActivateGame();

            StartCoroutine(PlayHeroIntro());
        }
        else if (mode == GameMode.CAMP_RAID)
        {
            terrain.ToggleHexGrids(false);

            editorUI.gameObject.SetActive(false);

            gameUI.gameObject.SetActive(false);

            campRaidUI.gameObject.SetActive(true);

            ProcessSpawnCaches();

            editorInput.InitCampRaid();

            // Builds both teams from the raid report and sets their troop lists before the UI and
            // any slots.
            campRaidDefensiveTeam = new CampRaidTeamInstance()
            {
                username = GameSceneSettings.campRaidReport.defender
            };
            campRaidDefensiveTeam.Init(GameSceneSettings.campRaidReport.defTroops);

            campRaidAttackingTeam = new CampRaidTeamInstance()
            {
                username = GameSceneSettings.campRaidReport.attacker
            };
            campRaidAttackingTeam.Init(GameSceneSettings.campRaidReport.attTroops);

            campRaidUI.Init(campRaidAttackingTeam, campRaidDefensiveTeam);

            // Slot count is the smaller of six and the troops left. A defender with 4 troops gets
            // 4 slots.
            int len = CAMP_RAID_MAX_TROOP_COUNT;
            if (campRaidDefensiveTeam.remainingTroops.Count < len)
            {
                len = campRaidDefensiveTeam.remainingTroops.Count;
            }

            float gapX = 2f;
            int count = 0;
            campRaidUI.InitSlots(TeamType.DEFENCE, len);
            while (count < len)
            {
                {
                    UnitIndDef troop = campRaidDefensiveTeam.ActivateNextTroop();
                    Vector3 pos = CalculateRaidCampHomePos(CAMP_RAID_MAX_TROOP_COUNT, gapX, count);

                    // Defenders start already at their home positions.
                    Character unit = GenerateCampRaidUnit(TeamType.DEFENCE, count, troop, true, pos, pos);
                    campRaidUI.SetTroop(TeamType.DEFENCE, count, troop, unit);
                }
                count++;
            }

            int attackerLen = CAMP_RAID_MAX_TROOP_COUNT;
            if (campRaidAttackingTeam.remainingTroops.Count < attackerLen)
            {
                attackerLen = campRaidAttackingTeam.remainingTroops.Count;
            }
            count = 0;
            campRaidUI.InitSlots(TeamType.ATTACK, attackerLen);
            while (count < attackerLen)
            {
                {
                    UnitIndDef troop = campRaidAttackingTeam.ActivateNextTroop();
                    Vector3 homePos = CalculateRaidCampHomePos(CAMP_RAID_MAX_TROOP_COUNT, gapX, count);
                    Vector3 startPos = homePos;
                    // Attackers start near z 0, from -0.5 to -1.5, and walk to their home at z
                    // -16.
                    startPos.z = -0.5f - UnityEngine.Random.Range(0f, 1f);

                    Character unit = GenerateCampRaidUnit(TeamType.ATTACK, count, troop, true, homePos, startPos);
                    campRaidUI.SetTroop(TeamType.ATTACK, count, troop, unit);
                }
                count++;
            }

            // Sends progress every 5 s until the raid ends.
            StartCoroutine(UpdateCampRaidCo());
        }
    }

    /// <summary>
    /// Centres the slots on x = 0: with 6 slots and a gap of 2, slot 0 is at x -5 and slot 5 at x
    /// 5, all at z -16.
    /// </summary>
    Vector3 CalculateRaidCampHomePos(int len, float gapX, int slotId)
    {
        return new Vector3(-((len - 1f) * gapX / 2f) + (gapX * slotId), 0f, -16f);
    }

    public DefenceDef GetDefence()
    {
        return defenceRun;
    }

    private void OnDestroy()
    {
        StopCoroutine("AutoSave");
    }

    public void ResetGame()
    {
        Application.LoadLevel("Game");
    }

    /// <summary>
    /// Builds the terrain and spawns the defence. Set pieces for PvE locations 4 and 12 are added
    /// to the spawn list first, then every placeable is spawned while refreshes are held off.
    /// </summary>
    public IEnumerator Load()
    {
        yield return StartCoroutine(terrain.CreateTerrain(defenceRun.regionId, defensiveTeamInfo.faction, defenceRun.data.sections, mode == GameMode.EDIT ? HexGrid.ViewMode.HEIGHT : HexGrid.ViewMode.ACCESS));

        TerrainSection goldMineSection = null;
        foreach (TerrainSection section in terrain.activeSections)
        {
            // The section whose id contains "End_R" holds the gold mine. In GAME PvE the mine
            // starts corrupted.
            if (section.def.id.Contains("End_R"))
            {
                goldMineSection = section;

                goldMine = section.GetComponentInChildren<GoldMine>();
                goldMine.Init(defenceRun, (GameSceneSettings.mode == GameMode.GAME && GameSceneSettings.gameInfoMode == GameInfoMode.PVE) ? GoldMine.State.CORRUPTED : GoldMine.State.NORMAL);
                goldMine.ApplyTeam(defensiveTeamInfo);
                goldMine.SetDef(new BasicDef()
                {
                    level = defenceRun.level
                });

                goldMine.OnDie += HandleOnGoldMineDefeated;
            }
        }

		// Region "b" also gets a full electric gate, placed inside the gold mine section.
		if (defenceRun.regionId == "b")
		{
			GameObject prefab = (GameObject)Resources.Load("Prefabs/Forest/Defences/Gate/ElectricGateFull") as GameObject;
			GameObject gateGO = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			gateGO.transform.parent = goldMineSection.transform;
			// The prefab's own world pose is used as the local pose under the section.
			gateGO.transform.localPosition = prefab.transform.position;
			gateGO.transform.localRotation = prefab.transform.rotation;

            electricGate = gateGO.GetComponentInChildren<ElectricGate>();
		}

		if (mode == GameMode.GAME)
		{
            if (gameInfoMode == GameInfoMode.PVE && GameSceneSettings.locationInfo != null)
            {
                List<ItemDef> dropItems = new List<ItemDef>();
                // Location 4 adds a soldier on a fixed hex, one soldier on a random free hex
                // outside "End" sections, and one in the gold mine section. Each drops item 100 in
                // amounts 5, 4 and 5.
                if (GameSceneSettings.locationInfo.id == 4)
                {
                    dropItems.Add(new ItemDef()
                    {
                        itemId = 100,
                        amount = 5
                    });
                    defenceRun.data.placeables.Add(new PlaceableDef()
                    {
                        type = PlaceableInfo.Type.Soldier,
                        position = new HexVector(10, 10, -20, 1, 1),
                        dropItems = dropItems
                    });

                    List<PlaceableInfo.Type> types = new List<PlaceableInfo.Type>();
                    types.Add(PlaceableInfo.Type.Soldier);

                    List<Hex> usedHexes = new List<Hex>();
                    List<string> bannedSections = new List<string>() {"End"};
                    string sectionID = string.Empty;
                    for (int i = 0; i < types.Count; i++)
                    {
                        // Find a walkable hex.
                        Hex rndHex;
                        // Picks again until the hex is free, not already used, and not in a banned
                        // section. This loop has no try limit.
                        do
                        {
                            rndHex = terrain.hexGrid.GetRandomWalkableHex();
                            foreach (TerrainSection section in terrain.activeSections)
                            {
                                if (section.hexGrid.ContainsHex(rndHex))
                                {
                                    sectionID = section.def.id;
                                    break;
                                }
                            }
                        } while (rndHex.ownership != 0 || usedHexes.Contains(rndHex) || bannedSections.Contains(sectionID));

                        usedHexes.Add(rndHex);

                        dropItems = new List<ItemDef>();
                        dropItems.Add(new ItemDef()
                        {
                            itemId = 100,
                            amount = 4
                        });
                        defenceRun.data.placeables.Add(new PlaceableDef()
                        {
                            type = types[i],
                            position = rndHex.pos,
                            dropItems = dropItems
                        });
                    }

                    int safeCount = 0;
                    Hex rndHexEnd;
                    do
                    {
                        rndHexEnd = goldMineSection.hexGrid.GetRandomHex();
                        safeCount++;
                        // The gold mine search stops after 200 tries and keeps the last hex it
                        // picked.
                        if (safeCount > 200) break;
                    } while (rndHexEnd.accessible == 0 || rndHexEnd.pos.visibility == 0 || usedHexes.Contains(rndHexEnd));

                    dropItems = new List<ItemDef>();
                    dropItems.Add(new ItemDef()
                    {
                        itemId = 100,
                        amount = 5
                    });
                    defenceRun.data.placeables.Add(new PlaceableDef()
                    {
                        type = PlaceableInfo.Type.Soldier,
                        position = rndHexEnd.pos,
                        dropItems = dropItems
                    });

                    goldMine.isIntroMine = true;
                }
                else if (GameSceneSettings.locationInfo.id == 12)
                {
                    // Location 12 spawns the unit list set for region "b", adds a level 4 soldier
                    // in the gold mine section, and places three destroyed gate devices on free
                    // hexes with the gate switched off.
                    RegionInfo region = CodexWorld.instance.GetRegion("b");

                    List<int> levels = new List<int>();
                    List<PlaceableInfo.Type> types = new List<PlaceableInfo.Type>();
                    region.initUnits.ForEach(delegate(PlaceableDef obj)
                    {
                        levels.Add(obj.level);
                        types.Add(obj.type);
                    });

                    List<Hex> usedHexes = new List<Hex>();
                    List<string> bannedSections = new List<string>() { "End" };
                    string sectionID = string.Empty;
                    for (int i = 0; i < types.Count; i++)
                    {
                        // Find a walkable hex.
                        Hex rndHex;
                        do
                        {
                            rndHex = terrain.hexGrid.GetRandomWalkableHex();
                            foreach (TerrainSection section in terrain.activeSections)
                            {
                                if (section.hexGrid.ContainsHex(rndHex))
                                {
                                    sectionID = section.def.id;
                                    break;
                                }
                            }
                        } while (rndHex.ownership != 0 || usedHexes.Contains(rndHex) || bannedSections.Contains(sectionID));

                        usedHexes.Add(rndHex);

                        dropItems = new List<ItemDef>();
                        defenceRun.data.placeables.Add(new PlaceableDef()
                        {
                            type = types[i],
                            level = levels[i],
                            position = rndHex.pos,
                            dropItems = dropItems
                        });
                    }

                    int safeCount = 0;
                    Hex rndHexEnd;
                    do
                    {
                        rndHexEnd = goldMineSection.hexGrid.GetRandomHex();
                        safeCount++;
                        if (safeCount > 200) break;
                    } while (rndHexEnd.accessible == 0 || rndHexEnd.pos.visibility == 0 || usedHexes.Contains(rndHexEnd));

                    dropItems = new List<ItemDef>();
                    defenceRun.data.placeables.Add(new PlaceableDef()
                    {
                        type = PlaceableInfo.Type.Soldier,
                        level = 4,
                        position = rndHexEnd.pos,
                        dropItems = dropItems
                    });

                    goldMine.isIntroMine = true;

                    List<PlaceableInfo.Type> types2 = new List<PlaceableInfo.Type>();
                    types2.Add(PlaceableInfo.Type.GateDevice);
                    types2.Add(PlaceableInfo.Type.GateDevice);
                    types2.Add(PlaceableInfo.Type.GateDevice);

                    bannedSections = new List<string>() { "End" };
                    List<Hex> usedHexes2 = new List<Hex>();
                    for (int i = 0; i < types2.Count; i++)
                    {
                        // Find a walkable hex.
                        Hex rndHex;
                        do
                        {
                            rndHex = terrain.hexGrid.GetRandomWalkableHex();
                            foreach (TerrainSection section in terrain.activeSections)
                            {
                                if (section.hexGrid.ContainsHex(rndHex))
                                {
                                    sectionID = section.def.id;
                                    break;
                                }
                            }
                        } while (rndHex.ownership != 0 || usedHexes2.Contains(rndHex) || bannedSections.Contains(sectionID));

                        usedHexes2.Add(rndHex);

                        dropItems = new List<ItemDef>();
                        defenceRun.data.placeables.Add(new PlaceableDef()
                        {
                            type = types2[i],
                            position = rndHex.pos,
                            isDestroyed = true
                        });
                    }

                    electricGate.DeactivateAll();
                }
            }

		}

        // Spawns the whole list. isDefenceLoading keeps each spawn from running the edit-mode
        // refresh.
        defenceRun.data.placeables.ForEach(delegate(PlaceableDef obj)
        {
            GeneratePlaceable(obj);
        });

        isDefenceLoading = false;
        // One refresh in edit mode once everything is spawned.
        if (mode == GameMode.EDIT)
        {
            RefreshPlaceableStats();
        }
    }

    /// <summary>
    /// Rebuilds the terrain from new sections, optionally clearing all placeables first, then
    /// resets the editor view for the new size.
    /// </summary>
    public void RecreateTerrain(List<TerrainSectionDef> sections, bool isRemoveAllPlaceables)
    {
        if (isRemoveAllPlaceables)
        {
            RemoveAllPlaceables();
        }

        StartCoroutine(RecreateTerrainCo(sections));
    }

    private IEnumerator RecreateTerrainCo(List<TerrainSectionDef> sections)
    {
        yield return StartCoroutine(terrain.CreateTerrain(defenceRun.regionId, defensiveTeamInfo.faction, sections, mode == GameMode.EDIT ? HexGrid.ViewMode.HEIGHT : HexGrid.ViewMode.ACCESS));
        terrain.ToggleHexGrids(true);
        editorInput.Init(true, terrain.totalCamLength);
    }

    /// <summary>
    /// The gold mine's death applies a requirement with default values. See the requirement set up
    /// for PVP and TEST in Awake.
    /// </summary>
    void HandleOnGoldMineDefeated(Attackable go, HealthUpdateInfo info)
    {
        Client.Data.Codex.LocationCompleteRequirement req = new Client.Data.Codex.LocationCompleteRequirement();
        ApplyLocationRequirement(req);
    }

    /// <summary>
    /// Marks LootItem requirements done once the attacker's collected amount reaches the target:
    /// gold for id 100, crystal for id 101, and otherwise the first item entry with that id.
    /// </summary>
    private void CheckLootItemsLocationRequirement()
    {
        for (int i = completeRequirements.Count - 1; i >= 0; --i)
        {
            Client.Data.Codex.LocationCompleteRequirementDef req = completeRequirements[i];

            if (req.requirement.type == Client.Data.Codex.LocationCompleteRequirement.Type.LootItem)
            {
                if (!req.isDone)
                {
                    if (req.requirement.targetId == 100)
                    {
                        if (progressResourcesAttacker.gold.GetAmount() >= req.requirement.amount)
                        {
                            completeRequirements[i].isDone = true;
                        }
                    }
                    else if (req.requirement.targetId == 101)
                    {
                        if (progressResourcesAttacker.crystal.GetAmount() >= req.requirement.amount)
                        {
                            completeRequirements[i].isDone = true;
                        }
                    }
                    else
                    {
                        ItemDef item = progressItemsWonAttacker.Find(obj => obj.itemId == req.requirement.targetId);
                        if (item != null)
                        {
                            if (item.amount >= req.requirement.amount)
                            {
                                completeRequirements[i].isDone = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks every requirement that matches the reported action, then checks whether the run is
    /// complete.
    /// </summary>
    public void ApplyLocationRequirement(Client.Data.Codex.LocationCompleteRequirement action)
    {
        for (int i = completeRequirements.Count - 1; i >= 0; --i)
        {
            if (Client.Data.Codex.LocationCompleteRequirement.CheckAgainst(completeRequirements[i].requirement, action))
            {
                completeRequirements[i].isDone = true;
            }
        }

        CheckLocationRequirements();
    }

    /// <summary>
    /// Once every requirement is done the attack completes after 2 s. Later calls stop at the
    /// runState check.
    /// </summary>
    private void CheckLocationRequirements()
    {
        if (isCompleteRequirementsEnabled)
        {
            if (completeRequirements.FindAll(obj => !obj.isDone).Count == 0)
            {
                StartCoroutine(TriggerAttackComplete(2f));
            }
        }
    }

    /// <summary>
    /// Marks only the first DefeatAllUnits requirement as undone.
    /// </summary>
    private void ResetUnitRequirements()
    {
        foreach (Client.Data.Codex.LocationCompleteRequirementDef req in completeRequirements)
        {
            if (req.requirement.type == Client.Data.Codex.LocationCompleteRequirement.Type.DefeatAllUnits)
            {
                req.isDone = false;
                break;
            }
        }
    }

    private void CreateHeroMarker()
    {
        GameObject go = (GameObject)Resources.Load("Prefabs/Hero/Marker") as GameObject;
        marker = ((GameObject)Instantiate(go, go.transform.position, go.transform.rotation) as GameObject).GetComponent<Marker>();
        gameplayCam.GetComponent<FloorInput>().marker = marker;
    }

    /// <summary>
    /// Takes the shared hero, initialises it with this scene's marker and camera, and turns off the
    /// global listener until OnDisable.
    /// </summary>
    private IEnumerator CreateHero()
    {
        hero = GlobalAssetManager.GetInstance().hero;
        hero.InitDefence(marker, gameplayCam);

        GlobalSoundManager.instance.ToggleGlobalListener(false);
        
        marker.hero = hero;

        yield break;
    }

    /// <summary>
    /// Plays the hero's intro walk from the start point to the target point. Then it opens the
    /// control menu for location 4, or the paused troop hint.
    /// </summary>
    private IEnumerator PlayHeroIntro()
    {
        yield return StartCoroutine(hero.StartGameplayIntro(terrain.startInfo.startLocation.position, terrain.startInfo.targetLocation.position));

        if (mode == GameMode.GAME && locationInfo != null && locationInfo.id == 4)
        {
            WindowManager2.GetInstance().OpenWindowOverlay<SelectControlMenu>();
        }
		else if (isDoingTroopTutorial)
		{
			// Done spawn in, show troop call hint.
			Time.timeScale = 0f;
			DialogueManager.ShowDialogue("GP_T", "OK", ScaleAlignment.CENTER, delegate()
			{
				GlobalAssetManager.GetInstance().ShowHintArrow(gameUI.unitIcons[0].inputElement, gameUI.unitIcons[0].transform, HintArrow.Rotation.LEFT);
			});
		}
    }

    private IEnumerator AutoSave()
    {
        while (true)
        {
            yield return new WaitForSeconds(30f);
        }
    }

    /// <summary>
    /// Replaces the defence's saved list with the definitions of the placeables in the scene now.
    /// </summary>
    public void UpdateDefenceRun()
    {
        List<PlaceableDef> placeableDefs = new List<PlaceableDef>();
        placeableList.ForEach(delegate(Placeable obj)
        {
            placeableDefs.Add(obj.definition as PlaceableDef);
        });

        defenceRun.data.placeables = placeableDefs;
    }

    public void Quit(string nextScene)
    {
        apresSaveScene = nextScene;
    }

    /// <summary>
    /// Reports the defeated troops of both teams every 5 s until the raid ends. The first send
    /// happens at once.
    /// </summary>
    private IEnumerator UpdateCampRaidCo()
    {
        while (!hasCampRaidFinished)
        {
            ClientManager.client.Send(new UpdateVillageAttackRequest(GameSceneSettings.campRaidReport.id, campRaidAttackingTeam.defeatedTroops, campRaidDefensiveTeam.defeatedTroops));

            yield return new WaitForSeconds(5f);
        }
    }

    /// <summary>
    /// Retreating gives the raid to the defence.
    /// </summary>
    public void RetreatFromCampRaid()
    {
        EndCampRaidGame(TeamType.DEFENCE, true);
    }

    /// <summary>
    /// Runs once: hides retreat, stops every unit on both sides, then sends the result. wasRaided
    /// is true only for an attack win.
    /// </summary>
    private void EndCampRaidGame(TeamType winningTeam, bool isRetreat)
    {
        if (!hasCampRaidFinished)
        {
            hasCampRaidFinished = true;

            campRaidUI.retreatButton.gameObject.SetActive(false);
            foreach (Character character in campRaidAttackingUnits)
            {
                character.DeactivateForGame();
            }
            foreach (Character character in campRaidDefensiveUnits)
            {
                character.DeactivateForGame();
            }

            StartCoroutine(ProcessCampRaidEndGame(winningTeam == TeamType.ATTACK, isRetreat));
        }
    }

    /// <summary>
    /// Sends the completion up to 4 times, 10 s apart, until a reply arrives. If no reply arrives
    /// in about 40 s it leaves the scene.
    /// </summary>
    private IEnumerator ProcessCampRaidEndGame(bool wasRaided, bool isRetreat)
    {
        int count = 0;
        while (!hasCampRaidResultBeenSent && count < 4)
        {
            ClientManager.client.Send(new CompleteVillageAttackRequest(GameSceneSettings.campRaidReport.id, wasRaided, isRetreat, campRaidAttackingTeam.defeatedTroops, campRaidDefensiveTeam.defeatedTroops), HandleCompleteCampRaidComplete);

            yield return new WaitForSeconds(10f);
            count++;
        }

        if (!hasCampRaidResultBeenSent && count >= 4)
        {
            Exit();
        }
    }

    /// <summary>
    /// Any reply, error or not, stops the retries. On success, killed attack troops leave the camp
    /// and any looted gold is collected before the result menu opens.
    /// </summary>
    void HandleCompleteCampRaidComplete(CompleteVillageAttackRequest req, AuthWWW.Result res)
    {
        // A destroyed Unity object compares equal to null, so a reply that comes after the scene
        // is gone is ignored.
        if (this == null)
        {
            return;
        }

        hasCampRaidResultBeenSent = true;

        if (res.error == null)
        {
            Debug.Log("----res.json:" + res.json);

            CampRaidReport searchReport = new CampRaidReport();
            res.json.Get<CampRaidReport>("cRR", searchReport);

            ClientManager.client.userData.village.GetTrainingCamp().RemoveTroops(searchReport.attTroopsKilled);

            if (searchReport.wasRaided && searchReport.goldLoot > 0)
            {
                // Collect  gold looted from preivous raid.
                ClientManager.client.userData.SubmitCommand(new CollectGoldCommand()
                {
                    amount = searchReport.goldLoot,
                    log = "Gained " + searchReport.goldLoot + " from raiding village of " + searchReport.defender
                });
            }

            WindowManager2.GetInstance().OpenWindow<UserRaidCompleteMenu>(new UserRaidCompleteMenuParams()
            {
                report = searchReport
            });
        }
        else
        {
            WindowManager2.GetInstance().OpenWindow<AlertMenu>(new AlertMenuParams()
            {
                title = "OOPS",
                message = res.error.desc,
                but1Text = "OK",
                closeFunc = delegate()
                {
                    Exit();
                }
            });
        }
    }

    /// <summary>
    /// Sets the result and stops the timer, the hero, the remaining defences, the helpers and every
    /// attacker. Input and the marker are turned off too.
    /// </summary>
    private void EndGame(bool isComplete)
    {
        runState = isComplete ? RunState.VICTORY : RunState.DEFEAT;

        if (isComplete)
        {
            gameAudio.TriggerVictoryString();
        }
        else
        {
            gameAudio.TriggerDefeatString();
        }

        gameUI.timerIcon.StopTimer();

        hero.DeactivateForGame();
        foreach (Attackable attackable in attackableList)
        {
            attackable.DeactivateForGame();
        }

        foreach (Character character in helpCharacters)
        {
            character.DeactivateForGame();
            character.OnDie -= HandleOnHelpDie;
        }

        gameplayCam.GetComponent<FloorInput>().Toggle(false);

        int curMask = gameplayCam.camera.cullingMask;
        // Removes the UI layer from the gameplay camera's culling mask.
        gameplayCam.camera.cullingMask = (curMask & ~(1 << LayerMask.NameToLayer("UI")));

        marker.gameObject.SetActive(false);

        defensiveAttackers.ForEach(delegate(Attacker obj) { obj.DeactivateForGame(); });
        offensiveAttackers.ForEach(delegate(Attacker obj) { obj.DeactivateForGame(); });
    }

    /// <summary>
    /// After a delay, shows a restoring message and switches the defence, terrain, floor and gold
    /// mine from corrupted to normal. Then it waits until no window is open.
    /// </summary>
    private IEnumerator ProcessPvEVictory(float delay)
    {
		yield return new WaitForSeconds(delay);

		TinyMessageMenuParams param = new TinyMessageMenuParams()
		{
			message = "RESTORING",
			overrideTime = 2f,
			successMessage = "RESTORED!"
		};
		WindowManager2.GetInstance().OpenWindowOverlay<TinyMessageMenu>(param);
		yield return new WaitForSeconds(0.1f);

        defenceRun.factionType = FactionType.NORMAL;

        terrain.SetToNormal(defenceRun.regionId);
        terrain.SetFloorToNormal(defenceRun.regionId);

        if (goldMine != null)
        {
            goldMine.SetToNormal();
        }

        UpdateEnvironmentals();

        while (WindowManager2.GetInstance().currentWindow != null)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Groups the dead placeables by type, skipping the Misc category, for example two dead archers
    /// become one entry with amount 2.
    /// </summary>
    private List<DestroyedPlaceableDef> GetDefencesDestroyed()
    {
        List<DestroyedPlaceableDef> list = new List<DestroyedPlaceableDef>();
        foreach (Attackable attackable in allAttackableList)
        {
            if (!attackable.health.isAlive)
            {
                Client.Data.Codex.PlaceableInfo placeableInfo = CodexDefences.instance.Get(attackable.placeableId);
                if (placeableInfo.category != Client.Data.Codex.PlaceableInfo.Category.Misc)
                {
                    DestroyedPlaceableDef def = list.Find(obj => obj.type == attackable.placeableId);

                    if (def == null)
                    {
                        list.Add(new DestroyedPlaceableDef()
                        {
                            type = attackable.placeableId,
                            amount = 1
                        });
                    }
                    else
                    {
                        def.amount++;
                    }
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Rounded share of dead placeables from the full activation list: 3 of 7 gives 43. An empty
    /// list counts as 100.
    /// </summary>
    private int GetPercentageDestroyed()
    {
        int attackableDestroyedTot = 0;
        int percentage = 100;
        if (allAttackableList.Count > 0)
        {
            allAttackableList.ForEach(delegate(Attackable obj)
            {
                if (!obj.health.isAlive)
                {
                    attackableDestroyedTot++;
                }
            });

            percentage = Mathf.RoundToInt((attackableDestroyedTot / (float)allAttackableList.Count) * 100);
        }

        return Mathf.RoundToInt(percentage);
    }

    /// <summary>
    /// Ends the run as a defeat, removes lost troops, and for PvP sends the result. After at least
    /// 3 s and a reply, it marks the end sequence finished.
    /// </summary>
    IEnumerator TriggerAttackFail()
    {
        Debug.Log("TriggerAttackFail()");

        if (runState != RunState.ACTIVE)
        {
            yield break;
        }

        EndGame(false);

        if (mode == GameMode.GAME)
        {
            if (gameInfoMode == GameInfoMode.PVE || gameInfoMode == GameInfoMode.PVP)
            {
                foreach (KeyValuePair<Character, int> entry in helpCharacterTroopIds)
                {
                    // When more troops were called than MAX_TROOPS_ON_DEFEAT, every called troop
                    // is lost. Otherwise each is lost when a random roll is above 0.25, about
                    // three in four.
                    UnitIndDef removableTroop = helpCharacterTroopIds.Count > ClientConstants.MAX_TROOPS_ON_DEFEAT ? attackActionLog.unitsUsed.Find(obj => obj.id == entry.Value) : (Random.Range(0f, 1f) > 0.25f ? attackActionLog.unitsUsed.Find(obj => obj.id == entry.Value) : null);

                    if (removableTroop != null)
                    {
                        attackActionLog.unitsKilled.Add(removableTroop);
                        ClientManager.client.userData.village.GetTrainingCamp().RemoveTroopById(entry.Value);
                    }
                }
            }
        }

        // The end screen waits at least 3 s, even when no server reply is needed.
        float startTime = Time.time;
        bool isAttackSuccess = false;
        if (mode == GameMode.GAME)
        {
            // No show resource stuff just yet!
            StartCoroutine(ProcessEndScreen());

            isEndSequenceFinished = false;

            // Send GameRequest to /complete.
            progressResourcesAttacker.Reset();
            attackerUserResult = new Client.Data.Codex.AttackUserResult();
            attackReport = new Client.Data.Codex.AttackReport()
            {
                attackerResult = attackerUserResult
            };

            // PvP sends a failed result. Other modes mark the result as available at once.
            if (gameInfoMode == GameInfoMode.PVP)
            {
                ClientManager.client.Send(new CompleteAttackRequest(GetPercentageDestroyed(), GetDefencesDestroyed(), isAttackSuccess, 0, GameSceneSettings.defenceUserId, defenceRun.regionId, progressResourcesAttacker, progressResourcesDefender, progressItemsWonAttacker, progressItemsWonDefender, ClientManager.client.userData.resources.xpStatus.currentLevel.id, ClientManager.client.userData.profile.hero.CreateExternalDef(), attackActionLog.unitsUsed, attackActionLog.unitsKilled, attackActionLog.itemsUsed, GameSceneSettings.isRevenge, gameUI.timerIcon.GetTimeElapsed(), GameSceneSettings.reportId, GameSceneSettings.GetScoutedDefencesByRegion(defenceRun.regionId).Count), HandleCompleteAttackComplete);
            }
            else
            {
                isCompleteAttackBack = true;
            }
        }

        while (!isCompleteAttackBack || Time.time < startTime + 3f)
        {
            yield return null;
        }

        isEndSequenceFinished = true;
        // Test runs go back to the editor.
        if (gameInfoMode == GameInfoMode.TEST)
        {
            ReloadMyDefence();
        }
    }

    /// <summary>
    /// Ends the run as a victory. The rest depends on mode: PvP sends the full result, PvE may
    /// restore the area then builds a local result, and TEST returns to the editor after 4 s.
    /// </summary>
    public IEnumerator TriggerAttackComplete(float delay)
    {
        Debug.Log("TriggerAttackComplete - delay:" + delay + ", runState:" + runState);

        if (runState != RunState.ACTIVE)
        {
            yield break;
        }

        EndGame(true);

        if (mode == GameMode.GAME)
        {
            gameUI.exitButton.gameObject.SetActive(false);

            gameplayCam.SetMode(GameplayCam.Mode.WIN);

            hero.DoVictory();

            // PvP win moves the camera into the gold mine's camera holder and turns the hero to
            // face the mine.
            if (gameInfoMode == GameInfoMode.PVP)
            {
                GameSceneSettings.RemoveScoutedDefence(defenceRun as UserDefenceDef);

                gameplayCam.transform.parent = goldMine.camHolder;
                gameplayCam.transform.localPosition = Vector3.zero;
                gameplayCam.transform.localRotation = Quaternion.identity;

                hero.transform.rotation = Quaternion.LookRotation(goldMine.transform.forward);
            }

            yield return new WaitForSeconds(1f);

            if (locationInfo != null)
            {
                ClientManager.client.userData.missions.ProgressOnRequirementEvent(Client.Data.Codex.Requirement.Type.DefeatLocation, string.Empty, locationInfo.id, 1);
            }

            if (gameInfoMode == GameInfoMode.PVP)
            {
                StartCoroutine(ProcessEndScreen());

                // The defender's item list gets item 400 on a PvP win.
                progressItemsWonDefender.Add(new ItemDef()
                {
                    itemId = 400,
                });

                int per = GetPercentageDestroyed();
                // Loot claimed is the reward gold stored in the settings.
                int mineLoot = GameSceneSettings.rewardResources.gold.GetAmount();

                ClientManager.client.Send(new CompleteAttackRequest(per, GetDefencesDestroyed(), true, mineLoot, GameSceneSettings.defenceUserId, defenceRun.regionId, progressResourcesAttacker, progressResourcesDefender, progressItemsWonAttacker, progressItemsWonDefender, ClientManager.client.userData.resources.xpStatus.currentLevel.id, ClientManager.client.userData.profile.hero.CreateExternalDef(), attackActionLog.unitsUsed, attackActionLog.unitsKilled, attackActionLog.itemsUsed, GameSceneSettings.isRevenge, gameUI.timerIcon.GetTimeElapsed(), GameSceneSettings.reportId, GameSceneSettings.GetScoutedDefencesByRegion(defenceRun.regionId).Count), HandleCompleteAttackComplete);

                yield return new WaitForSeconds(4f);

                // Winning a revenge attack marks that report as avenged, saves it, and sends it as
                // filled.
                if (GameSceneSettings.revengeAttackReport != null)
                {
                    GameSceneSettings.revengeAttackReport.hasSuccessfullyRevenged = true;

                    CacheManager.SaveDefensiveAttackReport(GameSceneSettings.revengeAttackReport);

                    List<string> emp = new List<string>();
                    List<string> filled = new List<string>();
                    filled.Add(GameSceneSettings.revengeAttackReport.id);
                    ClientManager.client.Send<UpdateDefensiveAttackReportsFullRequest>(new UpdateDefensiveAttackReportsFullRequest(emp, filled));
                }

                isEndSequenceFinished = true;
            }
            else if (gameInfoMode == GameInfoMode.PVE)
            {
                Debug.Log("---locationInfo.id:" + locationInfo.id);
                // Location 12 asks the server to add a new mine for this region.
                if (locationInfo.id == 12)
                {
                    Debug.Log("Send new mine reueqsr!");
                    ClientManager.client.Send<AddNewMineRequest>(new AddNewMineRequest(defenceRun.regionId), delegate(AddNewMineRequest arg1, AuthWWW.Result res)
                    {
                        Debug.Log("--res.error:" + res.error);
                        Debug.Log("--res.json:" + res.json);
                    });
                }

                // Corrupted PvE defences are restored first, which takes its own 5 s wait, so the
                // normal delay is dropped.
                if (mode == GameMode.GAME && gameInfoMode == GameInfoMode.PVE && defenceRun.factionType == FactionType.CORRUPTED)
                {
                    yield return StartCoroutine(ProcessPvEVictory(5f));
                    delay = 0f;
                }

                yield return new WaitForSeconds(delay);

                // PvE results come from the resources and items collected during play.
                attackerUserResult = new Client.Data.Codex.AttackUserResult()
                {
                    resources = progressResourcesAttacker,
                    items = progressItemsWonAttacker
                };
                attackReport = new Client.Data.Codex.AttackReport()
                {
                    attackerResult = attackerUserResult
                };
                isCompleteAttackBack = true;

                isEndSequenceFinished = true;
                StartCoroutine(ProcessEndScreen());
            }
            else if (gameInfoMode == GameInfoMode.TEST)
            {
                yield return new WaitForSeconds(4f);

                ReloadMyDefence();
            }
        }
    }

    /// <summary>
    /// Waits for the result and the end sequence, grants gold, crystal and XP from the report, then
    /// opens the result menu for the mode and outcome.
    /// </summary>
    private IEnumerator ProcessEndScreen()
    {
        Debug.Log("ProcessEndScreen");
        while (!isCompleteAttackBack || !isEndSequenceFinished)
        {
            yield return null;
        }

        // Only positive amounts are submitted as commands.
        int gold = attackReport.attackerResult.resources.gold.GetAmount();
        int crystal = attackReport.attackerResult.resources.crystal.GetAmount();
        int xp = attackReport.attackerResult.xp;

        if (gold > 0)
        {
            // Collect hero item gold.
            ClientManager.client.userData.SubmitCommand(new CollectGoldCommand()
            {
                amount = gold,
                log = "Collected " + gold + " Gold on game victory (" + mode.ToString() + ")"
            });
        }

        if (crystal > 0)
        {
            // Collect crystal.
            ClientManager.client.userData.SubmitCommand(new CollectCrystalCommand()
            {
                amount = crystal,
                log = "Collected " + crystal + " Crystal on game victory (" + mode.ToString() + ")"
            });
        }
        if (xp > 0)
        {
            // Earn XP.
            ClientManager.client.userData.SubmitCommand(new EarnXPCommand()
            {
                amount = xp,
                log = "Earned " + xp + " XP on game victory (" + mode.ToString() + ")"
            });
        }

        if (runState == RunState.VICTORY)
        {
            if (locationInfo != null && locationInfo.id == 4)
            {
				TrackingManager.Track("CompleteQuest", "Cleanse Merilas");
				TrackingManager.Track("GameCompletePvE", 1, "Initial Mine");
				TrackingManager.TrackGAEvent("Game", "Win - PvE", locationInfo.id.ToString());

				TrackingManager.TrackUnity(
					"GameCompletePvE",
					new Dictionary<string, object> {
						{ "success", true},
						{ "location", locationInfo.id},
					}
				);

                TrackingManager.TrackAdjust(
                    "GameCompletePvE",
                    new Dictionary<string, string> {
						{ "success", "true"},
						{ "location", locationInfo.id.ToString()},
                    }
                );

                // Locations 4 and 12 give the player this defence to repair. The Repair button
                // runs AnimateInitRepair.
                UserDefenceDef userDefence = defenceRun as UserDefenceDef;
                userDefence.InitRepair();
                ClientManager.client.userData.defences.AddDefence(userDefence);

                WindowManager2.GetInstance().OpenWindow<AlertMenu>(new AlertMenuParams()
                {
                    title = "VICTORY!",
                    message = "Well done, you've cleared the area of Corrupted minions and the Gold mine is now yours. All you need to do now is repair it!",
                    but1Text = "Repair",
                    but1Func = delegate()
                    {
                        StartCoroutine(AnimateInitRepair());
                    }
                });
            }
            else if (locationInfo != null && locationInfo.id == 12)
            {
                TrackingManager.Track("CompleteQuest", "Cleanse Threlkeld");
				TrackingManager.Track("GameCompletePvE", 1, "Threlkeld Mine");
				TrackingManager.TrackGAEvent("Game", "Win - PvE", locationInfo.id.ToString());

				TrackingManager.TrackUnity(
					"GameCompletePvE",
					new Dictionary<string, object> {
						{ "success", true},
						{ "location", locationInfo.id},
					}
				);

                TrackingManager.TrackAdjust(
                    "GameCompletePvE",
                    new Dictionary<string, string> {
						{ "success", "true"},
						{ "location", locationInfo.id.ToString()},
                    }
                );

                UserDefenceDef userDefence = defenceRun as UserDefenceDef;
                userDefence.InitRepair();
                ClientManager.client.userData.defences.AddDefence(userDefence);

                WindowManager2.GetInstance().OpenWindow<AlertMenu>(new AlertMenuParams()
                {
                    title = "VICTORY!",
                    message = "Corrupted minions defeated! Another Gold mine is now yours and you have a new type of defence to protect it - the Skylithium Gate!",
                    but1Text = "Repair",
                    but1Func = delegate()
                    {
                        StartCoroutine(AnimateInitRepair());
                    }
                });
            }
            else if (gameInfoMode == GameInfoMode.PVE)
            {
                TrackingManager.Track("GameCompletePvE", 1, locationInfo.id);
                TrackingManager.ReportPvEWin(locationInfo.id, ClientManager.client.userData.resources.xpStatus.currentLevel.id);
				TrackingManager.TrackGAEvent("Game", "Win - PvE", locationInfo.id.ToString());

				TrackingManager.TrackUnity(
					"GameCompletePvE",
					new Dictionary<string, object> {
						{ "location", locationInfo.id},
					}
				);

                TrackingManager.TrackAdjust(
                    "GameCompletePvE",
                    new Dictionary<string, string> {
						{ "location", locationInfo.id.ToString()},
                    }
                );

                WindowManager2.GetInstance().OpenWindow<LocationCompleteAttackMenu>(new LocationCompleteAttackMenuParams()
                {
                    percentComplete = GetPercentageDestroyed(),
                    attackerResources = attackerUserResult.resources,
                    xpGained = attackerUserResult.xp,
                    region = defenceRun.regionId,
                    itemsWonList = progressItemsWonAttacker,
                    troops = attackActionLog.GetTroopsSummary()
                });
            }
            else if (gameInfoMode == GameInfoMode.PVP)
            {
                List<DestroyedPlaceableDef> destroyedDefs = GetDefencesDestroyed();
                foreach (DestroyedPlaceableDef def in destroyedDefs)
                {
                    if (def.type == Client.Data.Codex.PlaceableInfo.Type.RareDragon)
                    {
                        ClientManager.client.userData.missions.ProgressOnRequirementEvent(Client.Data.Codex.Requirement.Type.DefeatRareDragon, string.Empty, 0, 1); 
                    }
                }

                pvpReport.isAbandoned = false;
                pvpReport.isVictory = true;
                TrackingManager.ProcessPvPReportQueue(pvpReport);

                // Gold spent on the attack is the region's scout cost plus every troop and item
                // cost counted in totalAttackGoldSpent.
                int goldSpent = 0;

                // Scout and search.
                goldSpent += CodexWorld.instance.GetRegion(defenceRun.regionId).GetScoutGoldCost();

                // All attempts made.
                goldSpent += totalAttackGoldSpent;

                TrackingManager.ReportLootStats(pvpReport.attackerLevel, pvpReport.defenderLevel, goldSpent, attackReport.goldLooted);

				TrackingManager.Track("GameCompletePvP", 1, attackReport.goldLooted);

				TrackingManager.TrackGAEvent("Game", "Win - PvP", ((UserDefenceDef)defenceRun).level + "-" + ClientManager.client.userData.resources.xpStatus.currentLevel.id, (int)attackReport.percentageDestroyed);

				TrackingManager.TrackUnity(
					"GameCompletePvP",
					new Dictionary<string, object> {
						{ "success", true},
						{ "mineLevel", ((UserDefenceDef)defenceRun).level},
						{ "attackerLevel", ClientManager.client.userData.resources.xpStatus.currentLevel.id},
						{ "gold", attackReport.goldLooted},
					}
				);

                TrackingManager.TrackAdjust(
                    "GameCompletePvP",
                    new Dictionary<string, string> {
						{ "success", "true"},
						{ "mineLevel", ((UserDefenceDef)defenceRun).level.ToString()},
						{ "attackerLevel", ClientManager.client.userData.resources.xpStatus.currentLevel.id.ToString()},
						{ "gold", attackReport.goldLooted.ToString()},
                    }
                );

                // Own gold should be update by the response!
                ClientManager.client.userData.SubmitCommand(new CollectGoldCommand()
                {
                    amount = attackReport.goldLooted,
                    log = "Collected " + attackReport.goldLooted + " Gold from looting a mine"
                });

                WindowManager2.GetInstance().OpenWindow<GameCompleteAttackMenu>(new GameCompleteAttackMenuParams()
                {
                    attackReport = attackReport
                });
            }
        }

        // Defeat opens the fail menu for PvE or PvP and tracks the outcome. Other modes show
        // nothing here.
        if (runState == RunState.DEFEAT)
        {
            if (gameInfoMode == GameInfoMode.PVE)
            {
                TrackingManager.Track("GameCompletePvE", 0, locationInfo.id);
				TrackingManager.TrackGAEvent("Game", "Defeat - PvE", locationInfo.id.ToString());

                WindowManager2.GetInstance().OpenWindow<LocationFailAttackMenu>(new LocationFailAttackMenuParams()
                {
                    attackerResult = attackerUserResult,
                    region = defenceRun.regionId,
                    troops = attackActionLog.GetTroopsSummary()
                });

				TrackingManager.TrackUnity(
					"GameCompletePvE",
					new Dictionary<string, object> {
						{ "success", false},
						{ "location", locationInfo.id},
					}
				);
                TrackingManager.TrackAdjust(
                    "GameCompletePvE",
                    new Dictionary<string, string> {
						{ "success", "false"},
						{ "location", locationInfo.id.ToString()},
                    }
                );
            }
            else if (gameInfoMode == GameInfoMode.PVP)
            {
                pvpReport.isAbandoned = false;
                pvpReport.isVictory = false;
                TrackingManager.ProcessPvPReportQueue(pvpReport);

				TrackingManager.Track("GameCompletePvP", 0, attackReport.goldLooted);

				TrackingManager.TrackGAEvent("Game", "Defeat - PvP", ((UserDefenceDef)defenceRun).level + "-" + ClientManager.client.userData.resources.xpStatus.currentLevel.id, (int)attackReport.percentageDestroyed);

				TrackingManager.TrackUnity(
					"GameCompletePvP",
					new Dictionary<string, object> {
						{ "success", false},
						{ "mineLevel", ((UserDefenceDef)defenceRun).level},
						{ "attackerLevel", ClientManager.client.userData.resources.xpStatus.currentLevel.id},
						{ "percentage", (int)attackReport.percentageDestroyed},
					}
				);
                TrackingManager.TrackAdjust(
                    "GameCompletePvP",
                    new Dictionary<string, string> {
						{ "success", "false"},
						{ "mineLevel", ((UserDefenceDef)defenceRun).level.ToString()},
						{ "attackerLevel", ClientManager.client.userData.resources.xpStatus.currentLevel.id.ToString()},
						{ "percentage", ((int)attackReport.percentageDestroyed).ToString()},
                    }
                );

                WindowManager2.GetInstance().OpenWindow<GameFailAttackMenu>(new GameFailAttackMenuParams()
                {
                    percentComplete = GetPercentageDestroyed(),
                    attackReport = attackReport,
                    region = defenceRun.regionId,
                    userId = GameSceneSettings.defenceUserId
                });
            }
        }
    }

    /// <summary>
    /// Stores the server's attack report and the cleared-scout rewards (-1 when missing), then lets
    /// the end screen go on.
    /// </summary>
    void HandleCompleteAttackComplete(CompleteAttackRequest req, AuthWWW.Result res)
    {
        Debug.Log("HandleCompleteAttackComplete---res.error:" + res.error);

        // Ignores replies that arrive after this object has been destroyed.
        if (this == null)
        {
            return;
        }
        if (res.error == null)
        {
            Debug.Log("-----res.json:" + res.json);

            GameSceneSettings.clearedScoutGoldToAward = res.json.GetInt("cS_g", -1);
            GameSceneSettings.clearedScoutTrophies = res.json.GetInt("cS_t", -1);

            attackReport = new Client.Data.Codex.AttackReport();
            res.json.Get<Client.Data.Codex.AttackReport>("aR", attackReport);
        }
        else if (attackReport == null)
        {
            // An error is shown only when no report exists yet. If one exists, the error is
            // ignored and the existing report is used.
            WindowManager2.GetInstance().OpenWindow<AlertMenu>(new AlertMenuParams()
            {
                title = "OOPS",
                message = res.error.desc,
                but1Text = "OK",
                closeFunc = delegate()
                {
                    Exit();
                }
            });
            return;
        }

        isCompleteAttackBack = true;
    }

    /// <summary>
    /// Repair sequence after winning location 4 or 12: map layer reset, location 4 bonuses, gate
    /// and mine repair, a prompt, then the Map scene after about 12 s.
    /// </summary>
    private IEnumerator AnimateInitRepair()
    {
		if (locationInfo != null)
		{
			if (locationInfo.id == 4 || locationInfo.id == 12)
			{
				GameSceneSettings.lastMapLayer = Map.Layer.WORLD;
			}
		}

        if (locationInfo.id == 4)
        {
            // Location 4 also grants the starting crystal amount and 5 XP.
            ClientManager.client.userData.resources.crystal.AddAmount(GameSettings.instance.definition.startingCrystal);
            ClientManager.client.userData.resources.AddXP(5);
        }

        gameplayCam.SetMode(GameplayCam.Mode.REPAIR);

        yield return new WaitForSeconds(1f);

        if (electricGate != null)
        {
            electricGate.Repair();
        }
        goldMine.Repair();

        yield return new WaitForSeconds(3f);

        gameUI.RefreshLowerMessage("TAP TO CONTINUE", true);

        yield return new WaitForSeconds(8f);

        ClearUp();
        SceneLoader.GetInstance().LoadScene("Map");
    }

    /// <summary>
    /// True only in the PLAYER editor, on region "a" at level 0, before the tutorial-done
    /// preference has been saved.
    /// </summary>
    public bool IsInTutorial()
    {
        return mode == GameMode.EDIT && editInfoMode == EditInfoMode.PLAYER && GetDefence().regionId == "a" && GetDefence().level == 0 && PlayerPrefs.GetInt("hasDoneTutorial", 0) == 0;
    }

    public void SetTutorialDone()
    {
        PlayerPrefs.SetInt("hasDoneTutorial", 1);
    }

    /// <summary>
    /// Calls ClearUp on every placeable's attackable, then on every activated attackable. Some may
    /// get it twice.
    /// </summary>
    private void ClearUp()
    {
        foreach (Placeable placeable in placeableList)
        {
            if (placeable != null)
            {
                Attackable attackable = placeable.GetComponentInChildren<Attackable>();
                if (attackable != null)
                {
                    attackable.ClearUp();
                }
            }
        }

        foreach (Attackable attackable in allAttackableList)
        {
            attackable.ClearUp();
        }
    }

    /// <summary>
    /// Time is unpaused first, because the tutorial dialogues set timeScale to 0. Test runs reload
    /// the editor and other modes go back to the map.
    /// </summary>
    public void Exit()
    {
        Time.timeScale = 1f;

        ClearUp();
        if (mode == GameMode.GAME && gameInfoMode == GameInfoMode.TEST)
        {
            ReloadMyDefence();
        }
        else
        {
            SceneLoader.GetInstance().LoadScene("Map");
        }
    }

    /// <summary>
    /// Reloads the Game scene in EDIT mode, so the player returns to editing the same defence.
    /// </summary>
    private void ReloadMyDefence()
    {
        Debug.Log("ReloadMyDefence");
        ClearUp();

        GameSceneSettings.mode = GameMode.EDIT;
        SceneLoader.GetInstance().LoadScene("Game");
    }

    public bool IsLocationEditor()
    {
        return mode == GameMode.EDIT && editInfoMode == EditInfoMode.LOCATION;
    }

    /// <summary>
    /// Sets the light, ambient colour, fog colour and camera background from the faction and
    /// region. Only normal regions "a" and "b" and the corrupted faction are handled.
    /// </summary>
    private void UpdateEnvironmentals()
    {
        Light light = mode == GameMode.EDIT ? editorLight : gameplayLight;

        // The location editor turns shadows off.
        if (mode == GameMode.EDIT && IsLocationEditor())
        {
            light.shadows = LightShadows.None;
        }

        switch (defenceRun.factionType)
        {
            case FactionType.NORMAL:
                switch (defenceRun.regionId)
                {
                    case "a":
                        light.color = GameColours.GAME_CAMERA_LIGHT_A;
                        light.intensity = 0.25f;
                        // Only the light's x angle is changed, 60 degrees for "a" and 35 for "b",
                        // keeping its y and z.
                        Vector3 eulers = light.transform.localRotation.eulerAngles;
                        eulers.x = 60f;
                        light.transform.localRotation = Quaternion.Euler(eulers);
                        RenderSettings.ambientLight = GameColours.AMBIENT_LIGHT_NORMAL_A;
                        RenderSettings.fogColor = GameColours.FOG_NORMAL_A;
                        gameplayCam.camera.backgroundColor = GameColours.FOG_NORMAL_A;
                        break;
                    case "b":
                        light.color = GameColours.GAME_CAMERA_LIGHT_B;
                        light.intensity = 0.6f;
                        Vector3 eulers2 = light.transform.localRotation.eulerAngles;
                        eulers2.x = 35f;
                        light.transform.localRotation = Quaternion.Euler(eulers2);
                        RenderSettings.ambientLight = GameColours.AMBIENT_LIGHT_NORMAL_B;
                        RenderSettings.fogColor = GameColours.FOG_NORMAL_B;
                        gameplayCam.camera.backgroundColor = GameColours.FOG_NORMAL_B;
                        break;
                }
                break;
            case FactionType.CORRUPTED:
                light.color = GameColours.GAME_CAMERA_LIGHT_CORRUPTED;
                light.intensity = 0.25f;
                RenderSettings.ambientLight = GameColours.AMBIENT_LIGHT_CORRUPTED;
                RenderSettings.fogColor = GameColours.FOG_CORRUPTED;
                gameplayCam.camera.backgroundColor = GameColours.FOG_CORRUPTED;
                break;
        }
    }
}
