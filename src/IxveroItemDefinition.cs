/*
 * An IxveroItem plus the name used to pick it from the settings' tracking list.
 */
using UnityEngine;

public class IxveroItemDefinition : IxveroItem {

	public string name = string.Empty;

	public override void PopulateFromJSON (JSONWrapper json)
	{
		base.PopulateFromJSON (json);
		json.Get("name", ref name);
	}
}
