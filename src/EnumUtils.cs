/*
 * Case-insensitive string-to-enum parse; Enum.Parse throws on unknown names.
 */
using System;

public class EnumUtils
{
	public static T ParseEnum<T>(string value)
	{
		return (T)Enum.Parse(typeof(T), value, true);
	}
}
