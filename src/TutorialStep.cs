using UnityEngine;

/// <summary>
/// One step of a tutorial: its hint, the events that move it on and the steps that follow it.
/// </summary>
public class TutorialStep : CustomBehaviour {
	public string stepName;
	public TutorialResources resources;
	public TutorialStep nextStep;
	public TutorialStep remindStep;
	public bool instTransition;

	public bool isActive { get { return false; } }

	public bool isRemind { get; set; }

	public void SetCustomTarget(GameObject target) {
	}

	public void LinkEvents(System.Action<TutorialStep, TutorialEvent> callback) {
	}

	public void UnlinkEvents() {
	}

	public void Show() {
	}

	public void Hide() {
	}

	public void HideInstantly() {
	}
}
