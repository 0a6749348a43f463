/*
 * Runs a level's sequence of TutorialStep objects as a scene singleton that subclasses extend
 * through CustomInit, OnEvent and OnActivateStep. Start runs CustomInit, then starts the first
 * step at once, when the player's beam is enabled, or when a helper object finishes activating.
 * ActivateStep shows a step, links its events to RecieveEvent and arms its remind step.
 * RecieveEvent hides or reshows steps and moves to nextStep on a completing event, while Update
 * shows the remind step after remindTime seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialSetBase : SingleScript<TutorialSetBase> {
	public TutorialStartCondition startContition;
	public GameObject activationHelper;
	public TutorialStep[] tutorialSteps;
	private Dictionary<TutorialEventType, string> _eventTypes;
	protected TutorialStep _currentStep;
	protected TutorialStep _delayedPrevStep;
	private float _remindTimeStart;

	/// <summary>
	/// Every enum value is added in Awake, so each value maps to its own name.
	/// </summary>
	public string this[TutorialEventType index] => _eventTypes[index];

	private void Awake() {
		InitialiseInstance();

		var values = Enum.GetValues(typeof (
			TutorialEventType));

		_eventTypes = new Dictionary<TutorialEventType, string>(values.Length);

		foreach (TutorialEventType valName in values) {
			_eventTypes.Add(valName, valName.ToString());
		}
	}

	private void Start() {
		CustomInit();

		switch (startContition) {
			case TutorialStartCondition.INSTANTLY:
				Activate();

				break;
			case TutorialStartCondition.AFTER_PLAYER:
				SingleScript<Player>.instance.beamEnableEvent
					+= Activate;

				break;
			case TutorialStartCondition.AFTER_ACTIVATION:
				activationHelper.GetComponent<LevelObject>().
					ActivationCompleteEvent += Activate;

				break;
		}
	}

	private void Update() {
		if (_currentStep && _currentStep.isActive
			&& _currentStep.remindStep
			&& !_currentStep.remindStep.isActive
			&& Time.time - _remindTimeStart >= TutorialSettings.
			remindTime) {

			_currentStep.remindStep.Show();
		}
	}

	protected virtual void CustomInit() {
	}

	/// <summary>
	/// Removes both start subscriptions so the set starts once under any start condition; the null
	/// check covers sets without an activation helper.
	/// </summary>
	public void Activate() {
		Activate(0);

		if (activationHelper != null)
			activationHelper.GetComponent<LevelObject>().
				ActivationCompleteEvent -= Activate;

		SingleScript<Player>.instance.beamEnableEvent -= Activate;
	}

	public void Activate(int stage) {
		ActivateStep(tutorialSteps[stage], false);
	}

	protected void ActivateStep(TutorialStep step,
		GameObject externalTarget,
		bool remind = false) {

		// The external target replaces the step's own target before its events are linked.
		step.SetCustomTarget(externalTarget);
		ActivateStep(step, remind);
	}

	protected void ActivateStep(TutorialStep step,
		bool remind = false) {

		// A remind step only has its events linked and is neither shown nor made current; its
		// events hide it and restart the remind timer.
		step.isRemind = remind;
		step.LinkEvents(RecieveEvent);

		if (!remind) {
			_currentStep = step;
			_remindTimeStart = Time.time;
			step.Show();
			AnalyticsManager.LogStartTutorialStage(step.stepName);
			OnActivateStep(_currentStep);

			if (_currentStep.remindStep != null) {
				ActivateStep(_currentStep.remindStep, true);
			}

			// With instTransition, the step is shown, then hidden and replaced by its next step in
			// the same call. A nonzero hideDelay keeps it in _delayedPrevStep until the next
			// completion hides it instantly.
			if (_currentStep.nextStep != null && _currentStep.instTransition) {
				_currentStep.Hide();
				_currentStep.UnlinkEvents();

				if (_currentStep.resources.hideDelay != 0) {
					_delayedPrevStep = _currentStep;
				}

				ActivateStep(_currentStep.nextStep, false);
			}
		}
	}

	protected virtual void OnEvent(GameObject sender, TutorialEventType eventType, bool isCompleteEvent) {
	}

	protected virtual void OnActivateStep(TutorialStep step) {
	}

	/// <summary>
	/// Handles events from the current step and from its remind step.
	/// </summary>
	private void RecieveEvent(TutorialStep owner, TutorialEvent e) {
		if (owner.isRemind) {
			owner.Hide();
			_remindTimeStart = Time.time;

			return;
		}

		if (e.eventGoal == TutorialEventGoal.DEACTIVATE) {
			_currentStep.Hide();

			if (_currentStep.remindStep != null) {
				_currentStep.remindStep.Hide();
			}
		}
		else if (e.eventGoal == TutorialEventGoal.REACTIVATE) {
			_currentStep.Show();
		}

		OnEvent(e.eventTarget, e.eventType, e.isCompleteEvent);

		// On completion the step is logged and unlinked, its remind step is cleared, and any
		// delayed previous step is hidden; with no nextStep the set stays on this step.
		if (e.isCompleteEvent) {
			AnalyticsManager.LogFinishTutorialStage(_currentStep.stepName);
			_currentStep.UnlinkEvents();

			if (_currentStep.remindStep != null) {
				_currentStep.remindStep.Hide();
				_currentStep.remindStep.UnlinkEvents();
			}

			if (_delayedPrevStep != null) {
				_delayedPrevStep.HideInstantly();
				_delayedPrevStep = null;
			}

			if (_currentStep.nextStep != null) {
				ActivateStep(_currentStep.nextStep, false);
			}
		}

		// Invoke with zero delay runs the named method on this component later rather than inside
		// this call.
		if (e.additionalCall != string.Empty) {
			Invoke(e.additionalCall, 0f);
		}
	}
}
