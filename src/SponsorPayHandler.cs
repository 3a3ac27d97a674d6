/*
 * Creates one SponsorPayHandler on a new GameObject on the first Init call and exposes a static
 * receivedCoins event.
 */
using UnityEngine;
using System;

public class SponsorPayHandler : StaticScript {
	private static SponsorPayHandler instance;

	public static event Action<int> receivedCoins;
	
	public static void Init()
	{
		if(instance == null)
		{
			instance = new GameObject().AddComponent<SponsorPayHandler>();
		}
	}
}
