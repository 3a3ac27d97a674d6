/*
 * Provides setting wrappers that fall back to a default value, in two families. The
 * DefaultedPlayerPref classes read and write PlayerPrefs under "GameSettings_" plus their name on
 * every access, with no cached copy. The serializable Default classes are filled in from the
 * inspector, and each conversion looks their name up in GameSettings.instance.definition.data,
 * starting from the inspector default. Implicit conversions let either family stand in directly
 * for its plain value or for its text.
 */
using UnityEngine;

public class DefaultedPlayerPrefBool
{
	public string name;
	public bool defaultValue;

	public DefaultedPlayerPrefBool(string name, bool defaultValue)
	{
		this.name = name;
		this.defaultValue = defaultValue;
	}
	
	public static implicit operator bool(DefaultedPlayerPrefBool d)
	{
		return d.current;
	}

	public static implicit operator string(DefaultedPlayerPrefBool d)
	{
		return d.current.ToString();
	}
	
	public bool current
	{
		// Stored as 1 or 0, and any other stored integer reads as false. With default true and
		// nothing stored, GetInt returns 1, so the result is true.
		get{return PlayerPrefs.GetInt("GameSettings_" + name, defaultValue ? 1 : 0) == 1;}
		set{PlayerPrefs.SetInt("GameSettings_" + name, value ? 1 : 0); }
	}
}
[System.Serializable]
public class DefaultBool
{
	public string name;
	public bool defaultedValue;
	
	public DefaultBool ()
	{

	}
	
	/// <summary>
	/// The value starts at defaultedValue and is passed by ref, so it stays at the default unless
	/// Get writes over it. Every conversion queries the settings again.
	/// </summary>
	public static implicit operator bool(DefaultBool d)
	{
		bool value = d.defaultedValue;
		GameSettings.instance.definition.data.Get(d.name, ref value);
		return value;
	}
	
	/// <summary>
	/// Goes through the bool conversion, so the text, like ToString, reflects the current settings
	/// value.
	/// </summary>
	public static implicit operator string(DefaultBool d)
	{
		return ((bool)d).ToString();
	}
	
	public override string ToString() {
		return (string)this;
	}
}
public class DefaultedPlayerPrefFloat
{
	public string name;
	public float defaultValue;

	public DefaultedPlayerPrefFloat(string name, float defaultValue)
	{
		this.name = name;
		this.defaultValue = defaultValue;
	}
	
	public static implicit operator float(DefaultedPlayerPrefFloat d)
	{
		return d.current;
	}

	public static implicit operator string(DefaultedPlayerPrefFloat d)
	{
		return d.current.ToString();
	}
	
	public float current
	{
		get{return PlayerPrefs.GetFloat("GameSettings_" + name, defaultValue);}
		set{PlayerPrefs.SetFloat("GameSettings_" + name, value); }
	}
}
[System.Serializable]
public class DefaultFloat
{
	public string name;
	public float defaultedValue;

	public DefaultFloat ()
	{
	}
	
	public static implicit operator float(DefaultFloat d)
	{
		float value = d.defaultedValue;
		GameSettings.instance.definition.data.Get(d.name, ref value);
		return value;
	}
	
	public static implicit operator string(DefaultFloat d)
	{
		return ((float)d).ToString();
	}
	
	public override string ToString() {
		return (string)this;
	}
}
public class DefaultedPlayerPrefInt
{
	public string name;
	public int defaultValue;

	public DefaultedPlayerPrefInt(string name, int defaultValue)
	{
		this.name = name;
		this.defaultValue = defaultValue;
	}
	
	/// <summary>
	/// Writes the sum straight to PlayerPrefs and returns the same instance. So pref += 3 stores
	/// the stored-or-default value plus 3, and the variable keeps pointing at this object.
	/// </summary>
	public static DefaultedPlayerPrefInt operator+(DefaultedPlayerPrefInt c1, int c2)
	{
		c1.current += c2;
		return c1;
	}
	
	public static DefaultedPlayerPrefInt operator-(DefaultedPlayerPrefInt c1, int c2)
	{
		c1.current -= c2;
		return c1;
	}
	
	public static implicit operator int(DefaultedPlayerPrefInt d)
	{
		return d.current;
	}

	public static implicit operator string(DefaultedPlayerPrefInt d)
	{
		return d.current.ToString();
	}
	
	public int current
	{
		get{return PlayerPrefs.GetInt("GameSettings_" + name, defaultValue);}
		set{PlayerPrefs.SetInt("GameSettings_" + name, value); }
	}
}
[System.Serializable]
public class DefaultInt
{
	public string name;
	public int defaultedValue;

	public DefaultInt ()
	{
	}
	
	public static implicit operator int(DefaultInt d)
	{
		int value = d.defaultedValue;

		// An empty name returns the inspector default without touching GameSettings. A null name
		// throws here, because Length is read first.
		if(d.name.Length == 0)
		{
			return value;
		}

		GameSettings.instance.definition.data.Get(d.name, ref value);
		return value;
	}
	
	public static implicit operator string(DefaultInt d)
	{
		return ((int)d).ToString();
	}
	
	public override string ToString() {
		return (string)this;
	}
}
public class DefaultedPlayerPrefString
{
	public string name;
	public string defaultValue;

	public DefaultedPlayerPrefString(string name, string defaultValue)
	{
		this.name = name;
		this.defaultValue = defaultValue;
	}
	
	public static implicit operator string(DefaultedPlayerPrefString d)
	{
		return d.current;
	}
	
	public string current
	{
		get{return PlayerPrefs.GetString("GameSettings_" + name, defaultValue);}
		set{PlayerPrefs.SetString("GameSettings_" + name, value); }
	}
}
[System.Serializable]
public class DefaultString
{
	public string name;
	public string defaultedValue;

	public DefaultString ()
	{
	}
	
	public static implicit operator string(DefaultString d)
	{
		string value = d.defaultedValue;
		GameSettings.instance.definition.data.Get(d.name, ref value);
		return value;
	}
}
