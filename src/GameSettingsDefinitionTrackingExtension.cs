/*
 * Finds the entry in the settings' "tracking" list whose name matches and assigns it to
 * definition. It returns false, with definition left as passed, when the list can't be read or no
 * entry matches.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameSettingsDefinitionTrackingExtension {
	public static bool GetIxveroItem(this GameSettingsDefinition settings, ref IxveroItem definition, string name)
	{
		List<IxveroItemDefinition> items = new List<IxveroItemDefinition>();
		
		if(!settings.data.Get<IxveroItemDefinition>("tracking", ref items))
		{
			return false;
		}
		
		foreach(IxveroItemDefinition def in items)
		{
			if(def.name == name)
			{
				definition = def;
				return true;
			}
		}
		
		return false;
	}
}
