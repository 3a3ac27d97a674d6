/*
 * Substitutes registered placeholder names in text with values that delegates produce at lookup
 * time.
 */
using System.Collections.Generic;
using System;

public static class ReflectiveStrings 
{
	private static Dictionary<string, HasValue> strings = new Dictionary<string, HasValue>();

	public delegate string HasValue();

	public static void Add(string name, HasValue target)
	{
		strings[name] = target;
	}
	
	public static string GetValue(string name)
	{
		// Every registered delegate runs on each call, even when its key is absent. Example: after
		// Add("{lvl}", () => "7"), GetValue("L{lvl}") returns "L7".
		foreach(string key in strings.Keys)
		{
			name = name.Replace(key, strings[key]());
		}
		return name;
	}
}
