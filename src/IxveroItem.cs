/*
 * Holds one Ixvero hit, filled from JSON and sent by Ixvero.AsyncTrack. It carries campaign and
 * interaction ids, five text parameters and five int-named string parameters, plus source, host,
 * url and an enabled flag.
 */
using UnityEngine;

[System.Serializable]
public class IxveroItem : IJSONEntity {
	public int campaignID = -1;
	public int interactionID = -1;
	
	public string stringParamOne = string.Empty;
	public string stringParamTwo = string.Empty;
	public string stringParamThree = string.Empty;
	public string stringParamFour = string.Empty;
	public string stringParamFive = string.Empty;
	
	public string intParamOne = "0";
	public string intParamTwo = "0";
	public string intParamThree = "0";
	public string intParamFour = "0";
	public string intParamFive = "0";
	
	public string source = "0";
	public string host = string.Empty;
	
	public string url = string.Empty;
	
	public bool enabled = true;
	
	public bool IsValid()
	{
		// -1 marks a missing id, so Track skips an item that lacks either id or is disabled.
		return campaignID != -1 && interactionID != -1 && enabled;
	}

	public virtual void PopulateFromJSON (JSONWrapper json)
	{
		json.Get("campaignID", ref campaignID);
		json.Get("interactionID", ref interactionID);
		
		json.Get("px1", ref stringParamOne);
		json.Get("px2", ref stringParamTwo);
		json.Get("px3", ref stringParamThree);
		json.Get("px4", ref stringParamFour);
		json.Get("px5", ref stringParamFive);
		
		// JSON keys px6 to px9 fill the first four int parameters. intParamFive and source are not
		// read here, so they keep their defaults or inspector values.
		json.Get("px6", ref intParamOne);
		json.Get("px7", ref intParamTwo);
		json.Get("px8", ref intParamThree);
		json.Get("px9", ref intParamFour);
		
		json.Get("enabled", ref enabled);
		json.Get("url", ref url);
		json.Get("host", ref host);
	}
}
