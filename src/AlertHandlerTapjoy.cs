/*
 * Closes the alert with an empty string and then raises a remote action carrying the alert's type.
 */
using UnityEngine;

public class AlertHandlerTapjoy : IAlertHandler
{
	#region IAlertHander implementation
	public void HandleAlert (AlertDefinition definition)
	{
		Alerts.CloseAlert(definition, string.Empty);
		RemoteActionManager.HandleRemoteAction(new RemoteAction{type = definition.type});
	}
	#endregion
}
