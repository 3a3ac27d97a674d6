// Stand-in for the Adjust attribution SDK: events and revenue are logged, not sent anywhere.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Adjust {
	public static void trackEvent(string eventToken, Dictionary<string, string> parameters = null) {
		Debug.Log("Adjust event " + eventToken + (parameters == null ? "" : " " + string.Join(" ", parameters.Select(p => p.Key + "=" + p.Value))));
	}

	public static void trackRevenue(double cents, string eventToken = null, Dictionary<string, string> parameters = null) {
		Debug.Log("Adjust revenue " + cents + " cents" + (eventToken == null ? "" : " " + eventToken));
	}
}
