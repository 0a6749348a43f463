/*
 * Shows credits with the version number. Outside the "CSOpening" scene it turns off the child
 * camera named "Camera" under the camera controller; in that scene it turns off the opening
 * cutscene camera instead. Closing turns the same camera back on and, if an input manager exists,
 * re-enables input.
 */
using UnityEngine;

public class CreditsPopup : PopupBase
{
	public TextMesh ver;
	Camera _mainCamera;
	Camera _labelCamera;

	public override void BuildGUI() {
		if(Application.loadedLevelName != "CSOpening") {
			_mainCamera = SingleScript<CameraController>.instance.GetComponent<Camera>();
			_labelCamera = SingleScript<CameraController>.instance.transform.Find("Camera").gameObject.GetComponent<Camera>();

			_labelCamera.gameObject.SetActive(false);
		}else{
			SingleScript<CSOpenCutscene>.instance.cam.SetActive(false);
		}

		AnalyticsManager.LogEventSimple("Go to credits");
		ver.text = "Version " + GlobalConfig.VERSION;
	}

	protected override void CloseGUI() {
		if(Application.loadedLevelName != "CSOpening") {
			// _labelCamera is only assigned in BuildGUI, so closing depends on BuildGUI having run
			// in this same scene.
			_labelCamera.gameObject.SetActive(true);
		}else{
			SingleScript<CSOpenCutscene>.instance.cam.SetActive(true);
		}

		if(!SingleScript<InputManager>.isNull)
			SingleScript<InputManager>.instance.SetEnable(true);
	}

	void OnBack() {
		NonScriptableSingleton<PopupManager>.instance.HidePopup(this);
	}

}
