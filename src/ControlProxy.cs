using UnityEngine;

/// <summary>
/// Turns touches on an object into its control: moving along an axis, rotating a target or a tap.
/// </summary>
public class ControlProxy : CustomBehaviour {
	public Transform rotateTarget;

	public event System.Action<ControlType> ActivateControl_Event;
	public event System.Action<ControlType> DeactivateControl_Event;
	public event System.Action TouchEndedOnActivated_Event;
	public event System.Action<iPhoneTouch> TouchMoved_Event;
	public event System.Action Teleportation_Event;

	public bool isControlActive { get { return false; } }

	public ControlType controlCaps { get { return default(ControlType); } }

	public Vector3 axis { get { return Vector3.zero; } }

	public void activateByParent() {
	}
}
