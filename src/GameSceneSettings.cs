/*
 * Static state shared between menus and the Game scene: mode, reward and loadout lists, the
 * defence under attack, revenge and camp-raid context, and a per-region cache of scouted defences.
 * Reset clears only the per-attack subset; it leaves mode, defence, the scouted cache and the
 * camp-raid flags untouched. StartCampRaid shows the order in use: Reset, then set mode and
 * context, then request the Game scene.
 */
using UnityEngine;
using System.Collections.Generic;
using Client.Data;
using Client.Data.Codex;
using Client;

public class GameSceneSettings {
	public static GameMode mode = GameMode.EDIT;
	public static GameInfoMode gameInfoMode = GameInfoMode.PVP;
	public static EditInfoMode editInfoMode = EditInfoMode.PLAYER;
	public static ResourceCollectionDef rewardResources = new ResourceCollectionDef();
	public static List<ItemDef> rewardItems = new List<ItemDef>();
	public static List<ItemDef> loadoutItems = new List<ItemDef>();
	public static List<UnitIndDef> loadoutTroops = new List<UnitIndDef>();
	public static DefenceDef defence;
	public static FactionType attackingFactionType = FactionType.NORMAL;
	public static AttackReport revengeAttackReport;
	public static Map.Layer lastMapLayer = Map.Layer.WORLD;
	public static string lastRegion = string.Empty;
	public static string defenceUserId;
    public static CampRaidReport campRaidReport;
	public static bool isRevenge = false;
	public static bool hasAttackedSinceScout = false;
	public static int pvpAttemptCount = 0;
	public static LocationInfo locationInfo;
	public static RegionInfo region;
	public static Texture2D mySoldierTexture,myArcherTexture,myMageTexture;
	public static HeroInstanceDef heroInstance;
	public static string reportId = string.Empty;
	public static List<UserDefenceDef> scoutedDefences = new List<UserDefenceDef>();

	public static HintArrow.Type currentHintType = HintArrow.Type.NONE;
	
	public static int clearedScoutGoldToAward = -1;
	public static int clearedScoutTrophies = -1;
	
	public static bool canCheckCampRaids = false;
	public static bool shouldCheckServerCampRaid = true;
	public static bool isDoingCampRaid = false;

	
	/// <summary>
	/// The lists are replaced with new instances rather than cleared, so a list reference taken
	/// before Reset keeps its old contents.
	/// </summary>
	public static void Reset() {
		rewardResources = new ResourceCollectionDef();
		rewardItems = new List<ItemDef>();
		loadoutItems = new List<ItemDef>();
		loadoutTroops = new List<UnitIndDef>();
		locationInfo = null;
		revengeAttackReport = null;
		isRevenge = false;
		pvpAttemptCount = 0;
		heroInstance = null;
		reportId = string.Empty;
	}

	/// <summary>
	/// FindAll returns a new list of cached defences whose regionId equals the argument, or an
	/// empty list if none match. The cache itself is not changed.
	/// </summary>
	public static List<UserDefenceDef> GetScoutedDefencesByRegion(string regionId) {
		return scoutedDefences.FindAll(delegate(UserDefenceDef obj) {
			return obj.regionId == regionId;
		});
	}

	/// <summary>
	/// Replaces one region's cache entries: all entries with this regionId are removed, then the
	/// given list is appended. Entries in defences are not checked against regionId. A null list
	/// makes AddRange throw after the removal has already happened.
	/// </summary>
	public static void SetScoutedDefences(string regionId, List<UserDefenceDef> defences) {
		scoutedDefences.RemoveAll(delegate(UserDefenceDef obj) {
			return obj.regionId == regionId;
		});
		scoutedDefences.AddRange(defences);
	}
	
	/// <summary>
	/// If the current level grants at least one party slot or item slot, the loadout menu opens
	/// with a callback that loads Game with the same requests. With zero of both, Game loads
	/// directly. Example: partySlots 0 and itemSlots 2 opens the menu.
	/// </summary>
	public static void TryPlayGame(List<FreezerRequest> requests = null) {
		if (Client.ClientManager.client.userData.resources.xpStatus.currentLevel.partySlots > 0 ||  Client.ClientManager.client.userData.resources.xpStatus.currentLevel.itemSlots > 0) {
			WindowManager2.GetInstance().OpenWindow<LoadoutMenu>(new LoadoutMenuParams{attackFunc=delegate{SceneLoader.GetInstance().LoadScene("Game",requests);}});
		} else {
			SceneLoader.GetInstance().LoadScene("Game",requests);			
		}
	}
	
	/// <summary>
	/// Removes every cached entry whose region and owner both match the given defence, not only
	/// that exact object.
	/// </summary>
	public static void RemoveScoutedDefence(UserDefenceDef userDefenceDef) {
		Debug.Log("RemoveScoutedDefence - userDefenceDef.regionId:"+userDefenceDef.regionId+", userDefenceDef.owner:"+userDefenceDef.owner);
		scoutedDefences.RemoveAll(delegate(UserDefenceDef obj) {
			return obj.regionId == userDefenceDef.regionId && obj.owner == userDefenceDef.owner;
		});
	}
	
	/// <summary>
	/// Reset first clears the previous attack's rewards, loadout, revenge flag and report id. Mode,
	/// defence and report are then set before the scene load is requested.
	/// </summary>
	public static void StartCampRaid(DefenceDef defence, CampRaidReport campRaidReport) {
		Reset();
		mode = GameMode.CAMP_RAID;
		gameInfoMode = GameInfoMode.CAMP_RAID;
		// Qualified with the class name because the parameters have the same names as the static
		// fields and hide them.
		GameSceneSettings.defence = defence;
		GameSceneSettings.campRaidReport = campRaidReport;
		
		SceneLoader.GetInstance().LoadScene("Game");
	}
}
