// Stand-in for the Google Analytics v3 Unity plug-in: the hit builders chain, nothing is recorded or sent.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour {
	public string bundleVersion;

	public void LogScreen(AppViewHitBuilder builder) { }

	public void LogEvent(EventHitBuilder builder) { }

	public void LogTiming(TimingHitBuilder builder) { }

	public void LogTransaction(TransactionHitBuilder builder) { }
}

public abstract class HitBuilder<T> where T : HitBuilder<T> {
	public T SetCustomDimension(int dimensionNumber, string value) { return (T)this; }

	public T SetCustomMetric(int metricNumber, string value) { return (T)this; }
}

public class AppViewHitBuilder : HitBuilder<AppViewHitBuilder> {
	public AppViewHitBuilder SetScreenName(string screenName) { return this; }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder> {
	public EventHitBuilder SetEventCategory(string eventCategory) { return this; }

	public EventHitBuilder SetEventAction(string eventAction) { return this; }

	public EventHitBuilder SetEventLabel(string eventLabel) { return this; }

	public EventHitBuilder SetEventValue(long eventValue) { return this; }
}

public class TimingHitBuilder : HitBuilder<TimingHitBuilder> {
	public TimingHitBuilder SetTimingCategory(string timingCategory) { return this; }

	public TimingHitBuilder SetTimingInterval(long timingInterval) { return this; }

	public TimingHitBuilder SetTimingName(string timingName) { return this; }

	public TimingHitBuilder SetTimingLabel(string timingLabel) { return this; }
}

public class TransactionHitBuilder : HitBuilder<TransactionHitBuilder> {
	public TransactionHitBuilder SetTransactionID(string transactionID) { return this; }

	public TransactionHitBuilder SetAffiliation(string affiliation) { return this; }

	public TransactionHitBuilder SetRevenue(double revenue) { return this; }
}
