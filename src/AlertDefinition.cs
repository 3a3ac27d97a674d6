/*
 * Holds one alert read from JSON: title, body, buttons, tracking, priority and the criteria that
 * decide when it may show. PopulateFromJSON fills the fields and takes defaults from GameSettings
 * when timebetween or count is missing. It builds an ImpressionCriteria when the criteria type is
 * not recognised.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class AlertDefinition : IJSONEntity {

	public string name = string.Empty;
	public int priority = -1;
	public string title = string.Empty;
	public string body = string.Empty;
	public List<AlertButton> buttons = new List<AlertButton>();
	public IxveroItem impressionTracking = new IxveroItem();
	public string version = "1.0";
	public ICriteria criteria;
	public int count = -1; //after the count, it will no longer fire
	public float timeBetween;

	public bool enabled = true;
	
	public string type = "BlueBox";
	public float timeSinceOpen;

	/// <summary>
	/// An alert is invalid if it has no buttons or no criteria object, as happens when the JSON has
	/// no "criteria" key.
	/// </summary>
	public bool IsValid()
	{
		return criteria != null && buttons.Count >= 1;
	}
	
	
	public void PopulateFromJSON(JSONWrapper json)
	{
		json.Get("name", ref name);
		json.Get("priority", ref priority);
		json.Get("title", ref title);
		json.Get("body", ref body);
		json.Get<AlertButton>("buttons", ref buttons);
		json.Get<IxveroItem>("tracking", ref impressionTracking);
		json.Get("version", ref version);
		json.Get("enabled", ref enabled);
		json.Get("type", ref type);

		// Lowercased after reading, so both the default "BlueBox" and any JSON value end up
		// lowercase, e.g. "bluebox".
		type =type.ToLower();
		
		json.Get("timesinceopen", ref timeSinceOpen);
		
		if(!json.Get("timebetween",ref timeBetween)){
			timeBetween = (float)GameSettings.instance.definition.timeBetweenMatchingAlerts;
		}
		
		if(!json.Get("count", ref count)){
			count = GameSettings.instance.definition.defaultAlertMaxCount;
		}
		
		JSONWrapper criteriaJSON = new JSONWrapper();
		if(json.Get("criteria",ref criteriaJSON))
		{
			criteria = Criteria.GetCriteria(criteriaJSON.GetString("type","None"),criteriaJSON);
			
			// Criteria.GetCriteria returned nothing for this type, so an impression count is used
			// instead. Its name comes from generatedName, which is why name and version must be
			// read before this point.
			if(criteria ==null)
			{
				criteria = new ImpressionCriteria
				{
					requiredCount = criteriaJSON.GetInt("count",(int)GameSettings.instance.definition.defaultImpressionAlertCount),
					name = generatedName
				};
			}
		}
				
	}

	#region Helpers
	public string generatedName { get { return name + version; } }
	#endregion
}
