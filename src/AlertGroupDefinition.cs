/*
 * Groups alert definitions under a name and picks which of them may show. Call forwards to each
 * valid alert's criteria. GetValidAlerts returns the valid alerts whose criteria are met, ordered
 * by priority.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class AlertGroupDefinition : IJSONEntity {

	public string name = string.Empty;
	public List<AlertDefinition> alertDefinitions = new List<AlertDefinition>();

	public void Call()
	{
		foreach(AlertDefinition alertDefinition in alertDefinitions)
		{
			if(alertDefinition.IsValid())
				alertDefinition.criteria.Call();
		}
	}

	public List<AlertDefinition> GetValidAlerts()
	{
		List <AlertDefinition> list = new List<AlertDefinition>();
		foreach(AlertDefinition alertDefinition in alertDefinitions)
		{
			if(alertDefinition.IsValid() && alertDefinition.criteria.IsMet())
			{
				list.Add(alertDefinition);
			}
		}
		if(list.Count > 0)
		{
			// Orders by ascending priority value, so an alert with priority 1 comes before one
			// with priority 3.
			list.Sort((x, y) => x.priority >= y.priority ? 1 : -1);
		}
		return list;
	}

	#region Helpers
	public bool IsValid()
	{
		return name.Length > 0 && alertDefinitions.Count >0;
	}
	#endregion


	public void PopulateFromJSON(JSONWrapper json)
	{
		json.Get("name",ref name);
		json.Get<AlertDefinition>("alertDefinitions", ref alertDefinitions);
	}
}
