/*
 * Runs the village scene. Start waits for Load to place the hero, then starts music, fills the
 * spawner cache and picks a tutorial hint from the saved village state. It then opens the editor
 * UI and shows the buildings. A building object is active only while the village data lists it,
 * and RefreshBuildings rebuilds that from scratch whenever the data changes. Releasing a tap on a
 * building opens its menu, unless a hint arrow points at another element, the editor is rotating
 * or a window is already open. Handlers attach in OnEnable and detach in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Client.Data.Codex;
using Client.Data;
using Client;

public class VillageSceneManager : MonoBehaviour
{
	// Components.
	public VillageTerrain terrain;
	public Headquarters headquarters;
	public Armoury armoury;
	public VillageBuilding architect;
	public VillageBuilding goldVault;
	public VillageBuilding barracks;
	public VillageBuilding trainingCamp;
	public VillageBuilding storehouse;
	public VillageBuilding mageTower;
	public VillageBuilding laboratory;
	public VillageBuilding menagerie;
	public VillageEditorInput villageEditorInput;
	public VillageEditorUI villageEditorUI;
	public Transform defaultHeroLocation;
    /// <summary>
    /// The hero is shared from the global asset manager; CreateHero sets it and OnDisable clears
    /// it.
    /// </summary>
    public Hero3 hero { get; private set; }
    private TeamInfo teamInfo;
    /// <summary>
    /// GenerateEditorPlaceableCache destroys and replaces this list's contents on each call, so the
    /// list must be non-null when that method runs.
    /// </summary>
    public List<Placeable> editorPlaceableCacheList { get; private set; }
    public Transform editorCacheHolder { get; private set; }
	public Light shadowLight;
	
	/// <summary>
	/// Set in Awake, before any Start runs on objects loaded with the scene.
	/// </summary>
	public static VillageSceneManager instance { get; set; }
	private WindowManager2 windowManager;
	
	// Private.
	private bool isVillageLoading = true;
	/// <summary>
	/// GenerateVillageBuilding adds to this list after placing a building; RemoveVillageBuilding
	/// only takes entries out of it.
	/// </summary>
	private List<VillageBuilding> villageBuildingList = new List<VillageBuilding>();
	
	void Awake()
	{
		instance = this;
	}
	
	IEnumerator Start()
	{
		// Load runs first so the hero exists before music, hints and editor setup.
		yield return StartCoroutine(Load());

        RenderSettings.ambientLight = GameColours.AMBIENT_LIGHT_VILLAGE;
		
		if (PlayerPrefs.GetInt("isMusicOn", 1) == 1)
		{
            // Volume is set to 0.35 before the tween because iTween.AudioFrom animates from volume
            // 0 and pitch 1 back to the current values over 2 seconds. The music fades in to 0.35.
            // The PlayerPrefs key defaults to 1, so music plays unless it was turned off.
            audio.volume = .35f;
			iTween.AudioFrom(gameObject, 0f, 1f, 2f);
			audio.Play();
		}
		
        // Each of the eight defence and arrow prefabs is instantiated and given to the spawner
        // cache with a count of 1; CreateCache runs only after all of them are added.
        Spawner2.spawner.AddToCache(GameObject.Instantiate(Resources.Load("Prefabs/Forest/Defences/Boulder1")) as GameObject, 1);
        Spawner2.spawner.AddToCache(GameObject.Instantiate(Resources.Load("Prefabs/Forest/Defences/Boulder2")) as GameObject, 1);
        Spawner2.spawner.AddToCache(GameObject.Instantiate(Resources.Load("Prefabs/Forest/Defences/Boulder3")) as GameObject, 1);
        Spawner2.spawner.AddToCache(GameObject.Instantiate(Resources.Load("Prefabs/Forest/Defences/Boulder4")) as GameObject, 1);
        Spawner2.spawner.AddToCache(GameObject.Instantiate(Resources.Load("Prefabs/Forest/Defences/Boulder5")) as GameObject, 1);
		Spawner2.spawner.AddToCache(GameObject.Instantiate(Resources.Load("Prefabs/Forest/Weapons/Arrows/Arrow1")) as GameObject, 1);
        Spawner2.spawner.AddToCache(GameObject.Instantiate(Resources.Load("Prefabs/Forest/Weapons/Arrows/Arrow2")) as GameObject, 1);
        Spawner2.spawner.AddToCache(GameObject.Instantiate(Resources.Load("Prefabs/Forest/Weapons/Arrows/Arrow3")) as GameObject, 1);

        Spawner2.spawner.CreateCache();
		
		FreezerUserData3VillageDef village = ClientManager.client.userData.village;
		VillageBuildingDef hq = village.GetHeadquarters();
        ArmouryDef armoury = village.GetArmoury();
		
		// A missing HQ shows dialogue V_1, then the build hint. An HQ at level 0 points at the HQ.
		// An HQ at level 1, with an armoury at level 0 and the tutorial flag still 0, points at
		// the armoury with no dialogue.
		if(hq == null)
		{
            DialogueManager.ShowDialogue("V_1", "OK", ScaleAlignment.TOP_CENTER, HintBuild);
		}
		else if(hq.level == 0)
		{
            DialogueManager.ShowDialogue("V_UHQ", "OK", ScaleAlignment.TOP_CENTER, HintHQTap);
		}
        else if (hq.level == 1 && armoury != null && armoury.level == 0 && ClientManager.client.userData.profile.tutorialESDone == 0)
        {
            HintArmouryTap();
        }
		
		Debug.Log("---GameSceneSettings.currentHintType:" + GameSceneSettings.currentHintType);
		// This check is separate from the chain above, so it can run in addition to one of those
		// hints.
		if(GameSceneSettings.currentHintType == HintArrow.Type.BUILD_ARCHITECT)
		{
			HintBuild();
		}
		
        villageEditorUI.gameObject.SetActive(true);
        villageEditorUI.OpenTempWindow();
        villageEditorInput.Init(0f);
		
		RefreshBuildings();
		
        // Tracking
        TrackingManager.Track("VillageLoad");
        TrackingManager.TrackGAScreen("Village");
        TrackingManager.TrackGAEvent("Village", "Load");
		
		// Shadows.
		RefreshShadowSettings();
		SceneLoader.GetInstance().OnNextSceneLoaded();
	}
	
	private void RefreshShadowSettings()
	{
		// RefreshShadowSettings also runs on every quality change, because switching quality level
		// applies that level's own shadow distance.
		QualitySettings.shadowDistance = 90f;
	}
	
	void OnEnable()
	{
		// Each subscription here has a matching removal in OnDisable. A new building field must be
		// added to both methods, as well as to HideAllBuildings and RefreshBuildings.
		ClientManager.client.userData.village.OnUpdated += HandleOnUpdated;
		
		headquarters.inputElement.inputAction += HandleinputAction;
		armoury.inputElement.inputAction += HandleinputAction;
		architect.inputElement.inputAction += HandleinputAction;
		goldVault.inputElement.inputAction += HandleinputAction;
		barracks.inputElement.inputAction += HandleinputAction;
		trainingCamp.inputElement.inputAction += HandleinputAction;
		storehouse.inputElement.inputAction += HandleinputAction;
		mageTower.inputElement.inputAction += HandleinputAction;
		laboratory.inputElement.inputAction += HandleinputAction;
		menagerie.inputElement.inputAction += HandleinputAction;
		
		WindowManager2.GetInstance().OnAllWindowsClosed += HandleOnAllWindowsClosed;
		// The window manager is cached so OnDisable unsubscribes from the same instance it
		// subscribed to here.
		windowManager = WindowManager2.GetInstance();

		GlobalQualityManager.OnQualityChanged += HandleOnQualityChanged;
	}
	
	private void HandleOnQualityChanged(int quality)
	{
		RefreshShadowSettings();
	}
	
	void OnDisable()
	{
		ClientManager.client.userData.village.OnUpdated -= HandleOnUpdated;
		
		headquarters.inputElement.inputAction -= HandleinputAction;
		armoury.inputElement.inputAction -= HandleinputAction;
		architect.inputElement.inputAction -= HandleinputAction;
		goldVault.inputElement.inputAction -= HandleinputAction;
		barracks.inputElement.inputAction -= HandleinputAction;
		trainingCamp.inputElement.inputAction -= HandleinputAction;
		storehouse.inputElement.inputAction -= HandleinputAction;
		mageTower.inputElement.inputAction -= HandleinputAction;
		laboratory.inputElement.inputAction -= HandleinputAction;
		menagerie.inputElement.inputAction -= HandleinputAction;
		
		windowManager.OnAllWindowsClosed -= HandleOnAllWindowsClosed;
		
		GlobalQualityManager.OnQualityChanged -= HandleOnQualityChanged;
		
		// Clearing hero makes the next CreateHero call fetch, place and initialise the hero again.
		hero = null;
	}
	
	private void HandleinputAction(InputElement element, InputElement.InputAction action, IInput input)
	{
		// While the hint arrow targets an element, every other building ignores input, so the
		// tutorial tap goes where the hint points.
		if(GlobalAssetManager.GetInstance().hintArrow.targetInput != null && GlobalAssetManager.GetInstance().hintArrow.targetInput != element)
		{
			// Disable input for this element.
			return;
		}
		if(villageEditorUI.isRotating)
		{
			return;
		}
		
		// Only a release opens a menu; other actions are ignored.
		if (action == InputElement.InputAction.RELEASE)
		{
			// No menu opens while another window is current.
			if(WindowManager2.GetInstance().currentWindow != null)
			{
				return;
			}
			// The gold vault uses the generic building params, the laboratory opens the apothecary
			// menu, and the menagerie opens with no params.
			if(element == headquarters.inputElement)
			{
                WindowManager2.GetInstance().OpenWindow<VillageHeadquartersMenu>(new VillageHeadquartersMenuParams());
			}
			else if(element == armoury.inputElement)
			{
                WindowManager2.GetInstance().OpenWindow<VillageArmouryMenu>(new VillageArmouryMenuParams());
			}
			else if(element == architect.inputElement)
			{
                WindowManager2.GetInstance().OpenWindow<VillageArchitectMenu>(new VillageArchitectMenuParams());
			}
			else if(element == goldVault.inputElement)
			{
                WindowManager2.GetInstance().OpenWindow<VillageGoldVaultMenu>(new VillageBuildingMenuParams());
			}
			else if(element == barracks.inputElement)
			{
                WindowManager2.GetInstance().OpenWindow<VillageBarracksMenu>(new VillageBarracksMenuParams());
			}
			else if(element == trainingCamp.inputElement)
			{
                WindowManager2.GetInstance().OpenWindow<VillageTrainingCampMenu>(new VillageTrainingCampMenuParams());
			}
			else if(element == storehouse.inputElement)
			{
                WindowManager2.GetInstance().OpenWindow<VillageStorehouseMenu>(new VillageStorehouseMenuParams());
			}
			else if(element == mageTower.inputElement)
			{
                WindowManager2.GetInstance().OpenWindow<VillageMageTowerMenu>(new VillageMageTowerMenuParams());
			}
			else if(element == laboratory.inputElement)
			{
                WindowManager2.GetInstance().OpenWindow<VillageApothecaryMenu>(new VillageApothecaryMenuParams());
			}
			else if(element == menagerie.inputElement)
			{
                WindowManager2.GetInstance().OpenWindow<MenagerieMenu>();
			}
		}
	}
	
	private void HandleOnAllWindowsClosed()
	{
		VillageBuildingDef hq = ClientManager.client.userData.village.GetHeadquarters();
		// This applies only at HQ level 1 with no armoury. The first close on this device shows
		// V_UHQ2 before the build hint; later closes show the hint straight away.
		if(hq != null && hq.level == 1)
		{
			ArmouryDef armoury = ClientManager.client.userData.village.GetArmoury();
			if(armoury == null)
			{
				if(PlayerPrefs.GetInt("hasSeenV_UHQ2", 0) == 0)
				{
					// The flag is saved before the dialogue shows, so the dialogue appears only
					// once even if it is never confirmed.
					PlayerPrefs.SetInt("hasSeenV_UHQ2", 1);
                    DialogueManager.ShowDialogue("V_UHQ2", "OK", ScaleAlignment.TOP_CENTER, HintBuild);
				}
				else
				{
					HintBuild();
				}
			}
		}
	}
	
	private void HandleOnUpdated()
	{
		VillageBuildingDef hq = ClientManager.client.userData.village.GetHeadquarters();
		ArmouryDef armouryDef = ClientManager.client.userData.village.GetArmoury();
		// Visibility is read before RefreshBuildings, so a building that exists in the data but
		// was hidden can be spotted as newly built.
		bool isHQVisible = headquarters.gameObject.activeSelf;
		bool isArmouryVisible = armoury.gameObject.activeSelf;
		
		RefreshBuildings();
		
		// A new HQ gets the V_2 dialogue after a one-second delay; otherwise a new armoury points
		// straight at the close button. If both appear in one update, the HQ check wins.
		if(hq != null && !isHQVisible)
		{
			StartCoroutine(ShowV2Dialogue());
		}
		else if(armouryDef != null && !isArmouryVisible)
		{
			HintBack();
		}
	}
	
	private void HideAllBuildings()
	{
        headquarters.gameObject.SetActive(false);
        armoury.gameObject.SetActive(false);
        architect.gameObject.SetActive(false);
        barracks.gameObject.SetActive(false);
        trainingCamp.gameObject.SetActive(false);
        goldVault.gameObject.SetActive(false);
        storehouse.gameObject.SetActive(false);
        mageTower.gameObject.SetActive(false);
        laboratory.gameObject.SetActive(false);
        menagerie.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Refreshes the visual state of all buildings.
	/// </summary>
	private void RefreshBuildings()
	{
        // Hiding everything first means a building dropped from the data stays hidden. IDs with no
        // case below are ignored, and a repeated ID re-initialises the same object with the later
        // def.
        HideAllBuildings();
		
		// Iterate through building defs.
        List<VillageBuildingDef> buildingDefs = ClientManager.client.userData.village.GetBuildings();
        foreach (VillageBuildingDef buildingDef in buildingDefs)
        {
            switch (buildingDef.id)
            {
			case VillageBuildingIDs.HEADQUARTERS: // HQ
				headquarters.gameObject.SetActive(true);
                headquarters.Init(buildingDef);
                headquarters.ApplyDef();
				break;
			case VillageBuildingIDs.ARMOURY: // Armoury
				armoury.gameObject.SetActive(true);
                armoury.Init(buildingDef);
                armoury.ApplyDef();
				break;
			case VillageBuildingIDs.ARCHITECT: // Architect
				architect.gameObject.SetActive(true);
				architect.Init(buildingDef);
				architect.ApplyDef();
				break;
			case VillageBuildingIDs.GOLD_VAULT: // Gold Vault
				goldVault.gameObject.SetActive(true);
				goldVault.Init(buildingDef);
				goldVault.ApplyDef();
				break;
			case VillageBuildingIDs.BARRACKS: // Barracks
				barracks.gameObject.SetActive(true);
				barracks.Init(buildingDef);
				barracks.ApplyDef();
				break;
			case VillageBuildingIDs.TRAINING_CAMP: // Training camp
				trainingCamp.gameObject.SetActive(true);
				trainingCamp.Init(buildingDef);
				trainingCamp.ApplyDef();
				break;
			case VillageBuildingIDs.STOREHOUSE: // Storehouse
				storehouse.gameObject.SetActive(true);
				storehouse.Init(buildingDef);
				storehouse.ApplyDef();
				break;
			case VillageBuildingIDs.MAGE_TOWER: // Mage towert
				mageTower.gameObject.SetActive(true);
				mageTower.Init(buildingDef);
				mageTower.ApplyDef();
				break;
			case VillageBuildingIDs.APOTHECARY: // Laboratory
				laboratory.gameObject.SetActive(true);
				laboratory.Init(buildingDef);
				laboratory.ApplyDef();
				break;
			case VillageBuildingIDs.MENAGERIE: // Menagerie
				menagerie.gameObject.SetActive(true);
				menagerie.Init(buildingDef);
				menagerie.ApplyDef();
				break;
            }
        }
    }
	
	private IEnumerator ShowV2Dialogue()
	{
		// After one second it shows V_2, and confirming that dialogue points the hint arrow at the
		// close button.
		yield return new WaitForSeconds(1f);
		DialogueManager.ShowDialogue("V_2", "OK", ScaleAlignment.TOP_CENTER, () => {
			HintBack();
			return;
		});
		yield break;
	}
	
	/// <summary>
	/// Each hint passes ShowHintArrow the input the arrow targets, the transform it sits beside, a
	/// direction and two offset vectors.
	/// </summary>
	private void HintBuild()
	{
		GlobalAssetManager.GetInstance().ShowHintArrow(villageEditorUI.addButton, HintArrow.DELAY, villageEditorUI.addButton.transform, HintArrow.Rotation.RIGHT, new Vector3(-20f, 0f, 0f), new Vector3(2f, 0f, 0f), Vector3.one);
	}
	
	private void HintList()
	{
		GlobalAssetManager.GetInstance().ShowHintArrow(villageEditorUI.buildingsListButton, HintArrow.DELAY, villageEditorUI.buildingsListButton.transform, HintArrow.Rotation.RIGHT, new Vector3(-20f, -6f, 0f), new Vector3(2f, 0f, 0f), Vector3.one);
	}
	
	private void HintHQTap()
	{
		GlobalAssetManager.GetInstance().ShowHintArrow(headquarters.inputElement, HintArrow.DELAY, villageEditorUI.centreLoc.transform, HintArrow.Rotation.LEFT, new Vector3(14f, -10f, 0f), new Vector3(2f, 0f, 0f), Vector3.one);
	}
	
	private void HintArmouryTap()
	{
        GlobalAssetManager.GetInstance().ShowHintArrow(armoury.inputElement, HintArrow.DELAY, villageEditorUI.centreLoc.transform, HintArrow.Rotation.RIGHT, new Vector3(65f, -40f, 0f), new Vector3(2f, 0f, 0f), Vector3.one);
	}
	
	private void HintBack()
	{
		GlobalAssetManager.GetInstance().ShowHintArrow(villageEditorUI.closeButton, HintArrow.DELAY, villageEditorUI.closeButton.transform, HintArrow.Rotation.LEFT, new Vector3(0f, 0f, 0f), new Vector3(-2f, 0f, 0f), Vector3.one);
	}
	
    private void GenerateEditorPlaceableCache()
    {
        // Cached defences are given the defence team type and the forest unit colours.
        teamInfo = new TeamInfo();
        teamInfo.type = TeamType.DEFENCE;
        teamInfo.hairColour = GameColours.FOREST_UNIT_COLOUR_HAIR;
        teamInfo.colour1 = GameColours.FOREST_UNIT_COLOUR1;
        teamInfo.colour2 = GameColours.FOREST_UNIT_COLOUR2;

        // Earlier cache objects are destroyed and the list emptied, so repeated calls replace the
        // cache rather than append to it.
        foreach (Placeable placeable in editorPlaceableCacheList)
        {
            Destroy(placeable.gameObject);
        }
        editorPlaceableCacheList.Clear();

        List<PlaceableStateDef> placeableStateDefs = new List<PlaceableStateDef>();
        // With an architect, its stored placeables are used along with their levels. Without one,
        // each codex placeable marked isAutoAdd gets a fresh state that holds only its type.
        if (ClientManager.client.userData.village.GetArchitect() != null)
        {
            placeableStateDefs.AddRange(ClientManager.client.userData.village.GetArchitect().placeables);
        }
        else
        {
            List<PlaceableInfo> autoAddedPlaceables = CodexDefences.instance.GetPlaceables().FindAll((obj) => { return obj.isAutoAdd; });

            foreach (PlaceableInfo placeableInfo in autoAddedPlaceables)
            {
                placeableStateDefs.Add(new PlaceableStateDef()
                {
                    placeableType = placeableInfo.type
                });
            }
        }

        foreach (PlaceableStateDef placeableState in placeableStateDefs)
        {
            // Locked placeables are skipped unless the edit mode is LOCATION, where every listed
            // placeable is cached.
            bool shouldSkip = !placeableState.IsUnlocked()
                && GameSceneSettings.editInfoMode != EditInfoMode.LOCATION;
            
            if(shouldSkip)
            {
                continue;
            }

            PlaceableInfo placeableInfo = placeableState.GetInfo();
            GameObject placeablePrefab = Placeable.GetPrefab(placeableInfo.type);
            Attackable attackable = placeablePrefab.GetComponentInChildren<Attackable>();
            Placeable placeable = placeablePrefab.GetComponentInChildren<Placeable>();

            PlaceableDef placeableDef = Placeable.CreateDefinition(placeableInfo.type);
            placeableDef.type = placeableInfo.type;

            if (placeableState != null)
            {
                // Only the level is copied from the saved state; the def's other fields come from
                // CreateDefinition.
                placeableDef.level = placeableState.level;
            }

            placeable.Init(placeableDef);

            if (attackable != null)
            {
                attackable.ApplyTeam(teamInfo);
                attackable.SetHexEntity(placeable);
                attackable.SetDef(placeableDef);
            }

            // The health bar, destructible parts and rigidbody are removed, so the cached copy has
            // no health display, breakage or physics.
            if (placeablePrefab.GetComponentInChildren<HealthBar>() != null)
            {
                Destroy(placeablePrefab.GetComponentInChildren<HealthBar>().gameObject);
            }

            DestructibleObject destructibleObject = placeablePrefab.GetComponentInChildren<DestructibleObject>();
            if (destructibleObject != null)
            {
                Destroy(destructibleObject.deadMesh);
                Destroy(destructibleObject);
            }

            Destroy(placeablePrefab.GetComponentInChildren<Rigidbody>());

            // The object is kept inactive under the cache holder until it is used.
            placeable.targetObject.transform.parent = editorCacheHolder;
            placeable.targetObject.SetActive(false);

            editorPlaceableCacheList.Add(placeable);
        }
    }

    public void GenerateVillageBuildingByHand(VillageBuildingDef def)
    {
    }

    /// <summary>
    /// Returns null when the ID has no prefab or FindNearestHex finds no hex for the def position
    /// and the building's base offsets.
    /// </summary>
    public VillageBuilding GenerateVillageBuilding(VillageBuildingDef def)
    {
        GameObject prefab = VillageBuilding.GetPrefab(def.id);

        if (prefab == null)
        {
            return null;
        }

        VillageBuilding newBuilding = prefab.GetComponentInChildren<VillageBuilding>();
        Hex centreHex = terrain.hexGrid.FindNearestHex(def.position, newBuilding.baseOffsets);

        if (centreHex == null)
        {
            // Failed to find placement.
            // Remove the new building.
			Destroy(newBuilding.gameObject);
            return null;
        }

        // This overwrites the caller's def, so it records the snapped hex position rather than the
        // requested one.
        def.position = centreHex.pos;

        // The hex loc is local to its grid, so it is converted to world space through the grid's
        // transform.
        newBuilding.targetObject.transform.position = centreHex.grid.transform.TransformPoint(centreHex.loc);

        // The building joins the hex grid and villageBuildingList only after placement has
        // succeeded.
        newBuilding.Init(def);
        terrain.hexGrid.AddHexEntity(newBuilding);
        villageBuildingList.Add(newBuilding);

        return newBuilding;
    }
	
	/// <summary>
	/// Only the list entry is removed; the hex grid entry and the game object are left as they are.
	/// </summary>
	public void RemoveVillageBuilding(VillageBuilding villageBuilding)
	{
		villageBuildingList.Remove(villageBuilding);
	}
	
	public IEnumerator Load()
	{
        // This finishes in a single frame: it creates the hero and clears the loading flag, and
        // Start waits on it.
        CreateHero();
		
        isVillageLoading = false;
		
		yield break;
	}
	
	public void CreateHero()
	{
        // This does nothing when hero is already set, so repeated calls keep the hero's current
        // position and state.
        if (hero == null)
        {
            hero = GlobalAssetManager.GetInstance().hero;

            Transform defHeroLoc = defaultHeroLocation;
            hero.gameObject.transform.position = defHeroLoc.position;
            hero.gameObject.transform.rotation = defHeroLoc.rotation;

            hero.InitVillage(ClientManager.client.userData.profile.hero);
            GlobalSoundManager.instance.ToggleGlobalListener(false);
			
			// Every transform under the hero, including inactive children and the root, is moved
			// to the Terrain layer.
			int playerLayer = LayerMask.NameToLayer("Terrain");
			Transform[] tranArray = hero.GetComponentsInChildren<Transform>(true); //this will loop through all childrens in arg
			foreach (Transform Trans in tranArray)
			{
				Trans.gameObject.layer = playerLayer;
			}
        }
    }
}
