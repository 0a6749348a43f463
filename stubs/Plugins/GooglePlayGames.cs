// Stand-in for the Google Play games plugin (sign-in, achievements, leaderboards).
// The real service can't be had here: nothing connects unless a host or a test allows it
// (AllowConnection), answers come on the next frame as the service's messages do, and what
// the game sends is only recorded so that a test can read it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SA_Singleton<T> where T : new()
{
	private static T _instance;

	public static T Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new T();
			}
			return _instance;
		}
	}

	internal static void Clear()
	{
		_instance = default(T);
	}
}

public enum GPConnectionState
{
	STATE_DISCONNECTED,
	STATE_CONNECTING,
	STATE_CONNECTED
}

public class GooglePlayConnection
{
	// Test control: whether Connect succeeds (false unless a host or a test sets it).
	public static bool AllowConnection = false;

	public static event Action ActionPlayerConnected;
	public static event Action ActionPlayerDisconnected;

	public static GPConnectionState State { get; private set; }

	public void Connect()
	{
		State = GPConnectionState.STATE_CONNECTING;
		EngineLoop.nextFrame.Add(Answer);
	}

	private void Answer()
	{
		if (AllowConnection)
		{
			State = GPConnectionState.STATE_CONNECTED;
			if (ActionPlayerConnected != null)
			{
				ActionPlayerConnected();
			}
		}
		else
		{
			State = GPConnectionState.STATE_DISCONNECTED;
			if (ActionPlayerDisconnected != null)
			{
				ActionPlayerDisconnected();
			}
		}
	}

	// Test control: back to the start (disconnected, connection not allowed, a fresh
	// GooglePlayManager with empty lists). Event subscribers are left as they are.
	public static void Reset()
	{
		AllowConnection = false;
		State = GPConnectionState.STATE_DISCONNECTED;
		SA_Singleton<GooglePlayConnection>.Clear();
		SA_Singleton<GooglePlayManager>.Clear();
	}
}

public class GooglePlayResult
{
	public GooglePlayResult(bool succeeded, string message)
	{
		IsSucceeded = succeeded;
		Message = message;
	}

	public bool IsSucceeded { get; private set; }
	public string Message { get; private set; }
}

public class GP_AchievementResult
{
}

public enum GPAchievementState
{
	STATE_UNLOCKED,
	STATE_REVEALED,
	STATE_HIDDEN
}

public enum GPAchievementType
{
	TYPE_STANDARD,
	TYPE_INCREMENTAL
}

public enum GPBoardTimeSpan
{
	ALL_TIME
}

public enum GPCollectionType
{
	GLOBAL
}

public class GPAchievement
{
	public string Id { get; set; }
	public GPAchievementState State { get; set; } = GPAchievementState.STATE_REVEALED;
	public GPAchievementType Type { get; set; }
	public int CurrentSteps { get; set; }
}

public class GPScore
{
	public long LongScore { get; set; }
}

public class GPLeaderBoard
{
	// Test control: the board's id and the current player's score on it.
	public string Id { get; set; }
	public GPScore PlayerScore { get; set; } = new GPScore();

	public GPScore GetCurrentPlayerScore(GPBoardTimeSpan span, GPCollectionType collection)
	{
		return PlayerScore;
	}
}

public class GooglePlayManager
{
	public static event Action<GooglePlayResult> ActionAchievementsLoaded;
	public static event Action<GooglePlayResult> ActionLeaderboardsLoaded;
	public static event Action<GP_AchievementResult> ActionAchievementUpdated;

	// The player's achievements as the service knows them (a test may fill it).
	public List<GPAchievement> Achievements { get; private set; } = new List<GPAchievement>();

	// Test control: the boards GetLeaderBoard can find; the rest is what the game sent.
	public List<GPLeaderBoard> LeaderBoards { get; private set; } = new List<GPLeaderBoard>();
	public List<KeyValuePair<string, int>> IncrementedAchievements { get; private set; } = new List<KeyValuePair<string, int>>();
	public List<string> UnlockedAchievements { get; private set; } = new List<string>();
	public List<KeyValuePair<string, long>> SubmittedScores { get; private set; } = new List<KeyValuePair<string, long>>();
	public int AchievementsUIShown { get; private set; }
	public int LeaderBoardsUIShown { get; private set; }

	private static GooglePlayResult ConnectionResult()
	{
		if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
		{
			return new GooglePlayResult(true, "Success");
		}
		return new GooglePlayResult(false, "Not connected");
	}

	public void LoadAchievements()
	{
		EngineLoop.nextFrame.Add(() =>
		{
			if (ActionAchievementsLoaded != null)
			{
				ActionAchievementsLoaded(ConnectionResult());
			}
		});
	}

	public void LoadLeaderBoards()
	{
		EngineLoop.nextFrame.Add(() =>
		{
			if (ActionLeaderboardsLoaded != null)
			{
				ActionLeaderboardsLoaded(ConnectionResult());
			}
		});
	}

	public GPLeaderBoard GetLeaderBoard(string leaderboardId)
	{
		return LeaderBoards.Find(b => b.Id == leaderboardId);
	}

	public void ShowAchievementsUI()
	{
		AchievementsUIShown++;
	}

	public void ShowLeaderBoardsUI()
	{
		LeaderBoardsUIShown++;
	}

	public void SubmitScoreById(string leaderboardId, long score)
	{
		SubmittedScores.Add(new KeyValuePair<string, long>(leaderboardId, score));
	}

	public void IncrementAchievementById(string achievementId, int numsteps)
	{
		IncrementedAchievements.Add(new KeyValuePair<string, int>(achievementId, numsteps));
		EngineLoop.nextFrame.Add(AchievementUpdated);
	}

	public void UnlockAchievementById(string achievementId)
	{
		UnlockedAchievements.Add(achievementId);
		EngineLoop.nextFrame.Add(AchievementUpdated);
	}

	private static void AchievementUpdated()
	{
		if (ActionAchievementUpdated != null)
		{
			ActionAchievementUpdated(new GP_AchievementResult());
		}
	}
}
