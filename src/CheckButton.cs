/*
 * A GolButton variant with a check mark object that Activate and Deactivate show or hide.
 */
using UnityEngine;

public class CheckButton : GolButton
{
	public GameObject checkBox;
	public GameObject backButtonOn;
	public GameObject backButtonOff;

	/// <summary>
	/// When set in the inspector, these objects replace the pressed and released visuals.
	/// </summary>
	public void Awake() {
		if(backButtonOn != null)
			buttonOn = backButtonOn;

		if(backButtonOff != null)
			buttonOff = backButtonOff;
	}

	public void Activate() {
		checkBox.SetActive(true);
	}

	public void Deactivate() {
		checkBox.SetActive(false);
	}
}
