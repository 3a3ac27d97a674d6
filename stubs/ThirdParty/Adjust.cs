// Stand-in for the Adjust attribution SDK: events and revenue are not sent anywhere.
using System.Collections.Generic;

public static class Adjust {
	public static void trackEvent(string eventToken, Dictionary<string, string> parameters = null) { }

	public static void trackRevenue(double cents, string eventToken = null, Dictionary<string, string> parameters = null) { }
}
