using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reads the touches of iPhoneInput each frame, casts them from the scene's cameras and hands
/// them to the touched GolButton, or to the registered listeners and to the subscribers of its
/// events.
/// While a popup is shown only buttons get touches; SetEnable(false) stops all of it.
/// </summary>
public class InputManager : SingleScript<InputManager> {
	public event System.Action<iPhoneTouch, RaycastHit> TouchBegan_Event;
	public event System.Action<iPhoneTouch> TouchMoved_Event;
	public event System.Action<iPhoneTouch> TouchEnded_Event;
	public event System.Action<iPhoneTouch, iPhoneTouch> MultiTouchBegan_Event;
	public event System.Action<iPhoneTouch, iPhoneTouch> MultiTouchMoved_Event;
	public event System.Action MultiTouchEnded_Event;

	/// <summary>
	/// A touch counts as moved once it is this many pixels away from where it began.
	/// </summary>
	const float MOVE_THRESHOLD = 10f;

	/// <summary>
	/// A finger held still this long before it lifts counts as stationary (no inertia).
	/// </summary>
	const float STAT_TIME = 0.1f;

	List<InputListener> _listeners = new List<InputListener>();

	bool _isEnabled = true;
	Component _exclusive;

	int _touchId = -1;
	Vector2 _startPos;
	float _statTime;
	InputListener _touchedListener;
	GolButton _touchedButton;
	bool _isGuiTouch;
	bool _isMulti;

	bool _hasMoved;
	bool _wasStat;
	bool _guiMoved;
	RaycastHit _currentHitInfo;

	public bool guiMoved { get { return _guiMoved; } }

	public bool hasMoved { get { return _hasMoved; } }

	public bool wasStat { get { return _wasStat; } }

	public RaycastHit currentHitInfo { get { return _currentHitInfo; } }

	void Awake() {
		InitialiseInstance();
	}

	public void RegisterListener(InputListener listener) {
		if (!_listeners.Contains(listener))
			_listeners.Add(listener);
	}

	public void SetEnable(bool value) {
		SetEnable(value, null);
	}

	/// <summary>
	/// Off with an exclusive component: touches still reach that one listener or button.
	/// </summary>
	public void SetEnable(bool value, Component exclusive) {
		_isEnabled = value;
		_exclusive = value ? null : exclusive;
		if (!value)
			FreeButton();
	}

	/// <summary>
	/// The touch on a button goes on as a touch begun on the listener: a firefly sent from its
	/// button follows the finger that pressed it. The button still ends with the touch.
	/// </summary>
	public void HandTouchTo(InputListener listener) {
		if (_isGuiTouch) {
			_isGuiTouch = false;
			_touchedListener = listener;
		}
	}

	void Update() {
		int count = iPhoneInput.touches == null ? 0 : System.Math.Min(iPhoneInput.touchCount, iPhoneInput.touches.Length);

		if (count >= 2) {
			iPhoneTouch t1 = iPhoneInput.touches[0];
			iPhoneTouch t2 = iPhoneInput.touches[1];
			if (!_isMulti) {
				_isMulti = true;
				// A second finger ends the single touch: its button is let go and its moves are not
				// followed.
				FreeButton();
				_touchId = -1;
				if (MapAllowed() && MultiTouchBegan_Event != null)
					MultiTouchBegan_Event(t1, t2);
			} else if (t1.phase == TouchPhase.Moved || t2.phase == TouchPhase.Moved) {
				if (MapAllowed() && MultiTouchMoved_Event != null)
					MultiTouchMoved_Event(t1, t2);
			}
			return;
		}

		if (_isMulti) {
			_isMulti = false;
			if (MapAllowed() && MultiTouchEnded_Event != null)
				MultiTouchEnded_Event();
		}

		if (count == 1) {
			iPhoneTouch t = iPhoneInput.touches[0];
			switch (t.phase) {
				case TouchPhase.Began:
					TouchBegan(t);
					break;
				case TouchPhase.Moved:
					if (t.fingerId == _touchId) TouchMoved(t);
					break;
				case TouchPhase.Stationary:
					if (t.fingerId == _touchId) TouchStationary(t);
					break;
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					if (t.fingerId == _touchId) TouchEnded(t);
					break;
			}
		}
	}

	void TouchBegan(iPhoneTouch t) {
		_touchId = t.fingerId;
		_startPos = t.position;
		_statTime = 0f;
		_hasMoved = false;
		_wasStat = false;
		_guiMoved = false;

		RaycastHit hit;
		Cast(t.position, out hit);
		_currentHitInfo = hit;
		_touchedButton = ButtonOf(hit);
		_touchedListener = ListenerOf(hit);
		_isGuiTouch = _touchedButton != null;

		if (_isGuiTouch) {
			GolButton button = _touchedButton;
			if (Allowed(button)) {
				button.OnTouchDown();
				// Let go inside its own press (SetEnable(false)), it switched its pressed body on
				// after that: let it go again.
				if (_touchedButton != button && button)
					button.OnFree();
			} else
				_touchedButton = null;
			return;
		}

		foreach (InputListener l in LiveListeners()) {
			if (Allowed(l))
				l.OnTouchBegan(t, hit, l == _touchedListener);
		}
		if (MapAllowed() && TouchBegan_Event != null)
			TouchBegan_Event(t, hit);
	}

	void TouchMoved(iPhoneTouch t) {
		_statTime = 0f;
		_wasStat = false;
		if ((t.position - _startPos).magnitude > MOVE_THRESHOLD)
			_hasMoved = true;

		if (_isGuiTouch) {
			_guiMoved = _hasMoved;
			// A finger that slides off the button lets it go.
			RaycastHit hit;
			Cast(t.position, out hit);
			if (_touchedButton != null && ButtonOf(hit) != _touchedButton)
				FreeButton();
			return;
		}

		foreach (InputListener l in LiveListeners()) {
			if (Allowed(l))
				l.OnTouchMoved(t, l == _touchedListener);
		}
		if (MapAllowed() && TouchMoved_Event != null)
			TouchMoved_Event(t);
	}

	void TouchStationary(iPhoneTouch t) {
		_statTime += Time.deltaTime;
		if (_statTime >= STAT_TIME)
			_wasStat = true;

		if (_isGuiTouch)
			return;

		RaycastHit hit;
		Cast(t.position, out hit);
		InputListener l = ListenerOf(hit);
		if (l != null && Allowed(l))
			l.OnTouchStationary(t);
	}

	void TouchEnded(iPhoneTouch t) {
		_touchId = -1;

		RaycastHit hit;
		Cast(t.position, out hit);

		GolButton button = _touchedButton;
		_touchedButton = null;
		// Released on the button it presses it; elsewhere, or cancelled, it only lets it go.
		if (button != null) {
			if (t.phase == TouchPhase.Ended && ButtonOf(hit) == button && Allowed(button)) {
				button.OnTouchUp();
			}
			if (button)
				button.OnFree();
		}
		if (_isGuiTouch) {
			_isGuiTouch = false;
			return;
		}

		InputListener l = ListenerOf(hit);
		if (l != null && Allowed(l))
			l.OnTouchEnded(t);
		// The listener the touch began on hears its end too, wherever the finger lifts.
		if (_touchedListener && _touchedListener != l && Allowed(_touchedListener))
			_touchedListener.OnTouchEnded(t);
		if (MapAllowed() && TouchEnded_Event != null)
			TouchEnded_Event(t);
		_touchedListener = null;
	}

	void FreeButton() {
		if (_touchedButton)
			_touchedButton.OnFree();
		_touchedButton = null;
	}

	/// <summary>
	/// The map (listeners and events) hears touches only while input is on and no popup is shown.
	/// </summary>
	bool MapAllowed() {
		return _isEnabled && !NonScriptableSingleton<PopupManager>.instance.isPopup;
	}

	bool Allowed(GolButton button) {
		return _isEnabled || IsExclusive(button);
	}

	bool Allowed(InputListener listener) {
		return MapAllowed() || IsExclusive(listener);
	}

	bool IsExclusive(Component c) {
		return _exclusive && c && (c == _exclusive || c.gameObject == _exclusive.gameObject);
	}

	List<InputListener> LiveListeners() {
		_listeners.RemoveAll(x => !x);
		return _listeners.FindAll(x => x.enabled && x.gameObject.activeInHierarchy);
	}

	/// <summary>
	/// Casts from the enabled cameras, the one drawn on top first, each against the layers it
	/// shows: the popups' camera is drawn over the map's.
	/// </summary>
	static bool Cast(Vector2 position, out RaycastHit hit) {
		hit = default(RaycastHit);
		Camera[] cameras = Camera.allCameras;
		System.Array.Sort(cameras, (a, b) => b.depth.CompareTo(a.depth));
		foreach (Camera cam in cameras) {
			Ray ray = cam.ScreenPointToRay(position);
			if (Physics.Raycast(ray.origin, ray.direction, out hit, float.MaxValue, cam.cullingMask))
				return true;
		}
		return false;
	}

	static GolButton ButtonOf(RaycastHit hit) {
		if (hit.collider == null)
			return null;
		GolButton button = hit.collider.GetComponent<GolButton>();
		return button && button.enabled ? button : null;
	}

	static InputListener ListenerOf(RaycastHit hit) {
		if (hit.collider == null)
			return null;
		InputListenerHolder holder = hit.collider.GetComponent<InputListenerHolder>();
		if (holder != null && holder.listener)
			return holder.listener;
		return hit.collider.GetComponent<InputListener>();
	}
}
