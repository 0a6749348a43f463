/*
 * Firefly tutorial that runs only when free energy is available; otherwise it destroys itself and
 * turns input back on. Step7-1 waits for a firefly to be enabled, then limits input to that
 * firefly and aims the next step at it. Step7-3 moves on after five seconds. Step7-4 shows the
 * firefly button and ends when the firefly reaches the zone or is destroyed by its timer, which
 * restores input and the zone collider.
 */
using UnityEngine;

public class TutorialSet1_7 : TutorialSetBase {
    private FireflyController _controller;
    private FireflySpawner _spawner;

    protected override void CustomInit() {
        if (FireflyManager.isFreeEnergyAvail) {
            Activate();
        }
        else {
            Destroy(gameObject);
            SingleScript<InputManager>.instance.SetEnable(true);
        }
    }

    protected override void OnActivateStep(TutorialStep step) {
        switch (step.name) {
            case "Step7-1":
                // _spawner is set only here, and Step7-4 and LastStep use it, so Step7-1 must run
                // before them.
                _spawner = FindObjectOfType(typeof(FireflySpawner)) as FireflySpawner;
                _spawner.FireflyEnable_Event += FireflyCallback;
                break;
            case "Step7-3":
                Invoke("Activate7_4", 5f);
                break;
            case "Step7-4":
                SingleScript<GameGUI>.instance.fireflyButton.SetActive(true);
                _spawner.MoveToZone_Event += MoveToZoneCallback;
                // Relies on _controller, which FireflyCallback set when the firefly was enabled.
                _controller.FireflyDisable_Event += FireflyDisableCallback;
                break;
        }
    }

    private void FireflyCallback(FireflyController controller) {
        // Unsubscribes at once so only the first firefly enabled drives the tutorial.
        _spawner.FireflyEnable_Event -= FireflyCallback;
        _controller = controller;
        SingleScript<InputManager>.instance.SetEnable(
            false, _controller);
        SingleScript<GameGUI>.instance.fireflyButton.SetActive(false);
        // The zone stays disabled until LastStep turns it back on.
        _spawner.zoneCollider.enabled = false;

        _currentStep.Hide();
        ActivateStep(_currentStep.nextStep, _controller.gameObject);

        SingleScript<InputManager>.instance.TouchEnded_Event += OnTouchEndStep2;
    }

    private void OnTouchEndStep2(iPhoneTouch t) {
        SingleScript<InputManager>.instance.TouchEnded_Event -= OnTouchEndStep2;
    }

    private void Activate7_4() {
        _currentStep.Hide();
        ActivateStep(_currentStep.nextStep);
    }

    private void MoveToZoneCallback() {
        LastStep();
    }

    private void FireflyDisableCallback(bool isTimedDestroy) {
        // A destruction that is not timed leaves the tutorial on this step.
        if (isTimedDestroy) {
            LastStep();
        }
    }

    /// <summary>
    /// Removes both finishing handlers, so whichever of the zone or timer events comes first ends
    /// the tutorial once.
    /// </summary>
    private void LastStep() {
        _currentStep.Hide();
        _currentStep.UnlinkEvents();
        ActivateStep(_currentStep.nextStep);
        _spawner.zoneCollider.enabled = true;
        _spawner.MoveToZone_Event -= MoveToZoneCallback;
        _controller.FireflyDisable_Event -= FireflyDisableCallback;
        SingleScript<InputManager>.instance.SetEnable(true);
    }
}
