/*
 * Startup scene script that boots global services and then moves to the Map level. Start may wipe
 * saved preferences, creates the singleton managers, initialises ClientManager with a beta or live
 * FreezerClient, and registers store, tracking, alert, criteria and notification systems. The load
 * chain begins when game settings arrive. OnGameSettingsLoaded unsubscribes and starts LoadData,
 * which sends a ping request. OnDataLoaded then either opens the no-internet window with itself as
 * the callback or continues to LoadMap, which loads Map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Client.Data.User;
using Client.Data;
using Client;

public class InitLoad : MonoBehaviour, ILoadingScene
{
	public GameObject progressBar;
	public GeekSprite3Slice progressInnerBar;

	void Awake ()
	{
		progressBar.SetActive(false);
	}

	IEnumerator Start()
	{
		int hackVersion = 8;
		// On a mismatch, including a first run that reads the default 0, all PlayerPrefs and the
		// FileKeyStore are cleared. The value 8 is then stored, so the wipe runs once per change
		// of this number.
		if (PlayerPrefs.GetInt("hackVersion", 0) != hackVersion) {
			PlayerPrefs.DeleteAll();
			FileKeyStore.ClearAll();
			PlayerPrefs.SetInt("hackVersion", hackVersion);
		}

		ImmersiveMode.AddCurrentActivity();

		GameManager gM = GameManager.instance;
		GlobalSoundManager.Init();
		TroopNameGenerator.Init();
		GlobalQualityManager.GetInstance();

		GlobalAssetManager.GetInstance();

		Shader.WarmupAllShaders();

		Application.targetFrameRate = 60;
		
		if (GameManager.instance.isBeta) {
			ClientManager.Init(new FreezerClient("https://beta.api.game.example", DravaRel.GameClient<FreezerUser>.ServerMode.Beta));
		}
		else {
			ClientManager.Init(new FreezerClient("https://api.game.example", DravaRel.GameClient<FreezerUser>.ServerMode.Live));
		}
		// Subscribed before GameSettings.Init so the handler is already in place even if Init
		// raises the event immediately.
		GameSettings.gameSettingsUpdated += OnGameSettingsLoaded;
		GameSettings.Init();
		FreezerStoreManager.Init();
		StoreManager.instance.Init(IAPManager.GetIAPList());
		TrackingManager.Init();

		// Registers text tokens whose values are read from the client's current gold and crystal
		// amounts each time the delegate runs.
		ReflectiveStrings.Add("[Gold]", delegate { return Client.ClientManager.client.userData.resources.gold.GetAmount().ToString(); });
		ReflectiveStrings.Add("[Crystal]", delegate { return Client.ClientManager.client.userData.resources.crystal.GetAmount().ToString(); });

		Alerts.AddHandler("Internal", new CustomAlertHandler());
		Alerts.AddHandler("Tapjoy", new AlertHandlerTapjoy());
		Alerts.AddHandler("Vungle", new AlertHandlerVungle());
		Alerts.AddHandler("AdColony", new AlertHandlerAdColony());
		Alerts.AddHandler("Chartboost", new AlertHandlerChartboost());
		Alerts.AddHandler("Flurry", new AlertHandlerFlurry());
		Alerts.AddHandler("SponsorPay", new AlertHandlerSponsorPay());
		// Criteria are registered as factories; each call of a delegate returns a new instance.
		Criteria.AddCriteria("HeroLevelCriteria", delegate { return new HeroLevelCriteria(); });
		Criteria.AddCriteria("HeadquartersLevelCriteria", delegate { return new HeadquartersLevelCriteria(); });
		Criteria.AddCriteria("QuestCompletedCriteria", delegate { return new QuestCompletedCriteria(); });
		Criteria.AddCriteria("PurchasedCriteria", delegate { return new PurchasedCriteria(); });
		Criteria.AddCriteria("VideoCriteria", delegate { return new VideoCriteria(); });
		Alerts.Init();
		new GameObject("TapjoyRemoteActionHandler").AddComponent<TapjoyRemoteActionHandler>();
		new GameObject("VungleRemoteActionHandler").AddComponent<VungleRemoteActionHandler>();
		new GameObject("AdColonyRemoteActionHandler").AddComponent<AdColonyRemoteActionHandler>();
		new GameObject("ChartboostRemoteActionHandler").AddComponent<ChartboostRemoteActionHandler>();
		new GameObject("FlurryRemoteActionHandler").AddComponent<FlurryRemoteActionHandler>();
		new GameObject("SponsorPayRemoteActionHandler").AddComponent<SponsorPayRemoteActionHandler>();
		Ixvero.Init();
		Notifications.instance.Init();
		LocalNotifications.Init();
		// HandleLog receives every Unity log message from here on, so it depends on ClientManager
		// having been initialised above.
		Application.RegisterLogCallback(HandleLog);
		TapjoyHandler.Init();

		ExternalManager.GetInstance();

		yield return null;
		Screen.fullScreen = true;
	}
	
	void OnGameSettingsLoaded()
	{
        Debug.Log("OnGameSettingsLoaded");

        // Unsubscribes first so that later settings updates do not start the data load again.
        GameSettings.gameSettingsUpdated -= OnGameSettingsLoaded;
		GoodTracking.Init();
		CrashLogger.ReportCrashes();
		VideoInventory.CheckForInventory(new List<VideoProvider> { new AdColonyVideoProvider(), new VungleVideoProvider(), new TapjoyVideoProvider(), new FlurryVideoProvider() });
		StartCoroutine(LoadData(0));
	}
	
	/// <summary>
	/// Only Error and Exception entries are sent to the server, as a LogErrorRequest with the build
	/// version, message and stack trace. Warnings and plain logs are ignored.
	/// </summary>
	static void HandleLog(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Exception || type == LogType.Error) {
			ClientManager.client.Send<FreezerRequest>(new Client.LogErrorRequest(GameSettings.instance.buildSettings.version, condition, stackTrace), null);
		}
	}

	IEnumerator LoadData(float delay)
	{
		yield return new WaitForSeconds(delay);
		Client.ForcedPingRequest initReq = new Client.ForcedPingRequest();
		ClientManager.client.Send<FreezerRequest>(initReq, OnDataLoaded);
	}

	/// <summary>
	/// On error, NoInternetMenu receives the failed request and this same method as completeFunc,
	/// so the menu can report back here. It opens as an overlay when no window is open and as a
	/// normal window otherwise. On success the flow continues to LoadSection3.
	/// </summary>
	void OnDataLoaded(FreezerRequest req, AuthWWW.Result res)
	{
		if (res.error != null) {
			WindowManager2 windowManager2 = WindowManager2.GetInstance();
			if (windowManager2.currentWindow == null) {
				windowManager2.OpenWindowOverlay<NoInternetMenu>(new NoInternetMenuParams { req = req, completeFunc = OnDataLoaded});
			}
			else {
		        windowManager2.OpenWindow<NoInternetMenu>(new NoInternetMenuParams { req = req, completeFunc = OnDataLoaded});
		    }
			return;
		}
		LoadSection3();
	}
	
	void LoadSection3()
	{
		Debug.Log("---LoadSection3() - IsLoggedIn:"+ClientManager.client.isLoggedIn);
		StartCoroutine("LoadMap");
	}
	
	/// <summary>
	/// After a 0.1 second wait, refreshes the shared GlobalAssetManager hero with
	/// RefreshAsPlayer(false) before loading the Map level.
	/// </summary>
	IEnumerator LoadMap()
	{
		yield return new WaitForSeconds(0.1f);
		
		GlobalAssetManager.GetInstance().hero.RefreshAsPlayer(false);
		Application.LoadLevel("Map");
	}

    /// <summary>
    /// ILoadingScene hook that destroys this object. yield break makes it a coroutine that ends at
    /// once.
    /// </summary>
    public IEnumerator Unload()
    {
        Destroy(gameObject);
        yield break;
    }
}
