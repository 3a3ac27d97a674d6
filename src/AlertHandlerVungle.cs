/*
 * Closes the alert first, then forwards the alert's type to RemoteActionManager as a new
 * RemoteAction.
 */
using UnityEngine;

public class AlertHandlerVungle : IAlertHandler {

	#region IAlertHandler implementation
	public void HandleAlert (AlertDefinition definition)
	{
		Alerts.CloseAlert (definition, string.Empty);

		RemoteActionManager.HandleRemoteAction(new RemoteAction(){
			type = definition.type,
		});
	}
	#endregion
}
