// Stand-ins for the analytics and local notification services the game reports to: they
// cannot be had here, so they only record the calls.
using System;
using System.Collections.Generic;

public static class AnalyticsService {
	public static bool started;
	/// <summary>Each event logged, with its arguments (or null).</summary>
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> events = new List<KeyValuePair<string, Dictionary<string, string>>>();
	public static readonly List<string> endedEvents = new List<string>();

	public static void Start() { started = true; }

	public static void LogEvent(string name, Dictionary<string, string> args, bool timed) {
		events.Add(new KeyValuePair<string, Dictionary<string, string>>(name, args));
	}

	public static void EndTimedEvent(string name) { endedEvents.Add(name); }
}

public static class NotificationService {
	public static bool started;
	/// <summary>The notifications waiting to be shown, by text and time.</summary>
	public static readonly List<KeyValuePair<string, DateTime>> scheduled = new List<KeyValuePair<string, DateTime>>();

	public static void Start() { started = true; }

	public static void Schedule(string text, DateTime at) { scheduled.Add(new KeyValuePair<string, DateTime>(text, at)); }

	public static void CancelAll() { scheduled.Clear(); }
}
