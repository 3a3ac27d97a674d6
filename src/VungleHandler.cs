/*
 * Holds a single component created by Init and static video events. The DisplayIncentivizedAd
 * overloads fill in defaults and converge on one form, which records the currency and amount on
 * that instance.
 */
using UnityEngine;

public class VungleHandler : StaticScript {

	public delegate void VideoEarnedEvent(string currencyID, int amount);
	public static event VideoEarnedEvent onVideoEarnedEvent;
	public static event System.Action onVideoStarted;
	public static event System.Action onVideoFinished;

	private string currentCurrencyID = string.Empty;
	private int currentAmount = 0;

	private static VungleHandler instance;

	public static void Init() {
		// Later calls keep the first instance.
		if(instance == null)
			instance = new GameObject().AddComponent<VungleHandler>();
	}

#region Rewarded Video

	public static void DisplayAd() {
	}

	public static void DisplayIncentivizedAd() {
		DisplayIncentivizedAd(false);
	}

	public static void DisplayIncentivizedAd(string name) {
		DisplayIncentivizedAd(false, name);
	}

	public static void DisplayIncentivizedAd(bool showCloseButton) {
		DisplayIncentivizedAd(showCloseButton, "Video");
	}

	public static void DisplayIncentivizedAd(bool showCloseButton, string name) {
		// The defaults are no close button, name "Video", an empty currency ID and amount 0.
		DisplayIncentivizedAd(showCloseButton, name, string.Empty, 0);
	}

	public static bool DisplayIncentivizedAd(bool showCloseButton, string name, string currencyID, int amount) {
		// Requires Init to have run, since instance is dereferenced here; the method returns
		// false.
		instance.currentCurrencyID = currencyID;
		instance.currentAmount = amount;
		return false;
	}
#endregion

	public static bool CheckIfAdIsAvailable () {
		return false;
	}
}
