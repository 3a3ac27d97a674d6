using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// A signed request to one of the game's servers. The answer is a JSON object; a server-side failure
/// comes as its "error" entry ({"code", "desc"}), a request that got no answer as the no-connection code.
/// </summary>
public class AuthWWW
{
	/// <summary>
	/// 900 marks a request that got no answer; IsConnectionError tests only this code.
	/// </summary>
	public const int ErrorCodeNoConnection = 900;

	public class ErrorResponse
	{
		public int code;
		public string desc = string.Empty;
		private bool controlled;

		public ErrorResponse (int code, string desc, bool controlled)
		{
			this.code = code;
			// A null desc is kept as empty, so ToString never shows "null".
			this.desc = desc ?? string.Empty;
			this.controlled = controlled;
		}

		/// <summary>
		/// The server answered, and refused the request.
		/// </summary>
		public bool IsControlledError ()
		{
			return controlled;
		}

		/// <summary>
		/// The server could not be reached.
		/// </summary>
		public bool IsConnectionError ()
		{
			return code == ErrorCodeNoConnection;
		}

		public override string ToString ()
		{
			return "[" + code + "] " + desc;
		}
	}

	public class Result
	{
		public JSONWrapper json;
		public ErrorResponse error;
		public string text = string.Empty;
	}

	/// <summary>
	/// Runs the requests, one coroutine each, on an object kept across scenes.
	/// </summary>
	private class Runner : MonoBehaviour
	{
	}

	private static Runner runner;

	public AuthWWWForm form { get; private set; }

	private string url;
	private string key;

	public AuthWWW (string url, string key)
	{
		this.url = url;
		this.key = key;
		form = new AuthWWWForm ();
	}

	public void Send (Action<Result> onComplete)
	{
		// The key is added at Send, so only fields added before Send are signed.
		form.AddAuthKey (key);
		// One runner is created on first use and kept across scene loads, so pending requests
		// outlive scene changes.
		if (runner == null) {
			GameObject go = new GameObject ("AuthWWW");
			UnityEngine.Object.DontDestroyOnLoad (go);
			runner = go.AddComponent<Runner> ();
		}
		runner.StartCoroutine (Request (onComplete));
	}

	private IEnumerator Request (Action<Result> onComplete)
	{
		WWW www = new WWW (url, form.form);
		yield return www;
		Result result = Parse (www.error, www.text);
		if (onComplete != null) {
			onComplete (result);
		}
	}

	/// <summary>
	/// Reads a server's answer: the JSON, and the error it reports or the failure of the request.
	/// </summary>
	public static Result Parse (string wwwError, string text)
	{
		Result result = new Result ();
		result.text = text ?? string.Empty;
		// A JSON body wins over wwwError, so a failed request with a JSON body reports its "error"
		// entry. With no such entry, error stays null. A body that is not JSON gives 900 when
		// wwwError is set, and code 0 otherwise; both are uncontrolled.
		if (!string.IsNullOrEmpty (result.text) && result.text.TrimStart ().StartsWith ("{")) {
			result.json = new JSONWrapper (result.text);
			JSONWrapper error = new JSONWrapper ();
			if (result.json.Get ("error", ref error)) {
				// A missing code reads as 0.
				result.error = new ErrorResponse (error.GetInt ("code", 0), error.GetString ("desc", string.Empty), true);
			}
		} else if (wwwError != null) {
			result.error = new ErrorResponse (ErrorCodeNoConnection, wwwError, false);
		} else {
			result.error = new ErrorResponse (0, "Unreadable answer", false);
		}
		return result;
	}
}
