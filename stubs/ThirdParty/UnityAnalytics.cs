// Stand-in for the Unity Analytics plug-in (UnityEngine.Cloud.Analytics): calls are logged, not sent; every call reports Ok.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Cloud.Analytics {
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, InvalidData }

	public static class UnityAnalytics {
		public static AnalyticsResult StartSDK(string appId) { Debug.Log("UnityAnalytics start " + appId); return AnalyticsResult.Ok; }

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) {
			Debug.Log("UnityAnalytics event " + customEventName + " " + string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value)));
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) {
			Debug.Log("UnityAnalytics transaction " + productId + " " + amount + " " + currency);
			return AnalyticsResult.Ok;
		}
	}
}
