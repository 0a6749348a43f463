using System;

/// <summary>
/// Reminds the player to come back: a local notification is set a day ahead while the game is
/// paused and taken back when it resumes.
/// </summary>
public static class NotificationManager {
	private const string REMINDER = "Come back";

	public static void SetUp() {
		NotificationService.Start();
		NotificationService.CancelAll();
	}

	public static void OnPause(bool pause) {
		if (pause) {
			NotificationService.Schedule(REMINDER, DateTime.Now.AddDays(1));
		} else {
			NotificationService.CancelAll();
		}
	}
}
