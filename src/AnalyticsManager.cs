/*
 * Hands the game's analytics calls to AnalyticsService: SetUp starts the service, the simple and
 * argument-taking methods log events (optionally timed, with EndEventSimple to end one by name),
 * and each named helper builds a one-entry argument dictionary under a fixed label that ends in a
 * colon.
 */
using System.Collections.Generic;

/// <summary>
/// The game's analytics calls, handed on to the analytics service.
/// </summary>
public static class AnalyticsManager {
	public static void SetUp() {
		AnalyticsService.Start();
	}

	/// <summary>
	/// A simple event goes out with null arguments, and timed is passed on unchanged.
	/// </summary>
	public static void LogEventSimple(string name, bool timed = false) {
		AnalyticsService.LogEvent(name, null, timed);
	}

	public static void LogEventWithArgs(string name, Dictionary<string, string> args, bool timed = false) {
		AnalyticsService.LogEvent(name, args, timed);
	}

	public static void EndEventSimple(string name) {
		AnalyticsService.EndTimedEvent(name);
	}

	/// <summary>
	/// The stage sits under the key "STAGE:" with its colon, so reports must read that exact key;
	/// the finish event uses the same key.
	/// </summary>
	public static void LogStartTutorialStage(string stage) {
		LogEventWithArgs("Tutorial stage started", new Dictionary<string, string> { { "STAGE:", stage } });
	}

	public static void LogFinishTutorialStage(string stage) {
		LogEventWithArgs("Tutorial stage finished", new Dictionary<string, string> { { "STAGE:", stage } });
	}

	public static void LogPurchaseSuccessful(string id) {
		LogEventWithArgs("Purchase successful", new Dictionary<string, string> { { "ID:", id } });
	}

	public static void LogPurchaseCancelled(string message) {
		LogEventWithArgs("Purchase cancelled", new Dictionary<string, string> { { "MESSAGE:", message } });
	}

	public static void LogPurchaseFailed(string message) {
		LogEventWithArgs("Purchase failed", new Dictionary<string, string> { { "MESSAGE:", message } });
	}

	public static void LogFacebook(string message) {
		LogEventWithArgs("Facebook", new Dictionary<string, string> { { "MESSAGE:", message } });
	}

	public static void LogTwitter(string message) {
		LogEventWithArgs("Twitter", new Dictionary<string, string> { { "MESSAGE:", message } });
	}
}
