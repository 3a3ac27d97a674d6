/*
 * Turns a non-negative count of seconds into display strings. Values up to 60 (180 in the one-unit
 * form) print as plain seconds. Larger values are split by integer division into minutes, hours or
 * days, and parts that are zero are left out.
 */
using UnityEngine;

public static class IntExtensions {
	public static string FormatTimeLeft (this int secondsLeft)
	{
		// Examples: 60 gives "60 sec", 125 gives "2m 5s", 3660 gives "1h 1m", 90061 gives "1d 1h".
		if (secondsLeft <= 60)
			return secondsLeft + " sec";

		if (secondsLeft < 3600) {
			int minutes = Mathf.FloorToInt (secondsLeft / 60);
			return (minutes) + "m" + ((secondsLeft % 60 > 0) ? (" " + secondsLeft % 60 + "s") : string.Empty);
		}

		if (secondsLeft < 86400) {
			int minutes = Mathf.FloorToInt (secondsLeft / 60) % 60;
			int hours = Mathf.FloorToInt (secondsLeft / 3600);
			return hours + "h" + ((minutes > 0) ? (" " + minutes + "m") : string.Empty);
		}
		
		
		int hoursX = Mathf.FloorToInt (secondsLeft / 3600) % 24;
		int days = Mathf.FloorToInt (secondsLeft / 86400);
		return days + "d" + ((hoursX > 0) ? (" " + hoursX + "h") : string.Empty);
	}
	
	public static string FormatTimeLeftShort (this int secondsLeft)
	{
		// Parts have no space between them: 125 gives "2m5s". Hours never roll into days: 90000
		// gives "25h".
		if (secondsLeft <= 60)
			return secondsLeft + "s";

		if (secondsLeft < 3600) {
			int minutes = Mathf.FloorToInt (secondsLeft / 60);
			return (minutes) + "m" + ((secondsLeft % 60 > 0)?("" + secondsLeft % 60 + "s"):string.Empty);
		}
		
		int minutesX = Mathf.FloorToInt (secondsLeft / 60) % 60;
		int hours = Mathf.FloorToInt (secondsLeft / 3600);
		return hours + "h" + ((minutesX > 0) ? ("" + minutesX + "m") : string.Empty);
	}
	
	public static string FormatTimeLeftOneUnit (this int secondsLeft)
	{
		if (secondsLeft <= 180)
			return secondsLeft + "s";

		
		// Truncates: 600 to 659 give "10m", and 10800 gives "3h".
		if (secondsLeft < 10800) {
			int minutes = Mathf.FloorToInt (secondsLeft / 60);
			return (minutes) + "m";
		}
		
		int hours = Mathf.FloorToInt (secondsLeft / 3600);
		return hours + "h";
	}
	
	public static string FormatTimeFull (this int seconds)
	{
		if (seconds <= 60)
			return seconds + " seconds";
		
		// 120 gives "2 minutes " with the trailing space kept; 3700 gives "1 hours 1 minutes".
		if (seconds < 3600) {
			int minutes = Mathf.FloorToInt (seconds / 60);
			return (minutes) + " minutes " + ((seconds % 60 > 0) ? ("" + seconds % 60 + " seconds") : string.Empty);
		}

		int minutesX = Mathf.FloorToInt (seconds / 60) % 60;
		int hours = Mathf.FloorToInt (seconds / 3600);
		return hours + " hours " + ((minutesX > 0) ? ("" + minutesX + " minutes") : string.Empty);
	}

	public static string FormatTimer (this int secondsLeft) {
		if (secondsLeft <= 60)
			return secondsLeft.ToString();

		// Minutes never wrap into hours: 65 gives "1:05", and 3700 gives "61:40".
		int minutes = Mathf.FloorToInt(secondsLeft / 60);
		int seconds = secondsLeft % 60;

		return minutes + ":" + (seconds < 10 ? "0" : string.Empty) + seconds;

	}
}
