/*
 * Keeps identifiers for tracking. It holds a cached device id, ids read through a Java plugin on
 * Android only, and client and session ids stored in PlayerPrefs and created on first read. Init
 * creates the single component, which StaticScript places under a container that outlives scene
 * loads. When the app resumes after more than MIN_TIME seconds paused, it makes a new session id
 * and fires onNewSession.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class SessionHandler : StaticScript {

	/// <summary>
	/// In seconds.
	/// </summary>
	public const double MIN_TIME = 180d;

	private static SessionHandler instance = null;
	
	public static event Action onNewSession;

	private static string duid = null;
	public static string GetDeviceIdentifier()
	{
		// Cached after the first read.
		if(!string.IsNullOrEmpty(duid))
			return duid;

		duid = SystemInfo.deviceUniqueIdentifier;
		return duid;
	}

	public static string androidDeviceId 
	{
		get {
			// Only Android calls the plugin; every other platform gets null.
			if(Application.platform == RuntimePlatform.Android)
			{
				using (AndroidJavaClass plugin = new AndroidJavaClass("com.renrorel.tracking.Tracking"))
				{
					return plugin.CallStatic<string>("GetIMEI");
				}
			}
			return null;
		}
	}
	
	public static string MACAddress {
		get { 
			string retVal = null;
			if(Application.platform == RuntimePlatform.Android)
			{
				using (AndroidJavaClass plugin = new AndroidJavaClass("com.renrorel.tracking.Tracking"))
				{
					retVal = plugin.CallStatic<string>("GetMACAddress");
				}
			}
			
			if (!string.IsNullOrEmpty(retVal))
			{
				// Strips separators and regroups in pairs with colons: "aa-bb-cc-dd-ee-ff" becomes
				// "aa:bb:cc:dd:ee:ff". A trailing odd character is dropped.
				retVal = Regex.Replace(retVal, "[^a-zA-Z0-9]", string.Empty);
				string newVal = string.Empty;
				for (int i=0;i<retVal.Length-1;i=i+2)
				{
					newVal+=(string.IsNullOrEmpty(newVal)?string.Empty:":")+retVal.Substring(i,2);
				}
				retVal = newVal;
			}
			return retVal;
		}
	}
	
	/// <summary>
	/// Set when the type is first used, so sessionAge counts from then until the first pause or new
	/// session.
	/// </summary>
	static DateTime lastPauseTime = DateTime.Now;

	public static string clientId
	{
		get
		{ 
			string key = PlayerPrefs.GetString ("TrackingClient", string.Empty);
			if (string.IsNullOrEmpty (key))
			{
				// Goes through the setter, which saves at once, so later reads return the same
				// key.
				key = clientId = GenerateNewKey (64);
			}
			return key;
		}
		set
		{ 
			PlayerPrefs.SetString ("TrackingClient", value);
			PlayerPrefs.Save ();
		}
	}

 	public static string sessionId
	{
		get 
		{ 
			string key = PlayerPrefs.GetString ("TrackingSession", string.Empty);			
			if (string.IsNullOrEmpty (key))
			{
				key = sessionId = GenerateNewKey (32);
			}
			return key;
		}
		set
		{ 
			PlayerPrefs.SetString ("TrackingSession", value);
			PlayerPrefs.Save ();
		}
	}
	
	public static void Init ()
	{
		if (!instance)
		{
			instance = new GameObject ("SessionHandler").AddComponent<SessionHandler>();
		}
	}

	private static string GenerateNewKey (int length)
	{
		string builder = StringExtensions.MD5 (((SystemInfo.deviceName + Time.time) + UnityEngine.Random.value) + "") 
				+ StringExtensions.MD5 (((DateTime.Now.ToString() + Application.systemLanguage) + UnityEngine.Random.value) + "");
		// Cut to the requested length, or the whole joined string if it is shorter.
		return builder.Substring (0, builder.Length < length ? builder.Length : length);
	}
	
	public static double sessionAge
	{
		get
		{	
			return (DateTime.Now - lastPauseTime).TotalSeconds;	
		}
	}
	
	void OnDestroy ()
	{
		instance = null;
	}
	
	void StartNewSession ()
	{
		lastPauseTime = DateTime.Now;
		// The setter saves the new id to PlayerPrefs.
		sessionId = GenerateNewKey (32);
		if (onNewSession != null)
			onNewSession ();
		PlayerPrefs.Save ();
	}
	
	void OnApplicationPause (bool isPaused)
	{
		if (isPaused)
		{
			lastPauseTime = DateTime.Now;
		} else if (sessionAge > MIN_TIME)
		{
			StartNewSession ();
		}
	}
}
