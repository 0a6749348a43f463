using UnityEngine;

/// <summary>
/// The level's finish bud. It is lit like any receiver; a tap on it is reported (TapEvent), and
/// the finish it offers can be blocked (the tutorials do so until their steps are done).
/// </summary>
public class BudObject : BeamReciever {
	/// <summary>
	/// The turn about the vertical of the stars sitting in the bud's star places, by place.
	/// </summary>
	public static float[] FIN_STAR_ROT = new float[] { 30f, 0f, -30f };

	public Transform[] starPlaces;

	private bool _isFinishBlocked;

	public event System.Action TapEvent;

	public bool isFinishBlocked { get { return _isFinishBlocked; } }

	public void BlockFinish() {
		_isFinishBlocked = true;
	}

	public void UnblockFinish() {
		_isFinishBlocked = false;
	}

	/// <summary>
	/// The bud takes taps from the start; a tap ends on its control.
	/// </summary>
	protected override void PostConstructObject() {
		if (_controlProxy != null) {
			_controlProxy.activateByParent();
			_controlProxy.TouchEndedOnActivated_Event += OnTap;
		}
	}

	private void OnTap() {
		if (TapEvent != null) {
			TapEvent();
		}
	}
}
