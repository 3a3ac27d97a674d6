/*
 * Sends campaign tracking hits as HTTP GET requests built from GoodTrackingItem fields and the
 * current session and client ids. Init creates one GoodTrackingIO object, which hosts the
 * coroutines and sends the configured item at once. Track validates the item, checks connectivity
 * and the settings flag, and then starts AsyncTrack on that object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoodTracking {

	private static GoodTrackingIO io = null;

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
	
	public static void Init()
	{
		if(io == null)
		{
			io = new GameObject("GoodTrackingIO").AddComponent<GoodTrackingIO>();
			// io is already assigned here, so the Track call that OnFocus makes reaches Init again
			// without creating a second object.
			io.OnFocus();
		}
	}
	
	public static void Track(GoodTrackingItem item)
	{
		Init();
		
		if(!item.IsValid())
		{
			return;
		}
		
		if(Application.internetReachability != NetworkReachability.NotReachable && GameSettings.instance.definition.goodTrackingEnabled)
		{
			io.StartCoroutine(AsyncTrack(item));
		}
	}
	
	private static IEnumerator AsyncTrack(GoodTrackingItem item)
	{
			
		string url = (item.url == string.Empty ? "http://stats.tracking.example/log.txt" : item.url) +
				"?ca=" + item.campaignID +
				"&in=" + item.interactionID +
				"&us=" + userID +
				"&se=" + sessionID +
				"&px1=" + WWW.EscapeURL(ReflectiveStrings.GetValue(item.intParamOne)).Replace("+", "%20") +
				"&px2=" + WWW.EscapeURL(ReflectiveStrings.GetValue(item.intParamTwo)).Replace("+", "%20") +
				"&px3=" + WWW.EscapeURL(ReflectiveStrings.GetValue(item.intParamThree)).Replace("+", "%20") +
				"&px4=" + WWW.EscapeURL(ReflectiveStrings.GetValue(item.intParamFour)).Replace("+", "%20") +
				"&px5=" + WWW.EscapeURL(ReflectiveStrings.GetValue(item.intParamFive)).Replace("+", "%20");

		WWW www = new WWW(url);
		
		yield return www;
	}
}
