/*
 * Stores the alert definition; alertButtonClicked passes a button's text to Alerts.CloseAlert.
 */
using UnityEngine;

public class AlertHandlerDefaultIOS : IAlertHandler {

	private AlertDefinition alert;

	public void HandleAlert( AlertDefinition definition ) {
		alert = definition;
	}
	
	private void alertButtonClicked( string text ) {
		Alerts.CloseAlert( alert, text );
	}
}
