/*
 * Tapjoy video provider. CheckInventory requests a full-screen ad for the currency, and
 * VideoInventory adds the provider once TapjoyHandler raises onVideoAvailable; isFire is not used.
 */
using UnityEngine;


public class TapjoyVideoProvider : VideoProvider
{
	public string currency;

	public TapjoyVideoProvider()
	{
		GameSettings.instance.definition.videoProviderPriorities.Get("tapjoy", ref priority);
	}

	public override void CheckInventory (bool isFire)
	{
		if ((bool)GameSettings.instance.definition.tapJoyEnabled)
		{
			TapjoyHandler.GetFullScreenAdWithCurrencyID(currency);
		}		
	}

	internal override bool Play ()
	{
		return TapjoyHandler.ShowFullScreenAd();
	}
}
