/*
 * Wraps AdColony's V4VC video calls as a VideoProvider. The constructor takes its priority from
 * the "adcolony" settings entry. CheckInventory adds this provider to VideoInventory when the zone
 * reports a video, and Play shows or offers that video.
 */
using UnityEngine;

public class AdColonyVideoProvider : VideoProvider {

	public string zoneId = string.Empty;
	public bool isShowCheck;
	public bool isShowResult;

	public AdColonyVideoProvider()
	{
		GameSettings.instance.definition.videoProviderPriorities.Get("adcolony", ref priority);
	}

	public override void CheckInventory(bool isFire)
	{
		if ((bool)GameSettings.instance.definition.adColonyEnabled)
		{
			bool isAvailable = AdColonyHandler.IsV4VCAvailable(zoneId);
			VideoInventory.debugStr += "\nAdColony.CheckInventory - isAvailable:" + isAvailable;
			if(isAvailable)
			{
				VideoInventory.AddToCurrentInventory(this);
			}

			if(isFire)
			{
				VideoInventory.FireInventoryCheckUpdate();
			}
		}
	}

	internal override bool Play()
	{
		// Availability is checked again at play time, so a video that lapsed since the inventory
		// check returns false without calling either handler method. isShowCheck picks OfferV4VC
		// over ShowV4VC.
		bool result = AdColonyHandler.IsV4VCAvailable(zoneId);
		if (result)
		{
			if(isShowCheck)
			{
				return AdColonyHandler.OfferV4VC(isShowResult, zoneId);
			}
			else
			{
				return AdColonyHandler.ShowV4VC(isShowResult, zoneId);
			}
		}
		return false;
	}
}
