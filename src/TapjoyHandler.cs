/*
 * Exposes static events for currency and video notifications, plus a single component that Init
 * creates on demand. The ad queries here return false. OnCurrencyEarned forwards an earned amount
 * to onCurrencyEarnedEvent subscribers.
 */
using UnityEngine;
using System.Collections;

public class TapjoyHandler : StaticScript {

	public delegate void TapjoyCurrencyEarnedEvent(string currencyID, int amount);
	public static event TapjoyCurrencyEarnedEvent onCurrencyEarnedEvent;
	public static event System.Action onVideoAvailable;
	public static event System.Action onVideoNotAvailable;
	public static event System.Action onVideoStarted;
	public static event System.Action onVideoFinished;

	static private bool hasTriggeredInitialCheck = false;
	int spendAmount = 0;

	string userId {
		get {
			// Read from GameSettings on each access.
			return GameSettings.instance.userId;
		}
	}

	public static TapjoyHandler instance = null;
	
	public static void Init(){
		// Only the first call creates the "TapjoyHandler" object; later calls keep the existing
		// instance.
		if(TapjoyHandler.instance == null) {
			TapjoyHandler.instance = new GameObject("TapjoyHandler").AddComponent<TapjoyHandler>();
		}
	}

	public static bool GetFullScreenAd() {
		return false;
	}

	public static bool GetFullScreenAdWithCurrencyID(string currencyID) {
		return false;
	}

	public static bool ShowFullScreenAd() {
		return false;
	}

	public static void ShowOffersWithCurrencyID(string id, bool something) {
	}

	public static void ActionComplete(string id) {
	}

	public static void TriggerInitialCheck() {
	}

	void OnApplicationPause(bool isPause) {
	}

	public void CheckForCurrency(float delay) {
	}

	IEnumerator CheckForCurrencyServer(float delay) {
		yield break;
	}

	private void OnCurrencyEarned(string currencyID, int amount) {
		// Skipped when there are no subscribers.
		if(onCurrencyEarnedEvent != null)
			onCurrencyEarnedEvent(currencyID, amount);
	}
}
