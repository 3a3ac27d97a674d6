/*
 * Chooses and shows at most one alert at a time from an alert group, then handles the player's
 * button choice. TryTriggerAlert filters the group's valid alerts by per-alert cooldown, trigger
 * count and session age. It keeps those with the lowest priority value, picks one at random and
 * hands it to the handler registered for its type. A global cooldown persisted in PlayerPrefs and
 * the static currentAlert block new alerts; CloseAlert clears currentAlert. Trigger counts persist
 * in PlayerPrefs, but per-alert trigger times are held only in memory.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Alerts {
	public delegate void onAlertInteraction( AlertDefinition alert, AlertButton response );
	public static event onAlertInteraction OnAlertInteraction;
	
	private static Dictionary< string, DateTime > lastAlertTimes = new Dictionary< string, DateTime >();
	/// <summary>
	/// Stored as DateTime.ToBinary text; with nothing stored it reads as 90 days ago, so a fresh
	/// install passes any cooldown shorter than that.
	/// </summary>
	private static DateTime lastAlertTime {
		get {
			return DateTime.FromBinary( long.Parse( PlayerPrefs.GetString( "Alerts_LastAlertTime", ( DateTime.Now - TimeSpan.FromDays( 90 ) ).ToBinary().ToString() ) ) );
		}
		set {
			PlayerPrefs.SetString( "Alerts_LastAlertTime", value.ToBinary().ToString() );
		}
	}
	/// <summary>
	/// Non-null while an alert is shown; CanTriggerAlerts refuses new alerts until CloseAlert
	/// resets it.
	/// </summary>
	private static AlertDefinition currentAlert = null;

	private static readonly Dictionary< string, IAlertHandler > handlers = new Dictionary< string, IAlertHandler >();
	
	private static bool inited = false;

	/// <summary>
	/// Keys are stored lowercased and a repeated type replaces the earlier handler; TryTriggerAlert
	/// looks up alert.type unchanged, so only a lowercase type finds a handler.
	/// </summary>
	public static void AddHandler( string type, IAlertHandler handler ) {
		type = type.ToLower();
		if ( handlers.ContainsKey( type ) ) {
			handlers[ type ] = handler;
		} else {
			handlers.Add( type, handler );
		}
	}
	
	public static bool CanTriggerAlerts() {
		
		if ( GameSettings.instance.definition.alertsEnabled == false ) {
			return false;
		}
		
		if ( currentAlert != null ) {
			return false;
		}
		
		// Example: timeBetweenAlerts of 300 with the last alert 120 seconds ago gives 120 < 300,
		// so nothing is shown.
		if ( ( DateTime.Now - lastAlertTime ).TotalSeconds < GameSettings.instance.definition.timeBetweenAlerts ) {
			return false;
		}
		
		return true;
	}
	
	public static void Init() {
		if ( inited ) {
			return;
		}
		
		inited = true;
		
		AddHandler( "BlueBox", new AlertHandlerDefaultAndroid() );
		AddHandler( "void", new AlertHandlerDefaultVoid() );
		
		new GameObject( "DefaultURLRemoteActionHandler" ).AddComponent< DefaultURLRemoteActionHandler>();
	}
	
	public static bool TryTriggerAlert( AlertGroupDefinition definition ) {
		Init();
		
		//Call for all active criteria
		definition.Call();
		
		if ( definition.IsValid() == false ) {
			return false;
		}
		
		if ( CanTriggerAlerts() == false ) {
			return false;
		}
		
		List< AlertDefinition > alerts = definition.GetValidAlerts();
		
		if ( alerts.Count == 0 ) {
			return false;
		}
		
		List< AlertDefinition > alertsToTrigger = new List< AlertDefinition >();
		
		AlertDefinition current = alerts[ 0 ];
		
		while ( current != null ) {
			// An alert qualifies when enabled, past its own cooldown (a never-triggered alert
			// counts as double.MaxValue seconds), shown fewer than count times, and, after its
			// first showing, only once the session is at least timeSinceOpen old.
			if ( current.enabled && 
				TimeSinceAlertTriggered( current ) >= current.timeBetween && 
				TriggeredCounter( current ) < current.count && 
				( TriggeredCounter( current ) <= 0 || SessionHandler.sessionAge >= current.timeSinceOpen ) ) {
					alertsToTrigger.Add( current );
			}
			
			alerts.RemoveAt( 0 );
			
			current = alerts.Count > 0 ? alerts[ 0 ] : null;
		}
		
		// Lower values win; example: priorities 2, 1, 1 keep the two alerts with priority 1 and
		// one is picked at random.
		int lowestPriorityValue = int.MaxValue;
		
		foreach ( AlertDefinition alert in alertsToTrigger ) {
			lowestPriorityValue = alert.priority < lowestPriorityValue ? alert.priority : lowestPriorityValue;
		}
		
		List< AlertDefinition > priorityAlerts = new List< AlertDefinition >();
		
		foreach ( AlertDefinition alert in alertsToTrigger ) {
			if ( lowestPriorityValue == alert.priority ) {
				priorityAlerts.Add( alert );
			}
		}
		
		if ( priorityAlerts.Count > 0 ) {
			
			AlertDefinition alert = priorityAlerts[ UnityEngine.Random.Range( 0, priorityAlerts.Count ) ];
			
			// With no handler for the type, nothing is shown or recorded, yet true is still
			// returned.
			IAlertHandler handler = handlers.ContainsKey( alert.type ) ? handlers[ alert.type ] : null;
			
			if ( handler != null ) {
				lastAlertTime = DateTime.Now;
				
				// Must be set before HandleAlert, because the void handler calls CloseAlert
				// straight away and CloseAlert acts only on the current alert.
				currentAlert = alert;
				
				SetTimeSinceAlertTriggered( currentAlert );
				IncrementTriggeredCounter( currentAlert );
				
				//Track
				Ixvero.Track( currentAlert.impressionTracking );
				
				handler.HandleAlert( currentAlert );
			}
			
			return true;
		}
		
        return false;
	}
	
	/// <summary>
	/// Acts only for the alert currently shown; the first button with matching text gets the event,
	/// tracking and its valid remote actions, and currentAlert is cleared even when no button
	/// matches.
	/// </summary>
	public static void CloseAlert( AlertDefinition alert, string selectionText ) {
		if ( currentAlert != null && currentAlert == alert ) {
			
			foreach ( AlertButton button  in currentAlert.buttons ) {
				if ( selectionText == button.text ) {
					
					if ( OnAlertInteraction != null ) {
						OnAlertInteraction( currentAlert, button );
					}
					
					// A count of int.MaxValue fails the count check in TryTriggerAlert, so this
					// alert never qualifies again.
					if ( button.voidAlert ) {
						SetTriggeredCounter( currentAlert, int.MaxValue );
					}
					
					Ixvero.Track( button.tracking );
					foreach ( RemoteAction action in button.actions ) {
						if ( action.IsValid() ) {
							RemoteActionManager.HandleRemoteAction( action );
						}
					}
					break;
				}
			}
			
			
			currentAlert = null;
		}
	}
	
	private static double TimeSinceAlertTriggered( AlertDefinition definition ) {
		if ( lastAlertTimes.ContainsKey( definition.generatedName ) ) {
			return ( DateTime.Now - lastAlertTimes[ definition.generatedName ] ).TotalSeconds;
		}else {
			return double.MaxValue;	
		}
	}
	
	private static void SetTimeSinceAlertTriggered( AlertDefinition definition ) {
		lastAlertTimes[ definition.generatedName ] = DateTime.Now;
	}
	
	/// <summary>
	/// Persisted per generatedName, so alerts sharing a generatedName share one count.
	/// </summary>
	public static int TriggeredCounter( AlertDefinition definition ) {
		return PlayerPrefs.GetInt( "AlertTriggeredCount_" + definition.generatedName, 0 );
	}
	
	public static void IncrementTriggeredCounter( AlertDefinition definition ) {
		PlayerPrefs.SetInt( "AlertTriggeredCount_" + definition.generatedName, TriggeredCounter( definition ) + 1 );
	}
	
	public static void SetTriggeredCounter( AlertDefinition definition, int amount ) {
		PlayerPrefs.SetInt( "AlertTriggeredCount_" + definition.generatedName, amount );
	}
}
