/*
 * Broadcasts remote actions to onRemoteAction subscribers; null actions are dropped, and with no
 * subscribers the action goes nowhere.
 */
using UnityEngine;

public class RemoteActionManager {
	public delegate void RemoteActionEvent( RemoteAction action );
	
	public static event RemoteActionEvent onRemoteAction;
	
	public static void HandleRemoteAction( RemoteAction action ) {
		if ( action == null ) {
			return;
		}
		
		RaiseRemoteAction( action );
	}
	
	private static void RaiseRemoteAction( RemoteAction action ) {
		if ( onRemoteAction != null ) {
			onRemoteAction( action );
		}
	}
}
