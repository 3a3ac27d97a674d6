/*
 * Flurry video provider whose availability arrives asynchronously. CheckInventory only asks
 * FlurryHandler; VideoInventory adds this provider when the adAvailableForSpace event fires.
 * isFire is not used here.
 */
using UnityEngine;

public class FlurryVideoProvider : VideoProvider {

	public string videoType;
	public string currency;
	public int reward;

	public FlurryVideoProvider()
	{
		GameSettings.instance.definition.videoProviderPriorities.Get("flurry", ref priority);
	}

	public override void CheckInventory(bool isFire)
	{
		if ((bool)GameSettings.instance.definition.flurryEnabled)
		{
			VideoInventory.debugStr += "\nFlurry.CheckIfAdIsAvailable(" + videoType + ")";
			FlurryHandler.CheckIfAdIsAvailable(videoType);
		}
	}

	internal override bool Play()
	{
		return FlurryHandler.DisplayAd(videoType, currency, reward);
	}

}
