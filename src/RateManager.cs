using UnityEngine;

public class RateManager : NonScriptableSingleton<RateManager> {
    private readonly int LEVEL_CHE = 10;
    private readonly int TRANSITION_INTERVAL = 5;
    private bool _later;
    private bool _isDisabled;
    private int _menuTransaction;

    public RateManager() {
        _isDisabled = SaveManager.GetRateState();
        if (!_isDisabled) {
            _later = SaveManager.IsAlreadyLaterPressed();
            _menuTransaction = SaveManager.GetTransitionCount();
        }
    }

    public void IncreaseTransitionCounter() {
        if (_later) {
            _menuTransaction++;
            SaveManager.SaveTransitionCount(
                _menuTransaction);
        }
    }

    public void Done() {
        SaveManager.SaveRateState();
        _isDisabled = true;
    }

    public void Rate() {
        Done();
        // open your game page;
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.elnodor.godoflight");
    }

    public void Later() {
        _later = true;
        _menuTransaction = 0;
        SaveManager.SaveTransitionCount(
            _menuTransaction);
        SaveManager.SaveAlreadyLaterPressed();
    }

    public void CheckRatePopup() {
        if (!_isDisabled && PlayerProfile.GetCompletedLevelsForWorld(0).
            Length >= LEVEL_CHE && (!_later ||
            _menuTransaction >= TRANSITION_INTERVAL)) {
            NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.RATE, true);
        }
    }
}
