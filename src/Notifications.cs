/*
 * Base notification component. Its static constructor creates the single instance as a
 * GCMNotifications on a new GameObject the first time any static member is touched. The device
 * token is kept in a DefaultedPlayerPrefString. Register is virtual and runs on Start and on each
 * new session. When a subclass reports a non-empty token, HandleNewToken saves it, raises
 * OnNewToken and posts it in an authenticated form.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Notifications : StaticScript
{

    public static Notifications instance;

    protected DefaultedPlayerPrefString deviceToken = new DefaultedPlayerPrefString("deviceToken",string.Empty);

    public static string GetToken()
    {
        return instance.deviceToken.current;
    }

    public static event Action<string, string, JSONWrapper> OnNotification;
    public static event Action<string> OnNewToken;

    static Notifications()
    {
        instance = new GameObject().AddComponent<GCMNotifications>();
        
    }

    protected override void Awake()
    {
        base.Awake();

        // Names the GameObject after the concrete type, for example GCMNotifications.
        name = GetType().Name;
	}

    void OnDestroy()
    {
        // The static constructor does not run again, so from here on instance stays null and
        // GetToken cannot reach a token.
        instance = null;
    }

	void OnEnable()
	{
		SessionHandler.onNewSession += Register;
	}

	void OnDisable()
	{
		SessionHandler.onNewSession -= Register;
	}

	void Start()
	{
		Register();
	}

    public virtual void Init()
    { 
			
    }

    protected void RaiseNotificationEvent(string id, string body, JSONWrapper payload)
    {
        if (OnNotification != null)
        {
            OnNotification(id, body, payload);
        }
    }

    protected void HandleNewToken(string token)
    {
        // An empty or null token changes nothing and raises no event.
        if (string.IsNullOrEmpty(token))
        {
			return;
		}

        deviceToken.current = token;

        if (OnNewToken != null)
        {
            OnNewToken(token);
        }

        StartCoroutine(SendToken(token));
    }

    IEnumerator SendToken(string token)
    {
        WWWForm form = new WWWForm();
        AuthWWWForm authForm = new AuthWWWForm(form);
		authForm.Add("token", token);
        // The project key from build settings is added through AuthWWWForm, which writes into the
        // same form that is posted below.
        authForm.AddAuthKey(GameSettings.instance.buildSettings.projectKey);
        
        WWW www = new WWW("http://push.example", form);

        yield return www;
    }

    protected virtual void Register()
    {
    }

}
