using UnityEngine;

/// <summary>
/// Turns touches on an object into its control: moving along an axis, rotating a target or a tap.
/// It takes touches only once its owner has enabled it (activateByParent). A touch that begins on
/// it activates the control until the touch ends.
/// </summary>
public class ControlProxy : InputListener {
	/// <summary>
	/// Degrees turned per screen point of horizontal drag.
	/// </summary>
	private const float ROTATE_SPEED = 0.5f;
	/// <summary>
	/// Moving objects settle on this grid along their axis when the touch ends.
	/// </summary>
	private const float MOVE_STEP = 10f;

	public Transform rotateTarget;

	[SerializeField]
	private ControlType _controlCaps = ControlType.STATIC;
	[SerializeField]
	private Vector3 _axis = Vector3.right;
	[SerializeField]
	private float _moveLimit = 100f;

	private bool _isEnabled;
	private bool _isActive;
	private Vector3 _startPosition;

	public event System.Action<ControlType> ActivateControl_Event;
	public event System.Action<ControlType> DeactivateControl_Event;
	public event System.Action TouchEndedOnActivated_Event;
	public event System.Action<iPhoneTouch> TouchMoved_Event;
	public event System.Action Teleportation_Event;

	public bool isControlActive { get { return _isActive; } }

	public ControlType controlCaps { get { return _controlCaps; } }

	public Vector3 axis { get { return transform.TransformDirection(_axis).normalized; } }

	protected override void Init() {
		_startPosition = transform.position;
	}

	/// <summary>
	/// The owner lets the control take touches from now on.
	/// </summary>
	public void activateByParent() {
		_isEnabled = true;
	}

	protected override void onTouchBegan(iPhoneTouch t, RaycastHit hitInfo, bool isReallyTouched = true) {
		if (!_isEnabled || !isReallyTouched || _isActive) {
			return;
		}
		_isActive = true;
		if (ActivateControl_Event != null) {
			ActivateControl_Event(_controlCaps);
		}
	}

	protected override void onTouchMoved(iPhoneTouch t, bool isSameTouchAsSelection = false) {
		if (!_isActive) {
			return;
		}
		if (_controlCaps == ControlType.MOVING) {
			// The drag is read in the level's plane (screen x to world x, screen y to world z) and
			// only its part along the axis moves the object, within the limit from its start.
			Vector3 drag = new Vector3(t.deltaPosition.x, 0f, t.deltaPosition.y);
			Vector3 dir = axis;
			Vector3 offset = transform.position + dir * Vector3.Dot(drag, dir) - _startPosition;
			float along = System.Math.Max(-_moveLimit, System.Math.Min(_moveLimit, Vector3.Dot(offset, dir)));
			transform.position = _startPosition + dir * along;
		} else if (rotateTarget != null) {
			rotateTarget.rotation = Quaternion.Euler(0f, t.deltaPosition.x * ROTATE_SPEED, 0f) * rotateTarget.rotation;
		}
		if (TouchMoved_Event != null) {
			TouchMoved_Event(t);
		}
	}

	protected override void onTouchEnded(iPhoneTouch t) {
		if (!_isActive) {
			return;
		}
		_isActive = false;
		if (_controlCaps == ControlType.MOVING) {
			Vector3 dir = axis;
			float along = Vector3.Dot(transform.position - _startPosition, dir);
			float snapped = (float)System.Math.Round(along / MOVE_STEP) * MOVE_STEP;
			if (!Mathf.Approximately(along, snapped)) {
				transform.position = _startPosition + dir * snapped;
				if (Teleportation_Event != null) {
					Teleportation_Event();
				}
			}
		}
		if (TouchEndedOnActivated_Event != null) {
			TouchEndedOnActivated_Event();
		}
		if (DeactivateControl_Event != null) {
			DeactivateControl_Event(_controlCaps);
		}
	}
}
