using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One step of a tutorial: its hint, the events that move it on and the steps that follow it.
/// Show makes the hint's resources visible after their showDelay, Hide hides them after their
/// hideDelay; the later call wins. While linked, each of its events is reported to the set when
/// its target's object raises it: the completion of an activation, or its state turning
/// ACTIVATED (ACTIVATION_START) or leaving ACTIVATED (DEACTIVATION_START). A custom target is an
/// object made while playing: the events with no target of their own listen to it, and the
/// hint's model stays over it while visible.
/// </summary>
public class TutorialStep : CustomBehaviour {
	public string stepName;
	public TutorialResources resources;
	public TutorialStep nextStep;
	public TutorialStep remindStep;
	public bool instTransition;

	[SerializeField]
	private TutorialEvent[] tutorialEvents = new TutorialEvent[0];

	private bool _isActive;
	private int _visibilityTicket;
	private GameObject _customTarget;
	private List<TutorialEvent> _customEvents = new List<TutorialEvent>();
	private List<EventLink> _links = new List<EventLink>();
	private System.Action<TutorialStep, TutorialEvent> _callback;

	public bool isActive { get { return _isActive; } }

	public bool isRemind { get; set; }

	public void SetCustomTarget(GameObject target) {
		_customTarget = target;

		foreach (TutorialEvent e in tutorialEvents) {
			if (e.eventTarget == null || _customEvents.Contains(e)) {
				e.eventTarget = target;

				if (!_customEvents.Contains(e)) {
					_customEvents.Add(e);
				}
			}
		}
	}

	public void LinkEvents(System.Action<TutorialStep, TutorialEvent> callback) {
		UnlinkEvents();
		_callback = callback;

		foreach (TutorialEvent e in tutorialEvents) {
			if (e.eventTarget == null) {
				continue;
			}

			e.Init();
			LevelObject target = e.component as LevelObject;

			if (target == null) {
				continue;
			}

			EventLink link = new EventLink();
			link.tutorialEvent = e;
			link.target = target;
			link.lastState = target.objectState;

			if (e.eventType == TutorialEventType.ACTIVATION_COMPLETE) {
				TutorialEvent reported = e;
				link.handler = () => Report(reported);
				target.ActivationCompleteEvent += link.handler;
			}

			_links.Add(link);
		}
	}

	public void UnlinkEvents() {
		foreach (EventLink link in _links) {
			if (link.handler != null && link.target != null) {
				link.target.ActivationCompleteEvent -= link.handler;
			}
		}

		_links.Clear();
		_callback = null;
	}

	public void Show() {
		_isActive = true;
		StartCoroutine(SetVisibleRoutine(true, resources != null ? resources.showDelay : 0f, ++_visibilityTicket));
	}

	public void Hide() {
		_isActive = false;
		StartCoroutine(SetVisibleRoutine(false, resources != null ? resources.hideDelay : 0f, ++_visibilityTicket));
	}

	public void HideInstantly() {
		_isActive = false;
		_visibilityTicket++;
		SetVisible(false);
	}

	private void Update() {
		foreach (EventLink link in _links.ToArray()) {
			if (!_links.Contains(link) || link.target == null || link.handler != null) {
				continue;
			}

			LevelObjectState state = link.target.objectState;
			LevelObjectState last = link.lastState;
			link.lastState = state;

			if (state == last) {
				continue;
			}

			if ((link.tutorialEvent.eventType == TutorialEventType.ACTIVATION_START
				&& state == LevelObjectState.ACTIVATED)
				|| (link.tutorialEvent.eventType == TutorialEventType.DEACTIVATION_START
				&& last == LevelObjectState.ACTIVATED)) {

				Report(link.tutorialEvent);
			}
		}

		FollowCustomTarget();
	}

	private void Report(TutorialEvent e) {
		if (_callback != null) {
			_callback(this, e);
		}
	}

	private void FollowCustomTarget() {
		if (_customTarget != null && resources != null
			&& resources.modelObject != null && resources.modelObject.activeSelf) {

			Transform model = resources.modelObject.transform;
			Vector3 targetPos = _customTarget.transform.position;
			model.position = new Vector3(targetPos.x, model.position.y, targetPos.z);
		}
	}

	private IEnumerator SetVisibleRoutine(bool visible, float delay, int ticket) {
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}

		if (ticket == _visibilityTicket) {
			SetVisible(visible);
		}
	}

	private void SetVisible(bool visible) {
		if (resources != null) {
			resources.SetVisible(visible);
		}

		if (visible) {
			FollowCustomTarget();
		}
	}

	private class EventLink {
		public TutorialEvent tutorialEvent;
		public LevelObject target;
		public LevelObjectState lastState;
		public System.Action handler;
	}
}
