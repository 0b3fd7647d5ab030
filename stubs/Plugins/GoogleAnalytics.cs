// Stand-in for the Google Analytics for Unity plug-in (GoogleAnalyticsV3 and its hit builders):
// each hit is written to the log with Debug.Log; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each call logs one line, "GA" plus the hit type and its text: a builder gives its name=value
/// pairs, comma-joined in the order they were set, and an exception's isFatal picks "fatal
/// exception". The real plug-in sends these hits to Google Analytics.
/// </summary>
public class GoogleAnalyticsV3
{
	public static readonly GoogleAnalyticsV3 instance = new GoogleAnalyticsV3();

	public void LogScreen(string title) { Hit("screen", title); }
	public void StartSession() { Hit("session", "start"); }
	public void StopSession() { Hit("session", "stop"); }
	public void LogSocial(string network, string action, string target) { Hit("social", network + " " + action + " " + target); }
	public void LogException(string description, bool isFatal) { Hit(isFatal ? "fatal exception" : "exception", description); }
	public void LogEvent(EventHitBuilder builder) { Hit("event", builder); }
	public void LogItem(ItemHitBuilder builder) { Hit("item", builder); }
	public void LogTiming(TimingHitBuilder builder) { Hit("timing", builder); }

	static void Hit(string type, object fields) { Debug.Log("GA " + type + ": " + fields); }
}

/// A hit's fields in the order they were set.
public class HitBuilder<T> where T : HitBuilder<T>
{
	readonly List<string> m_fields = new List<string>();

	protected T Set(string field, object value)
	{
		m_fields.Add(field + "=" + value);
		return (T)this;
	}

	public override string ToString() { return string.Join(", ", m_fields); }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
	public EventHitBuilder SetEventCategory(string category) { return Set("category", category); }
	public EventHitBuilder SetEventAction(string action) { return Set("action", action); }
	public EventHitBuilder SetEventLabel(string label) { return Set("label", label); }
}

public class ItemHitBuilder : HitBuilder<ItemHitBuilder>
{
	public ItemHitBuilder SetTransactionID(string id) { return Set("transaction", id); }
	public ItemHitBuilder SetName(string name) { return Set("name", name); }
	public ItemHitBuilder SetSKU(string sku) { return Set("sku", sku); }
	public ItemHitBuilder SetCategory(string category) { return Set("category", category); }
	public ItemHitBuilder SetPrice(double price) { return Set("price", price); }
	public ItemHitBuilder SetQuantity(long quantity) { return Set("quantity", quantity); }
	public ItemHitBuilder SetCurrencyCode(string code) { return Set("currency", code); }
}

public class TimingHitBuilder : HitBuilder<TimingHitBuilder>
{
	public TimingHitBuilder SetTimingCategory(string category) { return Set("category", category); }
	public TimingHitBuilder SetTimingName(string name) { return Set("name", name); }
	public TimingHitBuilder SetTimingInterval(long milliseconds) { return Set("interval", milliseconds); }
}
