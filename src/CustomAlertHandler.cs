/** CustomAlertHandler
 *  Shows an "Internal" alert in the game's own AlertMenu: its title, body and buttons come from the
 *  definition, and a tapped button closes the alert through Alerts.CloseAlert, which runs its actions.
 */
public class CustomAlertHandler : IAlertHandler {

	/// <summary>
	/// The title, body and buttons come from the definition. A tapped button closes the alert
	/// through Alerts.CloseAlert, which runs its actions.
	/// </summary>
	public void HandleAlert( AlertDefinition definition ) {
		WindowManager2.GetInstance().OpenWindowOverlay<AlertMenu>( new AlertMenuParams { alert = definition } );
	}
}
