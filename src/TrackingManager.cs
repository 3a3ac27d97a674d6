/*
 * Static front for the game's analytics. Events go to an item tracker keyed by ids defined in
 * GameSettings, to Adjust through a token table, to Unity Analytics with player stats attached,
 * and to Google Analytics through the google component. Init must run first, since it creates the
 * instance, fills the token table and starts Unity Analytics, and the Google methods use instance
 * directly. PvP reports are kept in PlayerPrefs and sent on the next queue or process call.
 */
using System;
using System.Collections.Generic;
using Client;
using Ionic.Zlib;
using UnityEngine;
using UnityEngine.Cloud.Analytics;

public class TrackingManager : StaticScript {
	public GoogleAnalyticsV3 google;
	static public TrackingManager instance;
	
	private static List<TrackingQueuePvPReport> pvpReportList = new List<TrackingQueuePvPReport>();
	private static Dictionary<string, string> adjustTokens = new Dictionary<string, string>();

	public static void Init() {
		
		// Init is meant to run once: a second call would throw, because Dictionary.Add rejects
		// keys that are already present.
		if (instance == null) instance = ResourceScriptManager.GetInstance<TrackingManager>(Application.isPlaying);
		instance.google.bundleVersion = GameSettings.instance.buildSettings.version;
		Debug.Log("TM.Init__instance:"+instance+", instance.google.activeSelf:"+instance.google.gameObject.activeSelf);
		UnityAnalytics.StartSDK("YOUR_UNITY_ANALYTICS_APP_ID");

		// Only event ids in this table reach Adjust; TrackAdjust sends nothing for any other id.
		adjustTokens.Add("GameCompletePvE", "YOUR_ADJUST_TOKEN_GAMECOMPLETEPVE");
		adjustTokens.Add("GameCompletePvP", "YOUR_ADJUST_TOKEN_GAMECOMPLETEPVP");
		adjustTokens.Add("MiniQuestComplete", "YOUR_ADJUST_TOKEN_MINIQUESTCOMPLETE");
		adjustTokens.Add("MiniQuestSpeedUp", "YOUR_ADJUST_TOKEN_MINIQUESTSPEEDUP");
		adjustTokens.Add("PurchaseLarge", "YOUR_ADJUST_TOKEN_PURCHASELARGE");
		adjustTokens.Add("PurchaseMedium", "YOUR_ADJUST_TOKEN_PURCHASEMEDIUM");
		adjustTokens.Add("PurchaseSmall", "YOUR_ADJUST_TOKEN_PURCHASESMALL");
		adjustTokens.Add("RegisterFull", "YOUR_ADJUST_TOKEN_REGISTERFULL");
		adjustTokens.Add("Register", "YOUR_ADJUST_TOKEN_REGISTER");
		adjustTokens.Add("LevelUp2", "YOUR_ADJUST_TOKEN_LEVELUP2");
		adjustTokens.Add("LevelUp3", "YOUR_ADJUST_TOKEN_LEVELUP3");
		adjustTokens.Add("LevelUp4", "YOUR_ADJUST_TOKEN_LEVELUP4");
		adjustTokens.Add("LevelUp5", "YOUR_ADJUST_TOKEN_LEVELUP5");
		adjustTokens.Add("LevelUp6", "YOUR_ADJUST_TOKEN_LEVELUP6");
		adjustTokens.Add("LevelUp7", "YOUR_ADJUST_TOKEN_LEVELUP7");
		adjustTokens.Add("LevelUp8", "YOUR_ADJUST_TOKEN_LEVELUP8");
		adjustTokens.Add("LevelUp9", "YOUR_ADJUST_TOKEN_LEVELUP9");
		adjustTokens.Add("LevelUp10", "YOUR_ADJUST_TOKEN_LEVELUP10");
		adjustTokens.Add("LevelUp11", "YOUR_ADJUST_TOKEN_LEVELUP11");
		adjustTokens.Add("LevelUp12", "YOUR_ADJUST_TOKEN_LEVELUP12");
		adjustTokens.Add("LevelUp13", "YOUR_ADJUST_TOKEN_LEVELUP13");
		adjustTokens.Add("LevelUp14", "YOUR_ADJUST_TOKEN_LEVELUP14");
		adjustTokens.Add("LevelUp15", "YOUR_ADJUST_TOKEN_LEVELUP15");
		adjustTokens.Add("LevelUp16", "YOUR_ADJUST_TOKEN_LEVELUP16");
		adjustTokens.Add("LevelUp17", "YOUR_ADJUST_TOKEN_LEVELUP17");
		adjustTokens.Add("LevelUp18", "YOUR_ADJUST_TOKEN_LEVELUP18");
		adjustTokens.Add("LevelUp19", "YOUR_ADJUST_TOKEN_LEVELUP19");
		adjustTokens.Add("LevelUp20", "YOUR_ADJUST_TOKEN_LEVELUP20");
	}

	/// <summary>
	/// Every overload funnels into the five-argument form, with -1 and string.Empty standing for
	/// absent parameters.
	/// </summary>
	public static void Track(string id){ TrackingManager.Track(id, -1, -1, string.Empty, string.Empty); }
	public static void Track(string id, string string1){ TrackingManager.Track(id, -1, -1, string1, string.Empty); }
	public static void Track(string id, string string1, string string2){ TrackingManager.Track(id, -1, -1, string1, string2); }
	public static void Track(string id, int int1){ TrackingManager.Track(id, int1, -1, string.Empty, string.Empty); }
	public static void Track(string id, int int1, int int2){ TrackingManager.Track(id, int1, int2, string.Empty, string.Empty); }
	public static void Track(string id, int int1, string string1){ TrackingManager.Track(id, int1, -1, string1, string.Empty); }
	public static void Track(string id, int int1, int int2, string string1){ TrackingManager.Track(id, int1, int2, string1, string.Empty); }
	public static void Track(string id, int int1, string string1, string string2){ TrackingManager.Track(id, int1, -1, string1, string2); }
	public static void Track(string id, int int1, int int2, string string1, string string2){
		IxveroItem item = new IxveroItem();
		// Nothing is sent unless GameSettings defines a tracking item for this id; the lookup
		// fills item in place.
		if (GameSettings.instance.definition.GetIxveroItem(ref item, id))
		{
			// Negative ints count as absent and leave the item's default; 0 and above are sent as
			// text.
			if (int1 >= 0) item.intParamOne = int1.ToString();
			if (int2 >= 0) item.intParamTwo = int2.ToString();
			if (string1.Length >= 0) item.stringParamOne = string1;
			if (string2.Length >= 0) item.stringParamTwo = string2;
			Ixvero.Track(item);
		}
	}

	public static void TrackAdjust(string id){ TrackingManager.TrackAdjust(id, new Dictionary<string, string>()); }
	public static void TrackAdjust(string id, Dictionary<string, string> data){
		string token = string.Empty;
		if (adjustTokens.TryGetValue(id, out token)) {
			Adjust.trackEvent(token, data);
		}
	}

	// USD
	public static void TrackAdjustRevenue(double amount, string id, Dictionary<string, string> data){ 
		// The value sent is amount × 100 × 0.7, so 4.99 becomes about 349.3.
		Adjust.trackRevenue(amount * 100d * 0.7f, null, null);  // Send in Cents
	}
	
	public static void TrackUnity(string id){
		TrackingManager.TrackUnity(id, new Dictionary<string, object>());
	}
	public static void TrackUnity(string id, IDictionary<string, object> data){
		// Writes into the caller's dictionary, so it must not already hold playerLevel,
		// playerCrystal or playTime, or Add throws; playerLevel is only added when logged in.
		if (Client.ClientManager.client.isLoggedIn) data.Add("playerLevel", Client.ClientManager.client.userData.resources.xpStatus.currentLevel.id);
		data.Add("playerCrystal", Client.ClientManager.client.userData.resources.crystal.GetAmount());
		// totalPlayTime is divided by 60 and floored, so 150 gives 2.
		data.Add("playTime", Mathf.FloorToInt(Client.ClientManager.client.userData.profile.totalPlayTime / 60f));


		
		UnityAnalytics.CustomEvent(id, data);
	}
	
	public static void TrackGAScreen(string id){
		// Needs Init to have set instance.
		instance.google.LogScreen(new AppViewHitBuilder().SetScreenName(id));
	}
	public static void TrackGAEvent(string category, string id){ TrackingManager.TrackGAEvent(category, id, string.Empty, -1); }
	public static void TrackGAEvent(string category, string id, string label){ TrackingManager.TrackGAEvent(category, id, label, -1); }
	public static void TrackGAEvent(string category, string id, string label, int value){
		EventHitBuilder eventHitsBuilder = new EventHitBuilder ();
		eventHitsBuilder.SetEventCategory (category);
		eventHitsBuilder.SetEventAction (id);
		// Empty labels and negative values are left off the hit, which is why the shorter
		// overloads pass string.Empty and -1.
		if (label.Length > 0) eventHitsBuilder.SetEventLabel (label);
		if (value > -1) eventHitsBuilder.SetEventValue (value);

		// Every event carries dimension 1 as "Yes", the two test groups, and metrics for level id,
		// XP, gold and crystal.
		eventHitsBuilder.SetCustomDimension (1, "Yes");
		eventHitsBuilder.SetCustomDimension (2, Client.ClientManager.client.User.testGroup1.ToString());
		eventHitsBuilder.SetCustomDimension (3, Client.ClientManager.client.User.testGroup2.ToString());
		
		eventHitsBuilder.SetCustomMetric (1, Client.ClientManager.client.userData.resources.xpStatus.currentLevel.id.ToString());
		eventHitsBuilder.SetCustomMetric (2, Client.ClientManager.client.userData.resources.xpStatus.xp.ToString());
		eventHitsBuilder.SetCustomMetric (3, Client.ClientManager.client.userData.resources.gold.GetAmount().ToString());
		eventHitsBuilder.SetCustomMetric (4, Client.ClientManager.client.userData.resources.crystal.GetAmount().ToString());

		instance.google.LogEvent (eventHitsBuilder);
	}
	
	public static void TrackTiming(string category, long time, string id){ TrackingManager.TrackTiming(category, time, id, string.Empty); }
	public static void TrackTiming(string category, long time, string id, string label){
		TimingHitBuilder timingHitsBuilder = new TimingHitBuilder ();
		timingHitsBuilder.SetTimingCategory( category );
		timingHitsBuilder.SetTimingInterval( time );
		timingHitsBuilder.SetTimingName( id );
		timingHitsBuilder.SetTimingLabel( label );
		instance.google.LogTiming (timingHitsBuilder);
	}
	
	
	public static void TrackGATransaction(string transactionId, string affiliation, double revenue){
	TransactionHitBuilder transactionHitsBuilder = new TransactionHitBuilder ();
		transactionHitsBuilder.SetTransactionID (transactionId);
		transactionHitsBuilder.SetAffiliation (affiliation);
		transactionHitsBuilder.SetRevenue (revenue);

		// Transactions send only dimension 1 and metric 2, the XP.
		transactionHitsBuilder.SetCustomDimension (1, "Yes");
		transactionHitsBuilder.SetCustomMetric (2, Client.ClientManager.client.userData.resources.xpStatus.xp.ToString());
		
		instance.google.LogTransaction (transactionHitsBuilder);
	}
	
	public static void QueuePvPReport(TrackingQueuePvPReport report){
		// Flushing first sends and deletes whatever was saved earlier, so the stored list then
		// holds only this report until the next flush.
		ProcessPvPReportQueue(null);
		pvpReportList.Add(report);
		// Save to playerprefs
		JSONWrapper json = new JSONWrapper();
		json.Put<TrackingQueuePvPReport>("list", pvpReportList);
		PlayerPrefs.SetString("trackingPvPReports", json.ConvertToJSON());
	}
	
	/// <summary>
	/// Loads the saved reports, merges this report into any saved entry with the same id, and sends
	/// each entry as a PvPReport3 item with both levels and the victory and abandon flags as 1 or
	/// 0.
	/// </summary>
	public static void ProcessPvPReportQueue(TrackingQueuePvPReport report){
		JSONWrapper json = new JSONWrapper(PlayerPrefs.GetString("trackingPvPReports"));
		List<TrackingQueuePvPReport> list = new List<TrackingQueuePvPReport>();
		json.Get<TrackingQueuePvPReport>("list", ref list);
		if(report != null){
			foreach(TrackingQueuePvPReport savedReport in list){
				if(savedReport.id == report.id){
					savedReport.Populate(report);
				}
			}
		}
		
		foreach(TrackingQueuePvPReport trackingEvent in list){
			IxveroItem item = new IxveroItem();
			if (GameSettings.instance.definition.GetIxveroItem(ref item, "PvPReport3"))
			{
				item.source = (string)GameSettings.instance.definition.ixveroTestGroupID;
				item.intParamOne = trackingEvent.attackerLevel.ToString();
				item.intParamTwo = trackingEvent.defenderLevel.ToString();
				item.intParamThree = trackingEvent.isVictory ? "1" : "0";
				item.intParamFour = trackingEvent.isAbandoned ? "1" : "0";
				item.host = "interact";
				Ixvero.Track(item);
			}
		}
		// Both the in-memory list and the saved copy are cleared, including entries that had no
		// tracking item defined to send.
		pvpReportList.Clear();
		
		PlayerPrefs.DeleteKey("trackingPvPReports");
	}
	
	/// <summary>
	/// This and the report methods below fill a named tracking item with the test group as source
	/// and host "interact", and send nothing if that item is not defined.
	/// </summary>
	public static void ReportLootStats(int attackerLevel, int defenderLevel, int goldSpent, int goldWon){
		IxveroItem item = new IxveroItem();
		if (GameSettings.instance.definition.GetIxveroItem(ref item, "LootStats2"))
		{
			item.source = (string)GameSettings.instance.definition.ixveroTestGroupID;
			item.intParamOne = attackerLevel.ToString();
			item.intParamTwo = defenderLevel.ToString();
			item.intParamThree = goldSpent.ToString();
			item.intParamFour = goldWon.ToString();
			item.host = "interact";
			Ixvero.Track(item);
		}
	}
	
	public static void ReportPvEWin(int locationId, int attackerLevel){
		IxveroItem item = new IxveroItem();
		if (GameSettings.instance.definition.GetIxveroItem(ref item, "PvEWin"))
		{
			item.source = (string)GameSettings.instance.definition.ixveroTestGroupID;
			item.intParamOne = locationId.ToString();
			item.intParamTwo = attackerLevel.ToString();
			item.host = "interact";
			Ixvero.Track(item);
		}
	}
	
	public static void TrackCrystalSpend(int amount, string description){
		IxveroItem item = new IxveroItem();
		if (GameSettings.instance.definition.GetIxveroItem(ref item, "CrystalSpend"))
		{
			item.source = (string)GameSettings.instance.definition.ixveroTestGroupID;
			item.stringParamOne = description;
			item.intParamOne = amount.ToString();
			item.host = "interact";
			Ixvero.Track(item);
		}
	}
	
	public static void TrackCrystalGain(int amount, string description){
		IxveroItem item = new IxveroItem();
		if (GameSettings.instance.definition.GetIxveroItem(ref item, "CrystalGain"))
		{
			item.source = (string)GameSettings.instance.definition.ixveroTestGroupID;
			item.stringParamOne = description;
			item.intParamOne = amount.ToString();
			item.host = "interact";
			Ixvero.Track(item);
		}

		// Gains are also sent to Unity Analytics under the event name CollectGold, with the amount
		// and description.
		string id = "CollectGold";
		Dictionary<string, System.Object> data = new Dictionary<string, System.Object>();
		data.Add("amount", amount);
		data.Add("info", description);
		TrackUnity(id, data);
	}

	public static void TrackBuyItem(int itemId){
		Debug.Log("TrackBuyItem");
		IxveroItem item = new IxveroItem();
		if (GameSettings.instance.definition.GetIxveroItem(ref item, "BuyItem"))
		{			
			item.source = (string)GameSettings.instance.definition.ixveroTestGroupID;
			Debug.Log("----trackingItem.source:"+item.source);
			item.intParamOne = itemId.ToString();
			item.host = "interact";
			Ixvero.Track(item);
		}
	}
}
