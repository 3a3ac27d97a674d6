/*
 * Holds one GoodTracking hit read from JSON: campaign and interaction ids, five text parameters
 * sent as px1 to px5 after ReflectiveStrings substitution, an optional url and an enabled flag.
 */
using UnityEngine;

[System.Serializable]
public class GoodTrackingItem : IJSONEntity {
	public int campaignID = -1;
	public int interactionID = -1;
	
	public string intParamOne = "0";
	public string intParamTwo = "0";
	public string intParamThree = "0";
	public string intParamFour = "0";
	public string intParamFive = "0";
	
	public string url = string.Empty;
	
	public bool enabled = true;
	
	public bool IsValid()
	{
		// -1 marks an id that was not supplied, so an item missing either id, or a disabled one,
		// is never sent.
		return campaignID != -1 && interactionID != -1 && enabled;
	}

	public virtual void PopulateFromJSON (JSONWrapper json)
	{
		json.Get("campaignID", ref campaignID);
		json.Get("interactionID", ref interactionID);
		
		json.Get("px1", ref intParamOne);
		json.Get("px2", ref intParamTwo);
		json.Get("px3", ref intParamThree);
		json.Get("px4", ref intParamFour);
		json.Get("px5", ref intParamFive);
		
		json.Get("enabled", ref enabled);
		json.Get("url", ref url);
	}
}
