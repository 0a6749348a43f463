/*
 * Touch button that swaps between the child visuals "button_body" and "button_body_ON" and sends
 * named messages to a target object. Touch down marks the button as in action, sends invokeOnDown
 * if set, shows the pressed visual and records the time. Touch up sends invokeOnUp, plays a click
 * sound and shows the released visual. With a positive reactionTime, holding the button longer
 * than that sends helperMethod from Update. Every sent action clears the in-action flag, restores
 * the released visual and raises OnAction_Event.
 */
using UnityEngine;
using System;
using System.Linq;
public class GolButton : CustomBehaviour
{
	public enum ReactionType
	{
		UP,
		DOWN
	}

	/// <summary>
	/// Any value that is not above zero, such as the default -1, disables the hold action.
	/// </summary>
	public float reactionTime = -1;
	public bool playSound = true;

	public GamepadButtonControl gamepadControl;
	public bool selectedByGamepadBtDefault;
	public bool notSelectableByGamepad;

	public GameObject target;
	public string invokeOnDown;
	public string invokeOnUp;
	public string helperMethod;

	protected GameObject buttonOn;
	protected GameObject buttonOff;

	protected GameObject selector;

	float _startTouchTime;

	bool _isInAction;

	public event Action OnAction_Event;

	public void Awake() {
		Transform[] children = transform.GetAllChildren();
		// Both children must exist, because First throws when no element matches.
		buttonOff = children.First(x => x.name == "button_body").gameObject;
		buttonOn = children.First(x => x.name == "button_body_ON").gameObject;

		var selectorTemp = transform.Find("button_selector");
		if(selectorTemp != null) {
			selector = selectorTemp.gameObject;
			selector.SetActive(false);
		}
	}

	public void OnTouchDown() {
		_isInAction = true;

		if(invokeOnDown != string.Empty)
			OnAction(invokeOnDown);

		SwitchButtonOn(true);
		_startTouchTime = Time.time;
	}

	public void OnTouchUp() {
		if(invokeOnUp != string.Empty)
			OnAction(invokeOnUp);

		if(playSound)
			SoundManager.PlaySound("Button");

		SwitchButtonOn(false);
	}

	void Update() {
		if(_isInAction && reactionTime > 0 && Time.time - _startTouchTime > reactionTime) {
			OnAction(helperMethod);
		}
	}

	public void OnFree() {
		SwitchButtonOn(false);
		_isInAction = false;
	}

	void OnAction(string method) {
		// Clearing the flag first means Update sends the hold action only once per press.
		_isInAction = false;

		if(target != null) {
			// With DontRequireReceiver, a target that lacks the method is passed over silently.
			target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		} else {
			Debug.LogError("Target is null!");
		}

		SwitchButtonOn(false);

		if(OnAction_Event != null)
			OnAction_Event();
	}

	void SwitchButtonOn(bool on) {
		if(buttonOn != null) {
			buttonOn.gameObject.SetActive(on);
		}

		if(buttonOff != null) {
			buttonOff.gameObject.SetActive(!on);
		}
	}
}
