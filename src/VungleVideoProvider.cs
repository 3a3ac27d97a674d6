/*
 * Vungle video provider. Its priority comes from the "vungle" settings entry. CheckInventory asks
 * VungleHandler synchronously and adds itself to VideoInventory when a video is ready. Play shows
 * an incentivized ad with the name, currency and reward.
 */
using UnityEngine;


public class VungleVideoProvider : VideoProvider
{
	public string name;
	public string currency;
	public int reward;

	public VungleVideoProvider()
	{
		GameSettings.instance.definition.videoProviderPriorities.Get("vungle", ref priority);
	}

	public override void CheckInventory(bool isFire)
	{
		if ((bool)GameSettings.instance.definition.vungleEnabled)
		{
			bool isAvailable = VungleHandler.CheckIfAdIsAvailable();
			VideoInventory.debugStr += "\nVungle.CheckInventory - isAvailable:" + isAvailable;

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
		return VungleHandler.DisplayIncentivizedAd(false, name, currency, reward);
	}

}
