/*
 * Runs the lock over a locked world in the main menu and its three offers: all worlds for money,
 * this world for fireflies, and this world for money. SetUp picks the lock animation by world
 * index, fills in prices and texts, and subscribes to language and purchase events. A money offer
 * plays a movie, logs analytics, shows a loading wheel and starts a store purchase; the firefly
 * offer spends energy locally and calls the purchase handler directly. A finished purchase records
 * ownership in PlayerProfile, disables input and plays the Open clip; OnAnimEnded then re-enables
 * input, refreshes the next lock and destroys this one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LockGUI : MonoBehaviour {
    public TextMesh buttonText;
    public TextMesh buttonText2;
    public TextMesh buttonText3;
    public TextMesh title;
    public GameObject button1;
    public GameObject button2;
    public GameObject button3;

    public AnimationProxy[] lockAnims;

    /// <summary>
    /// Static, so it is shared by every LockGUI; it is set to the lock that last opened a store
    /// purchase.
    /// </summary>
    private static LockGUI purchaseEventSender = null;
    private int _worldNumber;
    private PopupBase _loadingPopup;
    private GameObject _glow;

    void OnDestroy() {
        LocaleManager.LanguageChange_Event -= RefreshTexta;
        PurchaseManager.PurchchaseDone_Event -= OnItemPurchased;
    }

    public void SetUp(int world) {
        _worldNumber = world;

        // Takes the first entry from Extensions.GetAllChildren whose name contains "glow"; _glow
        // stays null if none match.
        var transforms = Extensions.GetAllChildren(lockAnims[_worldNumber].gameObject.transform);
        foreach (var transform in transforms) {
            if (transform.name.Contains("glow")) {
                _glow = transform.gameObject;
                break;
            }
        }
        // lockAnims is indexed by world number, so world must be within its length. Only that
        // world's animation is activated.
        lockAnims[_worldNumber].gameObject.SetActive(true);
        RefreshButony();
        RefreshTexta();
        LocaleManager.LanguageChange_Event += RefreshTexta;
        PurchaseManager.PurchchaseDone_Event += OnItemPurchased;
    }

    public void RefreshTexta() {
        // Until the store product list arrives, prices show "???". Product ids are 1-based, so
        // world index 2 reads "World3".
        string massWorldPrice = PurchaseManager.isProductListReceived 
                ? PurchaseManager.purchaseItems["Worlds"].formattedPrice : "???";
        string curWorldPrice = PurchaseManager.isProductListReceived 
                ? PurchaseManager.purchaseItems["World" + (_worldNumber+1)].formattedPrice : "???";

        // Each localized string uses "*" as the slot for a price or a firefly count.
        buttonText.text = LocaleManager.GetText("AllWorldsUnlockMoney").Replace("*", massWorldPrice);
        if (buttonText2 != null) {
            buttonText2.text = LocaleManager.GetText("CurWorldUnlockFirefly").Replace("*", PlayerProfile.FIREFLIES_TO_BUY.ToString());
        }
        buttonText3.text = LocaleManager.GetText("CurrentWorldUnlockMoney").Replace("*", curWorldPrice);
        title.text = LocaleManager.GetText("more.levels.incoming");
    }

    public void RefreshButony() {
        // The single-world offers appear only once the previous world is unlocked. For world index
        // 1 that is world 0, which IsWorldUnlocked always reports as unlocked.
        if (PlayerProfile.IsWorldUnlocked(_worldNumber - 1)) {
            if (buttonText2 != null) { buttonText2.gameObject.SetActive(true); }
            if (buttonText3 != null) { buttonText3.gameObject.SetActive(true); }
            if (button2 != null) { button2.SetActive(true); }
            if (button3 != null) { button3.SetActive(true); }
        }
        // Under this condition the firefly button object and its label component are destroyed
        // rather than hidden, so later refreshes find them null and skip them.
        if (PlayerProfile.instance[0][6].levelState != LevelState.COMPLETED && !FireflyManager.isFireflyAvailable) {
            Destroy(button2);
            Destroy(buttonText2);
        }
    }

    /// <summary>
    /// Starts a store purchase session: it records this lock as sender, listens for done, cancelled
    /// and failed results, and shows a loading wheel that UnsubscribePurchaseEvents hides.
    /// </summary>
    private void SubscribePurchasesEvents() {
        purchaseEventSender = this;
        PurchaseManager.PurchchaseDone_Event += PurchaseDone_Handler;
        PurchaseManager.PurchaseCancelled_Event += PurchaseCansel_Handler;
        PurchaseManager.PurchaseFailed_Event += PurchaseNotDone_Handler;
        _loadingPopup = NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.LOADING_WHEEL);
    }

    /// <summary>
    /// Each result handler calls this, so only the first result of a session reaches this lock and
    /// the wheel closes.
    /// </summary>
    private void UnsubscribePurchaseEvents() {
        PurchaseManager.PurchchaseDone_Event -= PurchaseDone_Handler;
        PurchaseManager.PurchaseCancelled_Event -= PurchaseCansel_Handler;
        PurchaseManager.PurchaseFailed_Event -= PurchaseNotDone_Handler;
        if (_loadingPopup != null) {
            NonScriptableSingleton<PopupManager>.instance.HidePopup(_loadingPopup);
            _loadingPopup = null;
        }
    }

    private void PurchaseDone_Handler(string obj) {
        UnsubscribePurchaseEvents();
        // Input stays off until OnAnimEnded switches it back on.
        SingleScript<InputManager>.instance.SetEnable(false);
        // A whole-game purchase marks every world bought and destroys the other locks from index 1
        // up; this lock survives to play its own Open clip.
        if (obj == "Worlds" || obj == "UnlockFullGame") {
            NonScriptableSingleton<PlayerProfile>.instance.SetWorldsBought();

            LockGUI worldGUI;
            for (int i = 1; i < PlayerProfile.WORLDS_AMOUNT; i++) {
                worldGUI = SingleScript<MainMenuManager>.instance[i].lockScript;
                if (worldGUI && worldGUI != this) {
                    SingleScript<MainMenuManager>.instance[i].LockWasDestroyed();
                    Destroy(worldGUI.gameObject);
                }
            }
        } else if (obj == ("World" + (_worldNumber + 1))) {
            NonScriptableSingleton<PlayerProfile>.instance.SetWorldBought(_worldNumber, false);
        } else if (obj == ("World" + (_worldNumber + 1) + "F")) {
            NonScriptableSingleton<PlayerProfile>.instance.SetWorldBought(_worldNumber, true);

            const string eventName = "Unlock_demo by Fireflies OK";
            Dictionary<string, string> args = new Dictionary<string, string> { { "WORLD", (_worldNumber + 1).ToString() } };
            AnalyticsManager.LogEventWithArgs(eventName, args);
        }

        // Relies on SetUp having found a glow child.
        _glow.SetActive(false);
        lockAnims[_worldNumber].playClip("Open", AnimPlayMode.FORWARD);
    }

    private void OnItemPurchased(string obj) {
        if (purchaseEventSender != null) {
            return;
        }

        purchaseEventSender = null;
    }

    private void PurchaseNotDone_Handler() {
        UnsubscribePurchaseEvents();

        NonScriptableSingleton<PopupManager>.instance.ShowFailPopup(FailPopupTypes.SERV);
    }

    private void PurchaseCansel_Handler() {
        UnsubscribePurchaseEvents();
    }

    void OnAnimEnded() {
        SingleScript<InputManager>.instance.SetEnable(true);
        SingleScript<CameraController>.instance.ZoomToCurrent();
        // The bound check keeps the +1 index in range, so the last world has no next lock to
        // refresh. The next lock's RefreshButony can now show its single-world offers because this
        // world counts as unlocked.
        if (_worldNumber < (PlayerProfile.WORLDS_AMOUNT - 1) 
                && SingleScript<MainMenuManager>.instance[_worldNumber + 1].lockScript) {
            SingleScript<MainMenuManager>.instance[_worldNumber + 1].lockScript.RefreshButony();
        }
        // The menu is told before the object is destroyed.
        SingleScript<MainMenuManager>.instance[_worldNumber].LockWasDestroyed();
        Destroy(gameObject);
    }

    private void OnLockTap() {
        lockAnims[_worldNumber].playClip("Shake", AnimPlayMode.FORWARD);
    }

    /// <summary>
    /// OnDonate buys all worlds; OnDonateInd buys only this world.
    /// </summary>
    private void OnDonate() {
        StartCoroutine(PlayThenDo(true));
    }

    private void OnDonateInd() {
        StartCoroutine(PlayThenDo(false));
    }

    private void OnFireflies() {
        StartCoroutine(DefferedAct());
    }

    /// <summary>
    /// Waits one frame, then logs the firefly balance, plus the completed-level count when world 0
    /// is not full.
    /// </summary>
    private IEnumerator DefferedAct() {
        yield return null;

        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("FIREFLIES BALANCE: ", FireflyManager.instance.energy.ToString());
        if (PlayerProfile.IsWorldFull(0)) {
            AnalyticsManager.LogEventWithArgs("Unlock_demo by Fireflies pressed (World1 complete)", dict);
        } else {
            dict.Add("LEVELS_COMPLETE: ", PlayerProfile.completedLevels.Count.ToString());
            AnalyticsManager.LogEventWithArgs("Unlock_demo by Fireflies pressed (World1 NOT complete)", dict);
        }

        // Example: with 50 or more energy, 50 is added to the wasted total and saved, and the
        // unlock goes straight to PurchaseDone_Handler with an id such as "World3F" for world
        // index 2, with no store involved. Below 50, the HOARD popup shows instead.
        if (FireflyManager.instance.energy >= PlayerProfile.FIREFLIES_TO_BUY) {
            FireflyManager.IncreaseWasted(PlayerProfile.FIREFLIES_TO_BUY);
            SaveManager.SaveWastedEnergy(FireflyManager.wastedEnergy);
            string productName = "World" + (_worldNumber + 1) + "F";
            PurchaseDone_Handler(productName);
        } else {
            NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.HOARD);
        }
    }

    /// <summary>
    /// Both branches play the same movie and differ only in the analytics event; each timed event
    /// ends two end-of-frame waits after playback starts.
    /// </summary>
    private IEnumerator PlayThenDo(bool full) {
        if (PlayerProfile.IsWorldFull(0)) {
            const string eventName = "Unlock_demo pressed (World1 complete)";
            AnalyticsManager.LogEventSimple(eventName, true);

            Handheld.PlayFullScreenMovie("Bottom/video.mp4", 
                                         Color.black, 
                                         FullScreenMovieControlMode.CancelOnInput, 
                                         FullScreenMovieScalingMode.AspectFit);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            AnalyticsManager.EndEventSimple(eventName);
        } else {
            const string eventName = "Unlock_demo pressed (World1 NOT complete)";
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add("LEVELS_COMPLETE: ", PlayerProfile.GetCompletedLevelsForWorld(0).Length.ToString());
            AnalyticsManager.LogEventWithArgs(eventName, dict, true);

            Handheld.PlayFullScreenMovie("Bottom/video.mp4", 
                                         Color.black, 
                                         FullScreenMovieControlMode.CancelOnInput, 
                                         FullScreenMovieScalingMode.AspectFit);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            AnalyticsManager.EndEventSimple(eventName);
        }

        // The purchase starts only after the movie. full picks "Worlds"; otherwise it uses this
        // world's 1-based id.
        SubscribePurchasesEvents();
        PurchaseManager.MakePurchase(full ? "Worlds" : "World" + (_worldNumber + 1));
    }
}
