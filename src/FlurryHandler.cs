/*
 * Keeps a static singleton component that records the currency ID and amount of the last display
 * request, and exposes static events for ad availability, ad reception, video completion and
 * earned currency. DisplayAd writes through the static instance, so Init must run first. As shown,
 * DisplayAd returns false, and TestCurrency raises the earned event directly with fixed values.
 */
using UnityEngine;
using System;

public class FlurryHandler : StaticScript 
{
	public delegate void VideoEarnedEvent(string currencyID, int amount);
	public static event VideoEarnedEvent onVideoEarnedEvent;

	public static event System.Action adAvailableForSpace;
	public static event System.Action adNotAvailableForSpace;

	public static event System.Action SpaceDidReceiveAd;
	public static event System.Action SpaceDidFailToReceiveAd;

	public static event System.Action onVideoCompleted;
	
	public static string adSpace = "Video";

	private static FlurryHandler instance;
	private string currentCurrencyID = string.Empty;
	private int currentAmount;

	private bool isShowing = false;

	public static void Init()
	{
		if(instance == null)
		{
			instance = new GameObject().AddComponent<FlurryHandler>();
		}
	}

	public static void DisplayAd(string adSpace)
	{
		// Passes an empty currency ID and a zero amount, and drops the bool result.
		DisplayAd(adSpace, string.Empty, 0);
	}

	public static bool DisplayAd(string adSpace, string currencyID, int amount)
	{
		instance.isShowing = true;
		instance.currentCurrencyID = currencyID;
		instance.currentAmount = amount;
		return false;
	}

	public static void FetchAd(string adSpace)
	{
	}

	public static void CheckIfAdIsAvailable(string adSpace)
	{
	}

	//Test hook.
	public static void TestCurrency()
	{
		if(onVideoEarnedEvent != null)
		{
			onVideoEarnedEvent("Potions", 2);
		}
	}
}
