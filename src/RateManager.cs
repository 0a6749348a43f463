/*
 * Decides when to show the rating popup and stores the player's choice through SaveManager. The
 * popup needs at least ten completed levels in world 0 and rating not yet disabled. After Later,
 * it also waits for five counted menu transitions.
 */
using UnityEngine;

public class RateManager : NonScriptableSingleton<RateManager> {
    private readonly int LEVELS_BEFORE_RATE = 10;
    private readonly int TRANSITION_INTERVAL = 5;
    private bool _later;
    private bool _isDisabled;
    private int _menuTransitions;

    /// <summary>
    /// When rating is already disabled, the later flag and counter are not loaded, because
    /// CheckRatePopup stops on _isDisabled first.
    /// </summary>
    public RateManager() {
        _isDisabled = SaveManager.GetRateState();
        if (!_isDisabled) {
            _later = SaveManager.IsAlreadyLaterPressed();
            _menuTransitions = SaveManager.GetTransitionCount();
        }
    }

    /// <summary>
    /// Transitions are counted only after Later; before that, the popup needs none.
    /// </summary>
    public void IncreaseTransitionCounter() {
        if (_later) {
            _menuTransitions++;
            SaveManager.SaveTransitionCount(
                _menuTransitions);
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
        _menuTransitions = 0;
        SaveManager.SaveTransitionCount(
            _menuTransitions);
        SaveManager.SaveAlreadyLaterPressed();
    }

    /// <summary>
    /// Example: 12 completed levels, Later pressed and 4 transitions shows nothing; the fifth
    /// transition makes the popup show again.
    /// </summary>
    public void CheckRatePopup() {
        if (!_isDisabled && PlayerProfile.GetCompletedLevelsForWorld(0).
            Length >= LEVELS_BEFORE_RATE && (!_later ||
            _menuTransitions >= TRANSITION_INTERVAL)) {
            NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.RATE, true);
        }
    }
}
