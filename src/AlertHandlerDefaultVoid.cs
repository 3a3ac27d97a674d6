/*
 * Closes each alert at once, using the text "void" as the chosen button.
 */
using UnityEngine;

public class AlertHandlerDefaultVoid : IAlertHandler {

	public void HandleAlert( AlertDefinition definition ) {
		Alerts.CloseAlert( definition, "void" );
	}
}
