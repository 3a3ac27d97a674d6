/*
 * Android subclass of Notifications. Init creates a Java plugin class and calls its Init with the
 * sender ID from build settings, and Register asks that plugin to register. The On* methods take
 * JSON strings. OnRegistered passes the token field to the base class's token handling, and
 * OnMessage only logs its target field.
 */
using UnityEngine;
using System.Text;


public class GCMNotifications : Notifications 
{
	AndroidJavaClass pluginClass;

    public override void Init() 
    {
		base.Init();

        if (Application.platform == RuntimePlatform.Android)
        {
            pluginClass = new AndroidJavaClass("com.renrorel.gcm.GCM");
            pluginClass.CallStatic("Init",GameSettings.instance.buildSettings.GCMSenderId);
        }

	}

	public void OnError(string jsonString)
	{

	}

	public void OnMessage(string jsonString) 
	{
		JSONWrapper json = new JSONWrapper(jsonString);
		string target = json.GetString("target", "-");

		Debug.Log("GCMNotifications - target:" + target);
	}

	public void OnRegistered(string jsonString) 
	{
		JSONWrapper json = new JSONWrapper(jsonString);
		// A missing token becomes an empty string, which HandleNewToken ignores.
		HandleNewToken(json.GetString("token", string.Empty));
	}

	public void OnUnregistered(string jsonString)
	{
		Debug.Log("GCMNotifications.OnUnregistered:" + jsonString);
	}

	protected override void Register ()
	{
		base.Register ();

        // pluginClass stays null until Init runs on Android, so a Register call made before Init
        // skips the plugin.
        if (Application.platform == RuntimePlatform.Android && pluginClass != null)
        {
            pluginClass.CallStatic("Register");
        }
		
	}
}
