/*
 * Drives the in-game firefly and pause buttons. Awake decides once whether the firefly control is
 * hidden. SetFireflySpawner must then be called to place the spawner under the button and store
 * it; when the control is enabled, it also ties the energy label to FireflyManager's update event,
 * which OnDestroy releases. OnFirefly and OnFireflyUp forward touches to the stored spawner, so
 * they rely on that call having happened.
 */
using UnityEngine;

public class GameGUI : SingleScript<GameGUI> {
    public GameObject fireflyButton;
    public Collider fireflyButtonCollider;
    public GameObject fireflyIcon;
    public GameObject pauseButton;
    public TextMesh fireflyEnergy;
    public ParticleSystem fireflyReminder;

    private FireflySpawner _spawner;
    private bool _fireflyDisabled = false;
	
	void Awake () {
        InitialiseInstance();
        // The control is hidden only when all three hold: world 0's level index 6 is not
        // completed, no firefly is available, and the current level index is below 6. If any one
        // fails, the button stays shown.
        if (NonScriptableSingleton<PlayerProfile>.instance[0][6].levelState != LevelState.COMPLETED && !FireflyManager.isFireflyAvailable) {
            if (PlayerProfile.currentLevel.Value < 6) {
                _fireflyDisabled = true;
                fireflyButton.SetActive(false);
            }
        }
	}
	
	void Start () {
	}

    public void SetFireflySpawner(FireflySpawner spawner) {
        // The spawner keeps its own height but takes the button's x and z.
        spawner.transform.position = new Vector3(fireflyButton.transform.position.x,
                                                 spawner.transform.position.y,
                                                 fireflyButton.transform.position.z);
        _spawner = spawner;
        if (!_fireflyDisabled) {
            fireflyEnergy.text = FireflyManager.instance.energy.ToString();
            FireflyManager.UpdateEnergy_Event += UpdateEnergyLabel;
        } else {
            // A disabled control shows an empty label and never subscribes to energy updates.
            fireflyEnergy.text = string.Empty;
        }
    }

    void OnDestroy() {
        FireflyManager.UpdateEnergy_Event -= UpdateEnergyLabel;
    }

    public void OnPause() {
        NonScriptableSingleton<PopupManager>.instance.ShowPopup(PopupTypes.PAUSE);    // show paused popup
    }

    public void OnFirefly() {
        HideReminder();
        _spawner.OnTouch();
    }
    public void OnFireflyUp() {
        _spawner.OnTouchUp();
    }

    public void HideFirefly(bool hide) {
        fireflyIcon.SetActive(!hide);
    }

    public void ShowReminder() {
        if (!_fireflyDisabled) {
            // Reminder particles never play while the control is disabled.
            fireflyReminder.Play();
        }
    }

    public void HideReminder() {
        fireflyReminder.Stop();
    }

    private void UpdateEnergyLabel() {
        fireflyEnergy.text = FireflyManager.instance.energy.ToString();
    }
}
