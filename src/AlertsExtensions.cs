/*
 * Finds the alert group with the given name in the settings' "alerts" list; with a missing list or
 * no match it returns false and leaves definition unchanged.
 */
using System.Collections.Generic;

public static class GameSettingsDefinitionAlertExtension {
	public static bool GetAlert( this GameSettingsDefinition settings, ref AlertGroupDefinition definition, string name ) {
		List< AlertGroupDefinition > alerts = new List< AlertGroupDefinition >();
		
		if ( false == settings.data.Get< AlertGroupDefinition >( "alerts", ref alerts ) ) {
			return false;
		}
		
		foreach ( AlertGroupDefinition alert in alerts ) {
			if ( alert.name == name ) {
				definition = alert;
				return true;
			}
		}
		
		return false;
	}
}
