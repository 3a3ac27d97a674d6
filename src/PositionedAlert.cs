/*
 * Tries its alert group once, delay seconds after it starts updating, and then disables itself.
 * With useJSON, the group is looked up in game settings by name and rebuilt whenever the settings
 * update.
 */
using UnityEngine;

public class PositionedAlert : MonoBehaviour {
	
	[HideInInspector]
	public string name = string.Empty;
	[HideInInspector]
	public float delay = 1;
	[HideInInspector]
	public bool useJSON = true;
	
	public AlertGroupDefinition definition;
	
	private float delayTime;
	
	void Awake() {
		if ( useJSON ) {
			definition = new AlertGroupDefinition();
		}
	}
	
	protected virtual void OnEnable () {
		Alerts.OnAlertInteraction += HandleAlertsOnAlertInteraction;
		
		if ( useJSON ) {
			GameSettings.gameSettingsUpdated += OnSettingsUpdated;
		}
	}
	
	void Start() {
		if ( useJSON ) {
			OnSettingsUpdated();
		}
	}
	
	void Update() {
		
		delayTime += Time.deltaTime;
		
		// delayTime is never reset, so enabling the component again triggers on its next Update.
		if ( delayTime > delay ) {
			CheckAndUpdate();
			enabled = false;
		}
	}

	protected virtual void HandleAlertsOnAlertInteraction (AlertDefinition alert, AlertButton response)
	{
		
	}
	
	protected virtual void OnDisable() {
		Alerts.OnAlertInteraction -= HandleAlertsOnAlertInteraction;
		
		if ( useJSON ) {
			GameSettings.gameSettingsUpdated -= OnSettingsUpdated;
		}
	}
	
	private void CheckAndUpdate() {
		Alerts.TryTriggerAlert( definition );
	}
	
	private void OnSettingsUpdated() {
		// Starts from an empty group, so an unknown name leaves an empty group rather than the
		// previous one.
		definition = new AlertGroupDefinition();
		
		if ( GameSettings.instance.definition.GetAlert( ref definition, name ) ) {
			
		}
		
	}
}
