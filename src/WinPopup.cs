/*
 * Runs the level-complete popup. On build it records the level result, checks achievements and may
 * add an extra ad button. A chain of coroutines then counts the star score and the time score into
 * the total row, and each coroutine starts the next when its count ends. Star splashes
 * (SplashStar, or Splash when there is nothing to splash) start that chain, and CloseGUI stops it.
 * The Menu, Next and Replay buttons go through ButtonReact, which may show a popup or an
 * interstitial first. The chosen action then picks the world-completion cutscene start and loads
 * the menu or a level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WinPopup : PopupBase {
    public TextMesh firstRowLeft;
    public TextMesh firstRowRight;
    public TextMesh firstRowTotal;
    public TextMesh secondRow;
    public TextMesh textRecord;
    public TextMesh textRecordBack;
    public GameObject rewardLine;
    public Animation animModel;
    public AnimationClip[] anims;
    public ParticleSystem[] particles;
    /// <summary>
    /// Counting speed in score points per second for both scrolling rows; for example, a 300-point
    /// star score drains in about 2 seconds.
    /// </summary>
    const float SCORE_PER_SECOND = 150f;
    /// <summary>
    /// Pause in seconds before each step of the score chain.
    /// </summary>
    const float TIME_DELAY_BTVN_ROWS = .5f;
    /// <summary>
    /// Last action picked by ButtonReact; RefreshGUI runs it again.
    /// </summary>
    System.Action _chosenAct;
    /// <summary>
    /// True only on world 0 at level index 6 or 19 when the cached level state is not COMPLETED,
    /// and then it mirrors PlayerProfile.IsEachWorldLocked. While it is true, ButtonReact shows the
    /// BEHOLD popup instead of running the action.
    /// </summary>
    bool showBehold
    {
        get {
            if ((PlayerProfile.currentLevel.Value == 6 || PlayerProfile.currentLevel.Value == 19) && PlayerProfile.currentLevel.Key == 0 && GameManager.instance.cachedLevelState != LevelState.COMPLETED)
                return PlayerProfile.IsEachWorldLocked;
            else
                return false;
        }
    }

    /// <summary>
    /// Extra button created in BuildGUI when both ad flags allow it; OnMindFuck destroys it.
    /// </summary>
    GameObject _adButton;

    public override void BuildGUI() {
        animModel.Play("born");
        AchManager.instance.BlockShowing();
        // Runs before CheckStuff, whose achievement tests read the level stars and scores kept by
        // PlayerProfile.
        PlayerProfile.CompleteCurLevel(StarsManager.StarsCount, GameManager.instance.playTime);
        GameGUI.instance.gameObject.SetActive(value: false);
        InputManager.instance.SetEnable(true);
        CheckStuff();
        // When both ad flags are set, every child of the first child whose name contains "button"
        // moves 30 units left on x. An a_button prefab is then placed 90 units right and 155 back
        // from the popup, rotated by (270, 180, 0).
        if (AdManager.instance.bolsheNePokazyvat && AdManager.instance.canEarnFirefly) {
            var root = this.transform.GetChild(0);
            foreach(Transform child in root) {
                if (child.gameObject.name.Contains("button"))
                    child.position = child.position - new Vector3(30f, 00f, 00f);
            }

            var newPos = transform.position + new Vector3(90, 0, -155);

            _adButton = UnityEngine.Object.Instantiate((UnityEngine.GameObject)Resources.Load("Prefabs/a_button"), newPos, Quaternion.Euler(270, 180, 0));

            // The new button is parented under the same root as the other buttons, and its
            // GolButton target is this popup's GameObject.
            _adButton.transform.parent = transform.GetChild(0);

            _adButton.GetComponent<GolButton>().target = gameObject;
        }
    }

    public override void RefreshGUI() {
        // The action is null until a button has been pressed, so a refresh before that does
        // nothing.
        if (_chosenAct != null)
            _chosenAct();
    }

    protected override void CloseGUI() {
        // Stops the score chain mid-count, so no coroutine keeps writing to the rows or starts the
        // next step after closing.
        StopAllCoroutines();
    }

    /// <summary>
    /// Stores func first, so the branches that show a popup instead of running it leave it for
    /// RefreshGUI. InterstitialFlag is read and cleared on every press, so alert is true unless the
    /// flag was set since then. The order is: the BEHOLD popup; then, with showAd and a firefly
    /// available, an Ogury interstitial, else an IronSource one, each only while alert holds and
    /// InterstitialCounter is under 2; then the earn popup if wantEarnFirefly; otherwise func runs
    /// at once.
    /// </summary>
    void ButtonReact(System.Action func, bool showAd = true) {
        _chosenAct = func;
        bool alert = !AdManager.InterstitialFlag;
        AdManager.InterstitialFlag = false;
        if (showBehold) {
            PopupManager.instance.ShowPopup(PopupTypes.BEHOLD);
        } else if (showAd && FireflyManager.isFireflyAvailable) {
            if (alert && AdManager.InterstitialCounter < 2 && AdManager.instance.CanShow(AdManager.AdType.Ogury)) {
                // func runs right after ShowAdv without waiting for the ad. For example, with the
                // counter at 1, one more interstitial is shown and later presses skip both ad
                // branches.
                AdManager.InterstitialCounter += 1;
                AdManager.instance.ShowAdv(AdManager.AdType.Ogury);
                func();
                return;
            }
            if (alert && AdManager.InterstitialCounter < 2 && AdManager.instance.CanShow(AdManager.AdType.IronSourceInterstitial)) {
                AdManager.InterstitialCounter += 1;
                AdManager.instance.ShowAdv(AdManager.AdType.IronSourceInterstitial);
                func();
                return;
            }
            if (AdManager.instance.wantEarnFirefly) {
                PopupManager.instance.ShowPopup(PopupTypes.MIND_FUCK);
                return;
            }
            func();
        } else
            func();
    }

    /// <summary>
    /// The current world and level are the Key and Value of PlayerProfile.currentLevel.
    /// </summary>
    void CheckStuff() {
        var curWorld = PlayerProfile.currentLevel.Key;
        var curLevel = PlayerProfile.currentLevel.Value;
        var allLevels = PlayerProfile.GetAllLevelsForWorld(curWorld);
        // Three stars on every level of the world grants the achievement numbered by world, for
        // example "AchAllStartWorld2" for world 2.
        var allLevelsForFull = allLevels.All((LevelStates level) => level.gotStars == 3);
        if (allLevelsForFull) {
            AchManager.instance.AchievementDone("AchAllStartWorld" + curWorld);
        }
        if (curLevel == 0 && curWorld == 0) {
            AchManager.instance.AchievementDone("AchTutorCompleted");
        }
        BeamCounter.instance.ReportAch();
        ScoreManager.instance.UpdateScore(curWorld);
        // Checked only once every world is completed and the achievement is not yet done. It is
        // granted when each level of each world scores at least 500, so a single level at 499
        // blocks it.
        if (!AchManager.instance.IsAchievementDone("AchMegaScore") && PlayerProfile.CompletedWorlds == PlayerProfile.WORLDS_AMOUNT) {
            var worldFullMass = new bool[PlayerProfile.WORLDS_AMOUNT];
            for (int world = 0; world < PlayerProfile.WORLDS_AMOUNT; world++) {
                var scoreMass = new int[PlayerProfile.LEVEL_PER_WORLD_AMOUNT];
                for(int levNum = 0; levNum < PlayerProfile.LEVEL_PER_WORLD_AMOUNT; levNum++) {
                    scoreMass[levNum] = PlayerProfile.GetScoreForLevel(world, levNum);
                }
                worldFullMass[world] = scoreMass.All((int s) => s >= 500);
            }
            var achReadyFlag = worldFullMass.All((bool y) => y);
            if (achReadyFlag)
                AchManager.instance.AchievementDone("AchMegaScore");
        }
    }
    void Load(SceneType scene) {
        // Hides this popup before the unload starts. For the menu, the main menu is told not to
        // enable on load and the ambient music fades out.
        PopupManager.instance.HidePopup(this);
        if (scene == SceneType.MENU) {
            MainMenuManager.EnableMainMenuOnLoad(false);
            SoundManager.StopMusic("Embient", fading: true);
        }
        GameManager.instance.UnloadWithFade(scene);
    }
    void ReplayButtonStuff() {
        Load(SceneType.LEVEL);
    }
    void MenuButtonStuff() {
        // Level index 24 is treated as the world's last level. If the world's completed state
        // differs from GameManager.wasComleted, the cutscene starts with MOVE_N_OPEN when there
        // are enough stars and with JUST_MOVE otherwise. If that state did not change but the
        // stars have become enough (wasEnough is false), it starts with MOVE_N_OPEN.
        if (PlayerProfile.currentLevel.Value == 24) {
            if (GameManager.instance.wasComleted != PlayerProfile.isCurrentWorldCompleted) {
                if (PlayerProfile.starsEnoughForCurrentWorld) {
                    CSCompleteWorld.SetStart(OpenWorld.MOVE_N_OPEN);
                } else {
                    CSCompleteWorld.SetStart(OpenWorld.JUST_MOVE);
                }
            } else if (PlayerProfile.starsEnoughForCurrentWorld && !GameManager.instance.wasEnough) {
                CSCompleteWorld.SetStart(OpenWorld.MOVE_N_OPEN);
            }
        } else if (PlayerProfile.isCurrentWorldCompleted && PlayerProfile.starsEnoughForCurrentWorld && !GameManager.instance.wasEnough) {
            CSCompleteWorld.SetStart(OpenWorld.MOVE_N_OPEN);
        }
        Load(SceneType.MENU);
    }
    void NextButtonStuff() {
        // Same cutscene choice as MenuButtonStuff for index 24, but from the last level Next
        // always returns to the menu.
        if (PlayerProfile.currentLevel.Value == 24) {
            if (GameManager.instance.wasComleted != PlayerProfile.isCurrentWorldCompleted) {
                if (PlayerProfile.starsEnoughForCurrentWorld) {
                    CSCompleteWorld.SetStart(OpenWorld.MOVE_N_OPEN);
                } else {
                    CSCompleteWorld.SetStart(OpenWorld.JUST_MOVE);
                }
            } else if (PlayerProfile.starsEnoughForCurrentWorld && !GameManager.instance.wasEnough) {
                CSCompleteWorld.SetStart(OpenWorld.MOVE_N_OPEN);
            }
            Load(SceneType.MENU);
            return;
        }
        // Newly sufficient stars on a completed world also send the player to the menu instead of
        // the next level.
        if (PlayerProfile.isCurrentWorldCompleted && PlayerProfile.starsEnoughForCurrentWorld && !GameManager.instance.wasEnough) {
            CSCompleteWorld.SetStart(OpenWorld.MOVE_N_OPEN);
            Load(SceneType.MENU);
            return;
        }
        // Otherwise it advances within the same world, for example from level 5 to level 6 of
        // world 1, and loads the level scene.
        PlayerProfile.instance.SetCurrentLevel(PlayerProfile.currentLevel.Key, PlayerProfile.currentLevel.Value + 1);
        Load(SceneType.LEVEL);
    }
    /// <summary>
    /// Zero-star path started by Splash: it shows the reward line with zeros, waits one delay and
    /// goes straight to the time count with no star score.
    /// </summary>
    IEnumerator ScrollEmptyScoreForStars() {
        rewardLine.SetActive(value: true);
        firstRowLeft.text = GameManager.instance.starsTxt;
        firstRowRight.text = "0";
        secondRow.text = "0";
        yield return new WaitForSeconds(TIME_DELAY_BTVN_ROWS);
        StartCoroutine(ScrollScoreForTime(0));
    }
    /// <summary>
    /// Started by the last SplashStar. It counts firstRowRight down from the star score to 0 while
    /// secondRow counts up by the same amount, at SCORE_PER_SECOND scaled by each frame's
    /// deltaTime.
    /// </summary>
    IEnumerator ScrollScoreForStars() {
        int scoreForStars = ScoreManager.GetScoreForStars(StarsManager.StarsCount);
        float score = scoreForStars;
        float curScore = score;
        yield return null;
        firstRowLeft.text = GameManager.instance.starsTxt;
        SoundManager.PlaySound(this, "ScoreCount", loopPlay: true);
        for (; ; ) {
            curScore -= SCORE_PER_SECOND * Time.deltaTime;
            // For a 300 star score, after 1 s curScore is 150, so both rows show 150. Once
            // curScore reaches 0, the exact total is written, the looping sound stops and the time
            // count starts from that total.
            if (curScore > 0) {
                firstRowRight.text = ((int)curScore).ToString();
                secondRow.text = ((int)(score - curScore)).ToString();
                yield return null;
            } else {
                firstRowRight.text = "0";
                secondRow.text = ((int)score).ToString();
                SoundManager.StopSound(this, "ScoreCount");
                StartCoroutine(ScrollScoreForTime((int)score));
                yield break;
            }
        }
    }
    /// <summary>
    /// Counts the time score up on top of scoreForStar while the shown time runs down to 0:0 in the
    /// same proportion.
    /// </summary>
    IEnumerator ScrollScoreForTime(int scoreForStar) {
        float time = GameManager.instance.playTime;
        float score = ScoreManager.GetScoreForTime(time, PlayerProfile.currentLevel);
        float starScore = scoreForStar;
        float curScore = 0;
        yield return new WaitForSeconds(TIME_DELAY_BTVN_ROWS);
        firstRowLeft.text = GameManager.instance.timeTxt;
        firstRowRight.text = time.GetTimeStringFromSeconds();
        secondRow.text = scoreForStar.ToString();
        SoundManager.PlaySound(this, "ScoreCount", loopPlay: true);
        for (; ; ) {
            curScore += SCORE_PER_SECOND * Time.deltaTime;
            // Example: with a time of 60 s and a time score of 300, after 1 s curScore is 150 and
            // factor is 0.5. The row then shows 30 s left and secondRow shows starScore + 150. The
            // division only runs while curScore < score, so a time score of 0 goes straight to the
            // final branch.
            if (curScore < score) {
                float factor = curScore / score;
                firstRowRight.text = (time - (time * factor)).GetTimeStringFromSeconds();
                secondRow.text = ((int)(starScore + curScore)).ToString();
                yield return null;
            } else {
                firstRowRight.text = "0:0";
                secondRow.text = ((int)(starScore + score)).ToString();
                SoundManager.StopSound(this, "ScoreCount");
                // ShowTotalScore is the last step of the chain.
                StartCoroutine(ShowTotalScore());
                yield break;
            }
        }
    }
    IEnumerator ShowTotalScore() {
        yield return new WaitForSeconds(TIME_DELAY_BTVN_ROWS);
        // Hides the per-row labels, so only the total label and secondRow's final sum stay
        // visible.
        firstRowLeft.gameObject.SetActive(value: false);
        firstRowRight.gameObject.SetActive(value: false);
        firstRowTotal.text = GameManager.instance.totalTxt;
        SoundManager.PlaySound(this, "FinalScore");
        // The record inscription is shown only when the cached level state is COMPLETED and
        // ScoreManager reports a changed score for this world.
        if (GameManager.instance.cachedLevelState == LevelState.COMPLETED && ScoreManager.instance.ScoreHasChanged(PlayerProfile.currentLevel.Key)) {
            StartCoroutine(DefferedShowInscription());
        }
    }
    IEnumerator DefferedShowInscription() {
        yield return new WaitForSeconds(TIME_DELAY_BTVN_ROWS);
        SoundManager.PlaySound("Record");
        textRecord.text = GameManager.instance.recordTxt;
        textRecordBack.text = GameManager.instance.recordTxt;
    }
    public void OnMenu() {
        // Menu counts a transition for RateManager and passes showAd false, so it never shows an
        // interstitial, though the BEHOLD check still applies.
        RateManager.instance.IncreaseTransitionCounter();
        ButtonReact(MenuButtonStuff, showAd: false);
    }
    public void OnNext() {
        ButtonReact(NextButtonStuff);
    }
    public void OnReplay() {
        ButtonReact(ReplayButtonStuff);
    }
    public void OnMindFuck() {
        // Removes the extra button, logs the 1-based world and level name, and starts a rewarded
        // video.
        UnityEngine.Object.Destroy(_adButton);
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("Level: ", ValuesConverter.LevelName(PlayerProfile.currentLevel.Key + 1, PlayerProfile.currentLevel.Value + 1));
        AnalyticsManager.LogEventWithArgs("VideoAd User Initiated (new)", args);
        AdManager.instance.ShowAdv(AdManager.AdType.IronSourceRewardedVideo);
    }
    public void SplashStar(int index) {
        // Called once per star with a 0-based index, so particles needs an entry for each index
        // and the animation must be named by the index, for example "1". firstRowRight shows the
        // running star score, (index + 1) * SCORE_FOR_STAR, and the last star (StarsCount - 1)
        // starts ScrollScoreForStars.
        if (index == 0) {
            rewardLine.SetActive(value: true);
        }
        animModel.Play(index.ToString());
        particles[index].enableEmission = true;
        particles[index].Play();
        SoundManager.PlaySound("StarSplash");
        firstRowLeft.text = GameManager.instance.starsTxt;
        firstRowRight.text = ((index + 1) * ScoreManager.SCORE_FOR_STAR).ToString();
        if (index == StarsManager.StarsCount - 1)
            StartCoroutine(ScrollScoreForStars());
    }
    public void Splash() {
        StartCoroutine(ScrollEmptyScoreForStars());
    }
}
