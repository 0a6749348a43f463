/*
 * Computes per-world scores and pushes them to Google Play leaderboards. Load must run first: it
 * allocates one Scores entry per world and reads reference times from an XML text asset.
 * UpdateScore rebuilds a world's total from stars and completion times and keeps the previous
 * total for comparison. A player connection triggers UpdateScores, which recomputes every world
 * and requests the leaderboards. Once they load, each board holding a lower player score receives
 * the new total.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreManager : NonScriptableSingleton<ScoreManager> {
    public const int SCORE_FOR_STAR = 100;
    public const int TIME_SCORE_LIMIT = 300;

    /// <summary>
    /// prevScore is the total before the latest UpdateScore call, which ScoreHasChanged compares
    /// against.
    /// </summary>
    public struct Scores { public int prevScore; public int curScore; }

    private bool _isScoreGot;
    
    private Scores[] _scores;
    
    /// <summary>
    /// Reference time per level, indexed [world][level], used by the time score.
    /// </summary>
    private List<float[]> _levelTimeDB;

    // leaderboards
    private readonly string[] lbIDs = new string[] { "LEADERBOARD_ID_1", "LEADERBOARD_ID_2",
                                     "LEADERBOARD_ID_3", "LEADERBOARD_ID_4",
                                     "LEADERBOARD_ID_5", "LEADERBOARD_ID_6" };


    public ScoreManager() {
        GooglePlayConnection.ActionPlayerConnected += PlayerAuthenticatedHandler;
        GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;
    }

    #region Properties
    /// <summary>
    /// Requires both a network connection and a connected Google Play session.
    /// </summary>
    private bool GCIsReacheable {
        get {
            return Application.internetReachability != NetworkReachability.NotReachable &&
                    GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
        }
    }
    #endregion

    public Scores this[int world] {
        get {
            return _scores[world];
        }
    }
    public void Load() {
        _scores = new Scores[PlayerProfile.WORLDS_AMOUNT];
        _levelTimeDB = FileEditor.LoadFromXml<List<float[]>>(Resources.Load("Data/" + GlobalConfig.TIMES_DB_PATH) as TextAsset);
    }

    public static void Terminate() {
    }

    public static void OnPause(bool pause) {
        if (pause) {
            // Pausing clears the flag; it is set again only when leaderboards load.
            NonScriptableSingleton<ScoreManager>.instance._isScoreGot = false;
        }
    }

    public void UpdateScores() {
        for (int i = 0; i < PlayerProfile.WORLDS_AMOUNT; i++) {
            UpdateScore(i);
        }
        // Subscribed before the request; OnLeaderBoardsLoaded removes itself on its first
        // callback, so each request is handled once.
        GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;
        SA_Singleton<GooglePlayManager>.Instance.LoadLeaderBoards();
    }

    public void UpdateScore(int world) {
        // E.g. 3 stars give 300, plus each completed level's time score; a level's position in the
        // completed list serves as its level index.
        _scores[world].prevScore = _scores[world].curScore;
        _scores[world].curScore = GetScoreForStars(PlayerProfile.GetStarsForWorld(world));
        LevelStates[] completedLevels = PlayerProfile.GetCompletedLevelsForWorld(world);
        for (int level = 0; level < completedLevels.Length; level++) {
            _scores[world].curScore += (int)GetScoreForTime(completedLevels[level].time, world, level);
        }
    }

    public bool ScoreHasChanged(int world) {
        // True only when the total grew; an equal or lower total gives false.
        return _scores[world].curScore > _scores[world].prevScore;
    }

    #region Static Methods
    public static int GetScoreForLevel(int stars, float time, KeyValuePair<int, int> level) {
        return GetScoreForStars(stars) + (int)GetScoreForTime(time, level);
    }

    public static float GetScoreForTime(float time, int world, int level) {
        // 200 times the square root of reference over actual, capped at TIME_SCORE_LIMIT:
        // reference 30 gives 200 at time 30, 100 at 120, and 400 at 7.5, which is capped to 300.
        float timeScore =  200 * Mathf.Sqrt(NonScriptableSingleton<ScoreManager>.instance._levelTimeDB[world][level] / time);
        return timeScore > TIME_SCORE_LIMIT ? TIME_SCORE_LIMIT : timeScore;
    }

    public static float GetScoreForTime(float time, KeyValuePair<int, int> level) {
        return GetScoreForTime(time, level.Key, level.Value);
    }

    public static int GetScoreForStars(int stars) {
        return stars * SCORE_FOR_STAR;
    }
    #endregion

    #region LDBoard_Initializings

    static void PlayerAuthenticatedHandler() {
        NonScriptableSingleton<ScoreManager>.instance.UpdateScores();
    }

    static void OnLeaderBoardsLoaded(GooglePlayResult result) {
        GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;
        NonScriptableSingleton<ScoreManager>.instance._onLeaderBoardsLoaded(result);
    }

    void _onLeaderBoardsLoaded(GooglePlayResult result) {
        if (result.IsSucceeded) {
            // Board i is paired with world i's score; boards not found are skipped.
            for (int i = 0; i < lbIDs.Length; i++) {
                if (SA_Singleton<GooglePlayManager>.Instance.GetLeaderBoard(lbIDs[i]) == null) {
                    continue;
                }
                var ps = SA_Singleton<GooglePlayManager>.Instance.GetLeaderBoard(lbIDs[i]).GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
                // Submits only when the local total beats the player's all-time global score on
                // that board.
                if (_scores[i].curScore > ps.LongScore) {
                    ReportScore(_scores[i].curScore, lbIDs[i]);
                }
                _isScoreGot = GCIsReacheable;
            }
        } else {
            Debug.LogError("OnLeaderBoardsLoaded error: " + result.Message);
        }
    }
    #endregion

    public void ResetScore() {
    }

    private void ReportScore(int scores, string leaderBoard) {
        SA_Singleton<GooglePlayManager>.Instance.SubmitScoreById(leaderBoard, scores);
    }
}
