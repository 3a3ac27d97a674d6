/*
 * Loads remote settings for the current game into definition and tells listeners through
 * gameSettingsUpdated. A refresh runs at Start and on each new session, posting the additional
 * properties and the auth key. A 10-second timeout coroutine raises the update if the request is
 * slow. When the request fails, times out or there is no network, OnSettingsUpdated still runs
 * with the data already held; it reapplies JSON, saves PlayerPrefs and raises the event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameSettings : StaticScript {

	public static GameSettings instance;

	/// <summary>
	/// 	Compile-time constants.
	/// </summary>
	public BuildPack buildSettings;

	/// <summary>
	/// 	Contains *local* data from data tied to current project key.
	/// </summary>
	public GameSettingsDefinition definition;
	
	private bool isLoadingSettings;
	private bool hasLoaded;
	
	public bool useDebugSettings = true;
	
	public string apiLocation = "https://settings.example/";
	
	/// <summary>
	/// Set at creation, so secondsSinceLastUpdate counts from startup until the first successful
	/// load.
	/// </summary>
	private DateTime lastUpdate = DateTime.Now;
	
	/// <summary>
	/// Any additional properties you want to send with the settings request.
	/// </summary>
	public static readonly Dictionary< string, string > additionalProperties = new Dictionary< string, string >();

	public static event System.Action gameSettingsUpdated;
	
	public double secondsSinceLastUpdate {
		get { return ( DateTime.Now - lastUpdate ).TotalSeconds; }
	}
	
	public string userId = string.Empty;
	
	public static void Init() {
		if ( instance == null ) {
			// Instantiates the Resources prefab only while playing; otherwise the prefab asset's
			// own component is returned.
			instance = ResourceScriptManager.GetInstance< GameSettings >( Application.isPlaying );
		}
	}
	
	private string CreateUserId() {
		userId = PlayerPrefs.GetString( "userId", string.Empty );
		
		// A 64-letter random id is made once and kept in PlayerPrefs, so later runs reuse it.
		if ( userId == string.Empty ) {
			// Generate unique user id
			int count = 64;
			userId = string.Empty;
			for ( int i = 0; i < count; i ++ ) {
				int c = 0;
				
				if ( UnityEngine.Random.Range(0, 2 ) == 0 ) {
					c = UnityEngine.Random.Range( 65, 90 );
				} else {
					c = UnityEngine.Random.Range( 97, 122 );
				}
				userId += Convert.ToChar( c );
			}
			
			PlayerPrefs.SetString( "userId", userId );
		}
		
		return userId;
	}
	
	public void SetBuildSettings( BuildPack sett ) {
		buildSettings = sett;
	}
	
	public BuildPack GetBuildSettings() {
		return buildSettings;
	}
	
	protected override void Awake() {
		base.Awake();
		
		this.definition.UpdateJSON();

		name = "GameSettings";
	}
	
	private void Start() {
		CreateUserId();
		
		RefreshGameSettings();
	}
	
	private void OnView() {
		RefreshGameSettings();
	}
	
	private void OnSettingsUpdated() {
		this.definition.UpdateJSON();
		
		PlayerPrefs.Save();
		
		if ( gameSettingsUpdated != null ) {
			gameSettingsUpdated();
		}
	}
	
	public void RefreshGameSettings() {
		// Offline, the update event still fires with the current data, so listeners run either
		// way.
		if ( Application.internetReachability != NetworkReachability.NotReachable ) {
			StartCoroutine( LoadGameSettings() );
		} else {
			OnSettingsUpdated();
		}
	}
	
	private IEnumerator TimeoutLoading() {
		int count = 0;
		
		// Ten one-second waits give about 10 seconds before the fallback update.
		while ( count < 10 ) {
			yield return new WaitForSeconds( 1f );
			
			count ++;
		}
		
		OnSettingsUpdated();
		hasLoaded = true;
		
	}
	
	private IEnumerator LoadGameSettings() {
		// A request started while another is running is dropped.
		if ( false == isLoadingSettings ) {
			
			isLoadingSettings = true;
	
			WWWForm form = new WWWForm();
			
			var authForm = new AuthWWWForm( form );
			
			//Add any additional properties from other systems to the query
			foreach ( var prop in additionalProperties ) {
				authForm.Add( prop.Key, prop.Value );
			}
			
			authForm.AddAuthKey( instance.buildSettings.projectKey );
	
			WWW www = new WWW( this.apiLocation + GetBuildSettings().gameName, form );

			hasLoaded = false;
			
			// Started by name so that StopCoroutine by the same name can end it.
			StartCoroutine( "TimeoutLoading" );
			
			yield return www;
			
			// If the timeout already fired, the late response is discarded and no second update
			// event is sent.
			if ( hasLoaded ) {
				//Must have timed out
				isLoadingSettings = false;
				yield break;
			}
	
			hasLoaded = true;
			
			StopCoroutine( "TimeoutLoading" );
	
			try {
				if ( www.error == null ) {
					// Only a body that decodes to a JSON object replaces the settings; errors and
					// bad JSON keep the old data but still raise the update.
					var result = ( MiniJSON.jsonDecode( www.text ) as IDictionary );
	
					if ( MiniJSON.lastDecodeSuccessful() && result != null ) {
						this.definition.UpdateJSON( www.text );
						lastUpdate = DateTime.Now;
					}
				}
			} catch ( Exception e ) {
				
			}
			this.OnSettingsUpdated();
	
			isLoadingSettings = false;

		}
			
	}
	
	private void OnEnable () {
		SessionHandler.Init();
		
		SessionHandler.onNewSession += OnView;
	}
	
	private void OnDisable () {
		SessionHandler.onNewSession -= OnView;
	}
}
