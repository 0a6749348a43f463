using UnityEngine;

/// <summary>
/// Reads touches and hands them to the registered listeners and to the subscribers of its events.
/// </summary>
public class InputManager : SingleScript<InputManager> {
	public event System.Action<iPhoneTouch, RaycastHit> TouchBegan_Event;
	public event System.Action<iPhoneTouch> TouchMoved_Event;
	public event System.Action<iPhoneTouch> TouchEnded_Event;
	public event System.Action<iPhoneTouch, iPhoneTouch> MultiTouchBegan_Event;
	public event System.Action<iPhoneTouch, iPhoneTouch> MultiTouchMoved_Event;
	public event System.Action MultiTouchEnded_Event;

	public bool guiMoved { get { return false; } }

	public bool hasMoved { get { return false; } }

	public bool wasStat { get { return false; } }

	public RaycastHit currentHitInfo { get { return default(RaycastHit); } }

	public void RegisterListener(InputListener listener) {
	}

	public void SetEnable(bool value) {
	}

	public void SetEnable(bool value, Component exclusive) {
	}
}
