/*
 * Keeps a single hidden AdColonyHandler component alive as a static singleton and exposes static
 * video events. As shown, each availability, offer and show query returns false for any zone.
 */
using UnityEngine;
using System;

public class AdColonyHandler : StaticScript
{
	private static AdColonyHandler instance;

	public delegate void VideoEarnedEvent(string currencyID, int amount);
	public static event VideoEarnedEvent onVideoEarnedEvent;
	public static event System.Action onVideoStarted;

	public static event System.Action onVideoFinished;

	public static string debugStr = "DEBUG LOG";

	public static void Init()
	{
		if(instance == null)
		{
			// Only the first Init call creates the GameObject, and later calls keep the existing
			// instance.
			instance = new GameObject().AddComponent<AdColonyHandler>();

		}
	}

	public static bool IsV4VCAvailable(string zoneId)
	{
		return false;
	}

	public static bool OfferV4VC(bool popupResult, string zoneId)
	{
		return false;
	}

	public static bool ShowV4VC(bool popupResult, string zoneId)
	{
		return false;
	}
}
