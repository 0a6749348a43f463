/*
 * Tracks the game's achievements locally and mirrors them to Google Play Games, showing a sliding
 * splash for each one completed. Load builds the achievement table from the XML config, restores
 * saved progress and connects to the service unless the player refused sign-in. Once connected,
 * the server state is reconciled with local progress, and any local lead is sent back one report
 * at a time. Until that sync finishes, _isAchGot stays false and progress is only saved locally;
 * pausing clears it again and the next menu scene reloads. Completed achievements queue up and are
 * shown one by one through a tween-and-Invoke chain.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;

public class AchManager : SingleScript<AchManager> {

    /// <summary>
    /// Row shape read from the achievements XML. Only name, gid, required and isCum are used to
    /// build the table, and gid becomes the id used with the service.
    /// </summary>
    public class AchievementProxy {
        public string name;
        public string id;
        public string gid;
        public string aid;
        public int icon;
        public int required;
        public bool isCum;
    }

    /// <summary>
    /// Completed achievements waiting for the splash; one is dequeued per show cycle.
    /// </summary>
    private Queue<AchievementDescription> _achievmentsToShow = new Queue<AchievementDescription>();
    /// <summary>
    /// True from the start of a splash until its hide tween ends, so a second splash cannot start
    /// over it.
    /// </summary>
    private bool isShowing = false;
    /// <summary>
    /// Cleared again by OnLevelWasLoaded once a non-loader scene is up.
    /// </summary>
    private bool blockShowing = false; //blocks shoiwng in menu if switching to game is active
    /// <summary>
    /// Seconds the splash stays in view after sliding in.
    /// </summary>
    private float _achievmentShowTime = 2.78f;
    /// <summary>
    /// Seconds to wait after a level load before showing queued splashes.
    /// </summary>
    private float _levelLabelDelayTime = 3.5f;

    public AchievmentsGUI achievmentGui;

    /// <summary>
    /// Keyed by achievement name; null until Load runs, so every lookup here needs Load first.
    /// </summary>
    private Dictionary<string, AchievementDescription> _achievmentsDB;
    public Dictionary<string, AchievementDescription> achievmentsDB { get { return _achievmentsDB; } }
    /// <summary>
    /// Maps a service id back to the achievement name, for reading server replies.
    /// </summary>
    private Dictionary<string, string> _idToName;
    /// <summary>
    /// True once the server state has been synced; gates live reports to the service.
    /// </summary>
    private bool _isAchGot;

    /// <summary>
    /// Fixed progress values written for the per-world star and energy achievements whatever amount
    /// is passed, e.g. AchAllEnergyWorld3 is always saved as 25.
    /// </summary>
    private Dictionary<string, int> _fullAchievmentPack = new Dictionary<string, int>() {
    {"AchAllStartWorld0", 75},
    {"AchAllStartWorld1", 75},
    {"AchAllStartWorld2", 75},
    {"AchAllStartWorld3", 75},
    {"AchAllStartWorld4", 75},
    {"AchAllStartWorld5", 75},

    {"AchAllEnergyWorld0", 30},
    {"AchAllEnergyWorld1", 30},
    {"AchAllEnergyWorld2", 30},
    {"AchAllEnergyWorld3", 25},
    {"AchAllEnergyWorld4", 25},
    {"AchAllEnergyWorld5", 25}
    };

    void Awake() {
        InitialiseInstance();

        // Both connection handlers unsubscribe themselves, so only the first sign-in outcome is
        // handled.
        GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
        // Every achievement load runs the sync, and every update answer advances the report queue.
        GooglePlayManager.ActionAchievementsLoaded += UpdateAllAchievements;
        GooglePlayManager.ActionAchievementUpdated += ReportAchHandler;

        SceneLoader.StartScene_Event += SceneLoadHandler;
    }

    void OnDestroy() {
    }
    
    /// <summary>
    /// Pausing marks the sync stale, so live reports stop until the next menu load resyncs.
    /// </summary>
    public static void OnPause(bool pause) {
        if (pause) {
            instance._isAchGot = false;
        }
    }

    public void BlockShowing() {
        blockShowing = true;
    }

    #region LoadingData
    private void LoadAchievmentsDB(TextAsset locSources) {
        var result = FileEditor.LoadFromXml<List<AchievementProxy>>(locSources);
        _achievmentsDB = new Dictionary<string, AchievementDescription>(result.Count);

        foreach (var itm in result) {
            // Add throws on a repeated name.
            _achievmentsDB.Add(itm.name, new AchievementDescription(itm.name, itm.gid, itm.required, itm.isCum));
        }

        // ToDictionary throws if two achievements share an id.
        _idToName = _achievmentsDB.Values.ToArray().ToDictionary(itm => itm.id, itm => itm.name);
    }

    private void LoadEarnedAchievments() {
        foreach (var itm in _achievmentsDB.Values) {
            // Saved progress is looked up by achievement name.
            itm.SetProgress(SaveManager.GetAchProgress(itm.name));
        }
    }
    #endregion

    public AchievementDescription[] allAchievments {
        get { return _achievmentsDB.Values.ToArray(); }
    }

    public AchievementDescription[] doneAchievements { get { return _achievmentsDB.Values.Where(x => x.isDone).ToArray(); } }

    public void ResetAchievments() {
    }

    /// <summary>
    /// True only on an exact match with the required count, not on passing it.
    /// </summary>
    public bool CheckAchievement(string name, int amount) {
        if (_achievmentsDB.ContainsKey(name)) {
            return amount == _achievmentsDB[name].required;
        }

        return false;
    }

    /// <summary>
    /// Unknown names give false, as in IsAchievementCum below.
    /// </summary>
    public bool IsAchievementDone(string name) {
        if (_achievmentsDB.ContainsKey(name)) {
            return _achievmentsDB[name].isDone;
        }

        return false;
    }

    public bool IsAchievementCum(string name) {
        if (_achievmentsDB.ContainsKey(name)) {
            return _achievmentsDB[name].isCumulative;
        }

        return false;
    }

    public void UpdateAchievement(string name, string guid = null) {
        UpdateAchievement(1, name, guid);
    }

    /// <summary>
    /// Adds amount to the stored progress of an unfinished achievement; finished or unknown names
    /// are ignored. For example, progress 4 with amount 2 saves 6 and, if synced, sends an
    /// increment of 2.
    /// </summary>
    public void UpdateAchievement(int amount, string name, string guid = null) {
        if (_achievmentsDB.ContainsKey(name)) {
            if (!_achievmentsDB[name].isDone) {
                var value = _achievmentsDB[name].progress + amount;
                SaveAchievementLocaly(name, value);
                if (guid != null) {
                    SaveManager.SaveAchObjectState(guid);
                }

                // Before the sync only local progress changes; the sync later sends the gap for
                // incremental achievements.
                if (_isAchGot) {
                    IncrementAchivko(_achievmentsDB[name].id, amount);
                }
                
                // isDone is read after the save, so this catches the call that crosses required.
                if (_achievmentsDB[name].isDone) {
                    _achievmentsToShow.Enqueue(_achievmentsDB[name]);
                    ShowAchievments();
                }

                CheckEverythig();
            }
        }
    }

    /// <summary>
    /// Sets progress straight to required and, when synced, reports completion to the service.
    /// </summary>
    public void AchievementDone(string name) {
        if (_achievmentsDB.ContainsKey(name)) {
            if (!_achievmentsDB[name].isDone) {
                SaveAchievementLocaly(name, _achievmentsDB[name].required);

                if (_isAchGot) {
                    ReportAchievement(_achievmentsDB[name].id);
                }

                _achievmentsToShow.Enqueue(_achievmentsDB[name]);
                ShowAchievments();

                CheckEverythig();
            }
        }
    }

    /// <summary>
    /// Completes AchEverything once every other achievement is done. The nested AchievementDone
    /// call runs this check again, which then stops because the target is done.
    /// </summary>
    void CheckEverythig() {
        var target = "AchEverything";
        if (!IsAchievementDone(target)) {
            var checker = true;
            foreach (var itm in _achievmentsDB.Values) {
                if (itm.name != target && !itm.isDone) {
                    checker = false;
                    break;
                }
            }

            if (checker) {
                SingleScript<AchManager>.instance.AchievementDone(target);
            }
        }
    }

    private void SaveAchievementLocaly(string name, int amount) {
        // Per-world star and energy names take their pack value instead of amount, so any such
        // name must be a key in _fullAchievmentPack.
        if (name.Contains("AllEnergyWorld") || name.Contains("AllStar")) {
            amount = _fullAchievmentPack[name];
        }
        _achievmentsDB[name].SetProgress(amount);
        SaveManager.SaveAchProgress(_achievmentsDB[name].progress, name);
    }

    private void IncrementAchivko(string id, int amount = 1) {
        // Without network or a connection the increment is dropped. Local progress is already
        // saved, so a later sync can send the gap.
        if (Application.internetReachability != NetworkReachability.NotReachable) {
            if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
                SA_Singleton<GooglePlayManager>.Instance.IncrementAchievementById(id, amount);
            }
        }
    }

    /// <summary>
    /// Use to report complete ach
    /// </summary>
    private void ReportAchievement(string id) {
        if (Application.internetReachability != NetworkReachability.NotReachable) {
            if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
                // These names are sent as a 1000000-step increment rather than an unlock.
                if (_idToName[id].Contains("AllEnergyWorld") || _idToName[id].Contains("AllStar")) {
                    IncrementAchivko(id, 1000000);
                } else {
                    SA_Singleton<GooglePlayManager>.Instance.UnlockAchievementById(id);
                }
            }
        }
    }

    /// <summary>
    /// First successful sign-in: clears the refusal flag, stops listening to connection events and
    /// loads achievements, which leads to UpdateAllAchievements.
    /// </summary>
    private void OnPlayerConnected() {
        SaveManager.SetGoogleRefusedLogin(false);

        GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;

        SA_Singleton<GooglePlayManager>.Instance.LoadAchievements();
    }

    /// <summary>
    /// Records the refusal so that Load skips connecting on later runs.
    /// </summary>
    private void OnPlayerDisconnected() {
        SaveManager.SetGoogleRefusedLogin(true);

        GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;
    }

    /// <summary>
    /// Sync reports waiting to be sent, head first, as ((name, step difference), flag); the flag is
    /// true for a standard unlock and false for an increment.
    /// </summary>
    private List<KeyValuePair<KeyValuePair<string, int>, bool>> _achToReport;

    private void UpdateAllAchievements(GooglePlayResult result) { //how to work with it: https://developer.apple.com/library/mac/documentation/NetworkingInternet/Conceptual/Achievements_GameKit/Introduction/Introduction.html#//apple_ref/doc/uid/TP40012725
        // A fresh list on every load drops any reports left from an earlier sync.
        _achToReport = new List<KeyValuePair<KeyValuePair<string, int>, bool>>();

        if (result.IsSucceeded) { //обрати внимание, что разные инструменты репортят о результатах ачек в разных полях - его разбирает GooglePlayManager
            foreach (var m in SA_Singleton<GooglePlayManager>.Instance.Achievements) {
                if (!_idToName.ContainsKey(m.Id)) {
                    continue;
                }

                var ach = _achievmentsDB[_idToName[m.Id]];

                // Done on both sides, so there is nothing to reconcile.
                if (ach.isDone && m.State == GPAchievementState.STATE_UNLOCKED) {
                    continue;
                }

                // Standard: a server unlock completes local progress, and a local completion the
                // server lacks is queued as an unlock.
                if (m.Type == GPAchievementType.TYPE_STANDARD) {
                    if (!ach.isDone && m.State == GPAchievementState.STATE_UNLOCKED) {
                        SaveAchievementLocaly(ach.name, ach.required);
                        
                    }else if (ach.isDone && m.State != GPAchievementState.STATE_UNLOCKED) {
                        Debug.Log("ach state:" + m.State);
                        var temp = new KeyValuePair<string, int>(ach.name, ach.progress - m.CurrentSteps);
                        _achToReport.Add(new KeyValuePair<KeyValuePair<string, int>, bool>(temp, true));
                    }
                } else if(m.Type == GPAchievementType.TYPE_INCREMENTAL) {
                    // Incremental: the larger count wins. If the server is ahead, e.g. 9 against a
                    // local 6, local becomes 9. If local is ahead, e.g. 12 against 9, an increment
                    // of 3 is queued.
                    if (ach.progress < m.CurrentSteps) {
                        SaveAchievementLocaly(ach.name, m.CurrentSteps);
                        
                    }else if (ach.progress > m.CurrentSteps) {
                        Debug.Log(ach.name + " ach state:" + ach.progress + "; " + m.CurrentSteps);
                        var temp = new KeyValuePair<string, int>(ach.name, ach.progress - m.CurrentSteps);
                        _achToReport.Add(new KeyValuePair<KeyValuePair<string, int>, bool>(temp, false));
                       
                    }
                }
            }

            // With nothing to send, the sync is finished at once; otherwise it finishes when
            // ReportAchHandler empties the list.
            if (_achToReport.Count > 0) {
                ReportNext();
            } else {
                _isAchGot = true;
            }
        } else {
            Debug.LogError("OnAchivmentsLoaded ahtung: " + result.Message);
        }
    }

    private void ReportNext() {
        if (_achToReport == null) {
            Debug.LogError("Trying to read uninitialized avchievements list");
            return;
        }

        var reportType = _achToReport[0].Value; //true for standart ach | false for incremental

        // A standard entry is reported by id only; its step difference is not used.
        if (reportType) {
            ReportAchievement(_achievmentsDB[_achToReport[0].Key.Key].id);
        } else {
            IncrementAchivko(_achievmentsDB[_achToReport[0].Key.Key].id, _achToReport[0].Key.Value);
        }
    }

    /// <summary>
    /// Each answer to a sync report removes the head item and sends the next, keeping reports
    /// strictly in order; an answer with no sync report pending (an achievement earned after the
    /// sync) is let by.
    /// </summary>
    private void ReportAchHandler(GP_AchievementResult justIgnoreIt) {
        if (_achToReport == null) {
            Debug.LogError("Trying to read uninitialized avchievements list");
            return;
        }
        if (_achToReport.Count == 0) {
            return;
        }

        _achToReport.RemoveAt(0);
        if (_achToReport.Count > 0) {
            ReportNext();
        } else {
            _isAchGot = true;
        }
    }

    //этот метод вызывается в Store Controller после того, как железяки инициализированы и загружены
    public void Load() {
        // Creates the table, so this must run before any lookup.
        LoadAchievmentsDB(GlobalConfig.achievmentsDB);
        LoadEarnedAchievments();

        //если игрок не выгнал нас при первом входе, то подключаемся к play сервису
        if (!SaveManager.GetGoogleRefusedLogin()) {
            SA_Singleton<GooglePlayConnection>.Instance.Connect();
        }
    }

    /// <summary>
    /// On reaching the menu, a stale or unfinished sync is retried when online and connected.
    /// </summary>
    private void SceneLoadHandler(SceneType sceneType, SceneType prevType) {
        if (sceneType == SceneType.MENU) {
            if (!_isAchGot) {
                if (Application.internetReachability != NetworkReachability.NotReachable) {
                    if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
                        SA_Singleton<GooglePlayManager>.Instance.LoadAchievements();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Leaving the loader scene lifts the block and, after the delay, shows any queued splashes.
    /// </summary>
    void OnLevelWasLoaded(int level) {
        if (Application.loadedLevelName != "SceneLoader") {
            blockShowing = false;

            if (_achievmentsToShow.Count > 0) {
                Invoke("ShowAchievments", _levelLabelDelayTime);
            }
        }
    }

    /// <summary>
    /// Runs when the slide-in tween ends and holds the splash for _achievmentShowTime before hiding
    /// it.
    /// </summary>
    private void ShowHud() {
        Invoke("HideHud", _achievmentShowTime);
    }

    private void HideHud() {
        // Slides the panel back 450 units on z, undoing the show offset, and calls ShowFinish when
        // done.
        Vector3 toPos = achievmentGui.transform.localPosition + new Vector3(0, 0, 450);
        TweenPosition twn = achievmentGui.gameObject.AdvancedTweenPosition(0.5f, toPos, gameObject, "ShowFinish");
        twn.method = UITweener.Method.EaseInOut;
    }

    /// <summary>
    /// Ends a cycle and starts the next splash if more are queued.
    /// </summary>
    private void ShowFinish() {
        isShowing = false;

        if (_achievmentsToShow.Count > 0) {
            ShowAchievments();
        }
    }

    private void ShowAchievments() {
        // While a splash is showing or blocked, entries stay queued; ShowFinish or
        // OnLevelWasLoaded picks them up later.
        if (!isShowing && !blockShowing) {
            SoundManager.PlaySound("AchSplash", false);
            isShowing = true;
            achievmentGui.gameObject.SetActive(true);
            AchievementDescription ach = _achievmentsToShow.Dequeue();
            achievmentGui.Setup(ach.name);
            // Slides the panel 450 units along -z over 0.5 s, then ShowHud runs.
            Vector3 toPos = achievmentGui.transform.localPosition + new Vector3(0, 0, -450);
            TweenPosition twn = achievmentGui.gameObject.AdvancedTweenPosition(0.5f, toPos, gameObject, "ShowHud");
            twn.method = UITweener.Method.EaseInOut;
        }
    }
}
