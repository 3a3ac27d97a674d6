using UnityEngine;

/// <summary>
/// The server's clock, as last heard from it: the server time of the latest answer, plus the time
/// that has passed on this device since.
/// </summary>
public static class NTPDate
{
	private static MongoDate serverTime;
	private static float refreshedAt;

	public static MongoDate Now {
		get {
			// Before the first Refresh, the device's own UTC clock is used.
			if (serverTime == null) {
				return MongoDate.NowUTC;
			}
			return serverTime.AddSeconds (Time.realtimeSinceStartup - refreshedAt);
		}
	}

	/// <summary>
	/// Takes the server time of an answer to a request sent at requestStartTime; half the round trip
	/// is taken to have passed since the server read its clock.
	/// </summary>
	public static void Refresh (MongoDate requestStartTime, MongoDate newServerTime)
	{
		// This works in whole seconds. It is clamped at 0 so a device clock that steps back cannot
		// move the server time backwards. A 3 s round trip adds 1 s, because of integer division.
		int roundTrip = Mathf.Max (0, MongoDate.NowUTC.sec - requestStartTime.sec);
		serverTime = newServerTime.AddSeconds (roundTrip / 2);
		refreshedAt = Time.realtimeSinceStartup;
	}
}
