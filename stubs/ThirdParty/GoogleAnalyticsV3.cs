// Stand-in for the Google Analytics v3 Unity plug-in: the hit builders chain and keep their fields; a hit is logged, not sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour {
	public string bundleVersion;

	public void LogScreen(AppViewHitBuilder builder) { Debug.Log("GoogleAnalytics screen " + builder); }

	public void LogEvent(EventHitBuilder builder) { Debug.Log("GoogleAnalytics event " + builder); }

	public void LogTiming(TimingHitBuilder builder) { Debug.Log("GoogleAnalytics timing " + builder); }

	public void LogTransaction(TransactionHitBuilder builder) { Debug.Log("GoogleAnalytics transaction " + builder); }
}

public abstract class HitBuilder<T> where T : HitBuilder<T> {
	readonly Dictionary<string, object> fields = new Dictionary<string, object>();

	protected T Set(string field, object value) { fields[field] = value; return (T)this; }

	public T SetCustomDimension(int dimensionNumber, string value) { return Set("cd" + dimensionNumber, value); }

	public T SetCustomMetric(int metricNumber, string value) { return Set("cm" + metricNumber, value); }

	public override string ToString() { return string.Join(" ", fields.Select(f => f.Key + "=" + f.Value)); }
}

public class AppViewHitBuilder : HitBuilder<AppViewHitBuilder> {
	public AppViewHitBuilder SetScreenName(string screenName) { return Set("screen", screenName); }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder> {
	public EventHitBuilder SetEventCategory(string eventCategory) { return Set("category", eventCategory); }

	public EventHitBuilder SetEventAction(string eventAction) { return Set("action", eventAction); }

	public EventHitBuilder SetEventLabel(string eventLabel) { return Set("label", eventLabel); }

	public EventHitBuilder SetEventValue(long eventValue) { return Set("value", eventValue); }
}

public class TimingHitBuilder : HitBuilder<TimingHitBuilder> {
	public TimingHitBuilder SetTimingCategory(string timingCategory) { return Set("category", timingCategory); }

	public TimingHitBuilder SetTimingInterval(long timingInterval) { return Set("interval", timingInterval); }

	public TimingHitBuilder SetTimingName(string timingName) { return Set("name", timingName); }

	public TimingHitBuilder SetTimingLabel(string timingLabel) { return Set("label", timingLabel); }
}

public class TransactionHitBuilder : HitBuilder<TransactionHitBuilder> {
	public TransactionHitBuilder SetTransactionID(string transactionID) { return Set("id", transactionID); }

	public TransactionHitBuilder SetAffiliation(string affiliation) { return Set("affiliation", affiliation); }

	public TransactionHitBuilder SetRevenue(double revenue) { return Set("revenue", revenue); }
}
