/*
 * Sends Ixvero interaction hits as HTTP GET requests. Init creates a single IxveroIO object, which
 * hosts the coroutines and immediately tracks the "newSession" definition. FindAndTrack looks a
 * definition up by name in the settings. Track validates an item, checks connectivity and the
 * ixveroEnabled flag, and then runs AsyncTrack on that object. The shape of the request depends on
 * whether the item has a host.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Ixvero {

	private static IxveroIO io = null;

	public static string sessionID
	{
		get{
			return SessionHandler.sessionId;
		}
	}
	
	public static string userID
	{
		get
		{
			return SessionHandler.clientId;
		}
	}

	/// <summary>
	/// A persistent counter kept in PlayerPrefs, so it survives restarts; only the no-host request
	/// advances it.
	/// </summary>
	private static int interactionCount
	{
		get
		{
			return PlayerPrefs.GetInt("Ixvero_interactionCount", 0);
		}
		set
		{
			PlayerPrefs.SetInt("Ixvero_interactionCount", value);
		}
	}

	public static void Init()
	{
		if(io == null)
		{
			io = new GameObject("IxveroIO").AddComponent<IxveroIO>();
			// io is assigned before this call, so the nested FindAndTrack and Track calls reach
			// Init with io set, and no second object is made.
			io.OnFocus();
		}
	}
	
	public static void FindAndTrack(string definitionName)
	{
		IxveroItem definition = new IxveroItem();

		if(GameSettings.instance.definition.GetIxveroItem(ref definition, definitionName))
		{
			Track(definition);
		}
	}

	public static string GetReferrer()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			// Only on Android does this call a static Java method for the referrer; every other
			// platform reports "Unknown".
			using (AndroidJavaClass obj = new AndroidJavaClass ("com.renrorel.tracking.Tracking")) {
				return obj.CallStatic<string>("GetReferrer");
			}
		}

		return "Unknown";
	}
	
	public static void Track(IxveroItem item)
	{
		Init();
		
		if(!item.IsValid())
		{
			return;
		}
		
		if(Application.internetReachability != NetworkReachability.NotReachable && GameSettings.instance.definition.ixveroEnabled)
		{
			io.StartCoroutine(AsyncTrack(item));
		}
	}
	
	private static IEnumerator AsyncTrack(IxveroItem item)
	{
		// Without a host, every text and int parameter goes through ReflectiveStrings
		// substitution, the so parameter is 0, px10 carries the interaction counter and r carries
		// the referrer. With a host, the raw field values are sent, source fills so, intParamFive
		// fills px10, r is empty and h is the host.
		if(item.host == string.Empty)
		{
			// EscapeURL encodes spaces as '+', which each Replace rewrites as %20. The counter is
			// post-incremented: with 4 stored, the request sends 4 and 5 is written back.
			string url = (item.url == string.Empty ? "http://tracking.example/raw/plot.txt" : item.url) +
					"?ca=" + item.campaignID +
					"&in=" + item.interactionID +
					"&us=" + userID +
					"&se=" + sessionID +
					"&so=" + 0 +
					"&px1=" + WWW.EscapeURL(ReflectiveStrings.GetValue(item.stringParamOne)).Replace("+", "%20") +
					"&px2=" + WWW.EscapeURL(ReflectiveStrings.GetValue(item.stringParamTwo)).Replace("+", "%20") +
					"&px3=" + WWW.EscapeURL(ReflectiveStrings.GetValue(item.stringParamThree)).Replace("+", "%20") +
					"&px4=" + WWW.EscapeURL(ReflectiveStrings.GetValue(item.stringParamFour)).Replace("+", "%20") +
					"&px5=" + WWW.EscapeURL(ReflectiveStrings.GetValue(item.stringParamFive)).Replace("+", "%20") +
					"&px6=" + WWW.EscapeURL(ReflectiveStrings.GetValue(item.intParamOne)).Replace("+", "%20") +
					"&px7=" + WWW.EscapeURL(ReflectiveStrings.GetValue(item.intParamTwo)).Replace("+", "%20") +
					"&px8=" + WWW.EscapeURL(ReflectiveStrings.GetValue(item.intParamThree)).Replace("+", "%20") +
					"&px9=" + WWW.EscapeURL(ReflectiveStrings.GetValue(item.intParamFour)).Replace("+", "%20") +
					"&px10=" + interactionCount++.ToString() + 
					"&r=" + WWW.EscapeURL(GetReferrer()) + 
					"&h=";
	
			WWW www = new WWW(url);
			
			yield return www;
		}
		else
		{
			string url = (item.url == string.Empty ? "http://tracking.example/raw/plot.txt" : item.url) +
					"?ca=" + item.campaignID +
					"&in=" + item.interactionID +
					"&us=" + userID +
					"&se=" + sessionID +
					"&so=" + WWW.EscapeURL(item.source).Replace("+", "%20") +
					"&px1=" + WWW.EscapeURL(item.stringParamOne).Replace("+", "%20") +
					"&px2=" + WWW.EscapeURL(item.stringParamTwo).Replace("+", "%20") +
					"&px3=" + WWW.EscapeURL(item.stringParamThree).Replace("+", "%20") +
					"&px4=" + WWW.EscapeURL(item.stringParamFour).Replace("+", "%20") +
					"&px5=" + WWW.EscapeURL(item.stringParamFive).Replace("+", "%20") +
					"&px6=" + WWW.EscapeURL(item.intParamOne).Replace("+", "%20") +
					"&px7=" + WWW.EscapeURL(item.intParamTwo).Replace("+", "%20") +
					"&px8=" + WWW.EscapeURL(item.intParamThree).Replace("+", "%20") +
					"&px9=" + WWW.EscapeURL(item.intParamFour).Replace("+", "%20") +
					"&px10=" + WWW.EscapeURL(item.intParamFive).Replace("+", "%20") +
					"&r=" + 
					"&h=" + item.host;
	
			WWW www = new WWW(url);
			
			yield return www;
		}
	}
}
