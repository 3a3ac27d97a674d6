using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The form of a request to the game's servers: every value goes as text, and AddAuthKey signs it.
/// </summary>
public class AuthWWWForm
{
	public WWWForm form { get; private set; }

	private List<string> values = new List<string> ();

	public AuthWWWForm ()
		: this (new WWWForm ())
	{
	}

	public AuthWWWForm (WWWForm form)
	{
		this.form = form;
	}

	/// <summary>
	/// Null becomes "", a bool becomes "1" or "0", and anything else uses the invariant culture, so
	/// 1.5 is "1.5" in every locale.
	/// </summary>
	public void Add (string key, object value)
	{
		string text;
		if (value == null) {
			text = string.Empty;
		} else if (value is IJSONEncodable) {
			text = (value as IJSONEncodable).ConvertToJSON ();
		} else if (value is bool) {
			text = (bool)value ? "1" : "0";
		} else {
			text = System.Convert.ToString (value, CultureInfo.InvariantCulture);
		}
		// values keeps "key=text" in the order added, for the signature.
		values.Add (key + "=" + text);
		form.AddField (key, text);
	}

	/// <summary>
	/// Signs the fields added so far with the project key, so the server can tell the request is the game's.
	/// </summary>
	public void AddAuthKey (string projectKey)
	{
		// MD5 of the joined fields plus the key. Example: a=1 and b=true sign "a=1&b=1" +
		// projectKey. authKey itself is not in values.
		form.AddField ("authKey", (string.Join ("&", values.ToArray ()) + projectKey).MD5 ());
	}
}
