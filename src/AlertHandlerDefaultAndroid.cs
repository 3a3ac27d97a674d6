/*
 * Shows an alert as a native Android dialog with up to two buttons and passes the pressed button's
 * text to Alerts.CloseAlert, together with the stored definition.
 */
using UnityEngine;

public class AlertHandlerDefaultAndroid : IAlertHandler {

	private AlertDefinition alert;

	public void HandleAlert( AlertDefinition definition ) {
		
		alert = definition;
		// The click callback removes this subscription, so the handler listens only from showing
		// the dialog until the first click.
		EtceteraAndroidManager.alertButtonClickedEvent += alertButtonClicked;

		if ( definition.buttons.Count > 1 ) {
			EtceteraAndroid.showAlert( ReflectiveStrings.GetValue( definition.title ), ReflectiveStrings.GetValue( definition.body ), definition.buttons[ 0 ].text, definition.buttons[ 1 ].text );
		} else {
			EtceteraAndroid.showAlert( ReflectiveStrings.GetValue( definition.title ), ReflectiveStrings.GetValue( definition.body ), definition.buttons[ 0 ].text );
		}
	}
	
	private void alertButtonClicked( string text ) {
		EtceteraAndroidManager.alertButtonClickedEvent -= alertButtonClicked;
		
		Alerts.CloseAlert( alert, text );
	}
}
