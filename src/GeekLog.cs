/*
 * Gives per-type debug logging that exists only in the editor or in development builds. Hide and
 * Focus fill two type lists. Log<T>(string) and LogWarning<T>(string) check those lists before
 * forwarding to Debug.Log or Debug.LogWarning, and they prefix the message with the type T. A
 * hidden type is always dropped, and once any type is focused, only focused types print. history
 * holds LogItem records appended through AddHistory, whose calls exist only where UNITY_EDITOR is
 * defined.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GeekLog
{
	private static readonly List<Type> hide = new List<Type>();
	private static readonly List<Type> focus = new List<Type>();


	public static readonly List<LogItem> history = new List<LogItem>();


	/// <summary>
	/// A single logged entry. timeStamp is taken when the item is constructed, and
	/// displayStackTrace is the only field that can change afterwards.
	/// </summary>
	public class LogItem
	{
		public readonly System.DateTime timeStamp = System.DateTime.Now;
		public readonly Type type;
		public readonly string message;
		public readonly bool isWarning;
		public readonly string stackTrace;
		public bool displayStackTrace;

		public LogItem(System.Type type, string message, bool isWarning, string stackTrace)
		{
			this.type = type;
			this.message = message;
			this.isWarning = isWarning;
			this.stackTrace = stackTrace;
		}
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private static void AddHistory(LogItem item)
	{
		history.Add(item);
	}

	/// <summary>
	/// The Conditional attributes make the compiler drop calls to these methods unless UNITY_EDITOR
	/// or DEVELOPMENT_BUILD is defined where the call is compiled, so filtering and logging cost
	/// nothing in release builds.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	public static void Hide(System.Type type)
	{
		// Adding is idempotent, and this class has no removal, so a hidden type stays hidden for
		// the rest of the run.
		if (!hide.Contains(type))
		{
			hide.Add(type);
		}
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	public static void Focus(System.Type type)
	{
		if (!focus.Contains(type))
		{
			focus.Add(type);
		}
	}
	
	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Assert(bool condition)
	{
		if (!condition)
		{
			// Only logs an error; execution continues after a failed check.
			Debug.LogError("Assert Failed");
		}
	}

	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	public static void Log<T>(object obj)
	{

	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	public static void Log<T>(string message)
	{
		// Hide takes precedence, so a type in both lists is still suppressed.
		if (hide.Contains(typeof(T)))
		{
			return;
		}

		// With an empty focus list, every type that isn't hidden prints. Example: after
		// Focus(typeof(A)), Log<B>("x") is dropped and Log<A>("y") prints "A: y".
		if (focus.Count > 0 && !focus.Contains(typeof(T)))
		{
			return;
		}

		Debug.Log(typeof(T) + ": " + message);
	}

	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Log<T>(string message, object param1)
	{

	}

	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Log<T>(string message, object param1, object param2)
	{

	}
	
	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Log<T>(string message, object param1, object param2, object param3)
	{
	}
	
	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void Log<T>(string message, object[] param)
	{

	}

	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	public static void LogWarning<T>(object obj)
	{
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	public static void LogWarning<T>(string message)
	{
		if (hide.Contains(typeof(T)))
		{
			return;
		}

		if (focus.Count > 0 && !focus.Contains(typeof(T)))
		{
			return;
		}
		
		Debug.LogWarning(typeof(T) + ": " + message);
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
	public static void LogWarning<T>(string message, object param1)
	{
		
	}
	
	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void LogWarning<T>(string message, object param1, object param2)
	{
		
	}
	
	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void LogWarning<T>(string message, object param1, object param2, object param3)
	{
	}
	
	[System.Diagnostics.Conditional("DEVELOPMENT_BUILD"), System.Diagnostics.Conditional("UNITY_EDITOR")]
	public static void LogWarning<T>(string message, object[] param)
	{
		
	}
}
