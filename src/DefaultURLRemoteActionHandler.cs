/*
 * Acts on remote actions while enabled: "web" opens an in-app web view, "external" opens the URL
 * outside the app, and "background" sends an authenticated request and ignores the result. Other
 * types are skipped.
 */
using UnityEngine;

public class DefaultURLRemoteActionHandler : StaticScript {
	private void OnEnable() {
		RemoteActionManager.onRemoteAction += HandleRemoteActionManageronRemoteAction;
	}
	
	private void HandleRemoteActionManageronRemoteAction( RemoteAction action ) {
		if ( action.type == "web" ) {
			EtceteraAndroid.showWebView( action.payload );
		} else if ( action.type == "external" ) {
			Application.OpenURL( action.payload );
		} else if ( action.type == "background" ) {
			AuthWWW www = new AuthWWW( action.payload, GameSettings.instance.buildSettings.projectKey );
			www.Send( ( AuthWWW.Result result ) => {
				
			});
		}
	}
	
	private void OnDisable() {
		RemoteActionManager.onRemoteAction -= HandleRemoteActionManageronRemoteAction;
	}
}
