// Stand-in for the Unity Analytics plug-in (UnityEngine.Cloud.Analytics): nothing is sent; every call reports Ok.
using System.Collections.Generic;

namespace UnityEngine.Cloud.Analytics {
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, InvalidData }

	public static class UnityAnalytics {
		public static AnalyticsResult StartSDK(string appId) { return AnalyticsResult.Ok; }

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) { return AnalyticsResult.Ok; }

		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) { return AnalyticsResult.Ok; }
	}
}
