/*
 * Holds game settings, each with a key name and a fallback value, loaded from a JSON string kept
 * in player prefs under "RawSettingsJSON". UpdateJSON(string) stores the string as both the
 * current and default pref value, then the parameterless UpdateJSON rereads it, parses it into the
 * data wrapper and copies video priorities, ping interval and starting crystal into their fields.
 * The Default* fields only get their names and fallbacks here; in this class only pingInterval,
 * startingCrystal and videoProviderPriorities are assigned from parsed data.
 */
using System;
using UnityEngine;
using Ionic.Zlib;

[Serializable]
public class GameSettingsDefinition
{
	/// <summary>
	/// Assigned by ref from the "pingInterval" key in UpdatePartialJSON; 30 is only its
	/// initializer.
	/// </summary>
	public int pingInterval = 30;


	public DefaultFloat timeBetweenAlerts = new DefaultFloat{name = "timeBetweenAlerts", defaultedValue=30};
	public DefaultFloat timeBetweenMatchingAlerts = new DefaultFloat{name = "timeBetweenMatchingAlerts", defaultedValue=900};
	public DefaultInt defaultImpressionAlertCount = new DefaultInt{name = "defaultImpressionAlertCount", defaultedValue=3};
	public DefaultInt defaultAlertMaxCount = new DefaultInt{name = "defaultAlertMaxCount", defaultedValue=1};

	/// <summary>
	/// No defaultedValue is given, so the DefaultBool's own default applies; the same holds for the
	/// other fields declared with only a name.
	/// </summary>
	public DefaultBool alertsEnabled = new DefaultBool{name = "alertsEnabled"};


	public DefaultBool tapJoyEnabled = new DefaultBool {name = "tapJoyEnabled", defaultedValue=true};
	public DefaultBool playHavenEnabled = new DefaultBool {name = "playHavenEnabled", defaultedValue=true};
	public DefaultBool FAADEnabled = new DefaultBool {name = "FAADEnabled", defaultedValue=true};
	public DefaultBool urbanAirshipEnabled = new DefaultBool {name = "urbanAirshipEnabled", defaultedValue=true};

	/// <summary>
	/// Together with moreGamesType this forms moreGamesAction; the default type "external" matches
	/// the GameManager case that opens the payload as a URL.
	/// </summary>
	public DefaultString moreGamesURL = new DefaultString {name = "moreGamesURL", defaultedValue="itms-apps://itunes.com/apps/examplestudio"};
	public DefaultString moreGamesType = new DefaultString {name = "moreGamesType", defaultedValue="external"};

	/// <summary>
	/// Filled from the "videoPriorities" key, whose name differs from this field's.
	/// </summary>
	public JSONWrapper videoProviderPriorities = new JSONWrapper();

	public DefaultString currentNews = new DefaultString {name = "currentNews", defaultedValue=String.Empty};

	public DefaultBool showFeaturedTapjoyPopup = new DefaultBool {name = "showFeaturedTapjoyPopup", defaultedValue=true};

	public DefaultBool chartboostEnabled = new DefaultBool {name = "chartboostEnabled", defaultedValue=true};
	public DefaultBool flurryEnabled = new DefaultBool {name = "flurryEnabled", defaultedValue=true};
	public DefaultBool vungleEnabled = new DefaultBool {name = "vungleEnabled", defaultedValue=true};
	public DefaultBool adColonyEnabled = new DefaultBool {name = "adColonyEnabled", defaultedValue=true};

	/// <summary>
	/// Starts at 0 and is assigned only from the "startingCrystal" key.
	/// </summary>
	public int startingCrystal;

	public DefaultBool usePurchaseValidationExternal = new DefaultBool {name = "usePurchaseValidationExternal"};
	public DefaultBool usePurchaseValidationLocalDuplication = new DefaultBool {name = "usePurchaseValidationLocalDuplication"};

	public DefaultString crashLogURL = new DefaultString {name = "crashLogURL", defaultedValue="http://crashlog.example/mobile/crash/log_crash.php"};

	/// <summary>
	/// Replaced on each parameterless UpdateJSON and exposed read-only through data.
	/// </summary>
	private JSONWrapper _data = new JSONWrapper();

	public DefaultBool goodTrackingEnabled = new DefaultBool {name = "goodTrackingEnabled"};

	public DefaultBool ixveroEnabled = new DefaultBool {name = "ixveroEnabled"};

	/// <summary>
	/// Its name string differs from the field name; all three ixvero IDs fall back to -1.
	/// </summary>
	public DefaultInt ixveroTestGroupID = new DefaultInt {name = "dallenex_testgroup_id", defaultedValue = -1};
	public DefaultInt ixveroCampaignID = new DefaultInt {name = "ixveroCampaignID", defaultedValue = -1};
	public DefaultInt ixveroViewInteractionID = new DefaultInt {name = "ixveroViewInteractionID", defaultedValue = -1};

	/// <summary>
	/// Holds the last string given to UpdateJSON(string) and is passed as the pref's default value.
	/// </summary>
	[HideInInspector]
	public string editorRaw;


	/// <summary>
	/// Recreated on every UpdateJSON call rather than reused.
	/// </summary>
	private DefaultedPlayerPrefString raw;



	/// <summary>
	/// Reached only after a non-empty stored string has been parsed.
	/// </summary>
	void UpdatePartialJSON()
	{
		_data.Get("pingInterval", ref pingInterval);
		_data.Get("startingCrystal", ref startingCrystal);
	}

	public RemoteAction moreGamesAction
	{
		get
		{
			// A new action is built on each get; both Default strings convert implicitly to string
			// here.
			RemoteAction action = new RemoteAction{type=moreGamesType, payload=moreGamesURL};
			return action;
		}
	}

	public JSONWrapper data
	{
		get
		{
			return _data;
		}
	}



	public virtual void UpdateJSON(string jsonString)
	{
		// Set first so the new pref object is created with jsonString as its default; current and
		// default are then both overwritten with it.
		editorRaw = jsonString;

		raw = new DefaultedPlayerPrefString("RawSettingsJSON", editorRaw);
		raw.current = jsonString;
		raw.defaultValue = jsonString;

		// Rereads the just-stored string through the parameterless overload.
		UpdateJSON();
	}

	public void UpdateJSON()
	{
		raw = new DefaultedPlayerPrefString("RawSettingsJSON", editorRaw);
		// Starts from an empty settings object so data is valid even when nothing is stored.
		_data = new JSONWrapper("{\"settings\":{}}");

		// A null or empty stored string returns here, leaving data empty and every field at its
		// prior value.
		if(String.IsNullOrEmpty(raw.current))
		{
			return;
		}

		// The pref converts implicitly to its string before parsing.
		string decoded = raw;
		_data = new JSONWrapper(decoded);
		
		_data.Get("videoPriorities", ref videoProviderPriorities);
		
		UpdatePartialJSON();
	}
}
