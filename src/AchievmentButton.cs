/*
 * Sets up one achievement's grid button and, when it is released, opens the achievement popup with
 * the details gathered. Configure fills the arguments, including "Name" in both states, and points
 * the up-press at OnSelect.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievmentButton : GolButton {

	Dictionary<string, string> _args = new Dictionary<string, string>();

	public void Configure(AchievementDescription desc) {
		if(desc.isDone) {
			//Open
			GameObject achIcon = transform.Find("achievement_icon").gameObject;
			achIcon.SetActive(true);
			achIcon.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Mobile/Particles/Alpha Blended"));
			achIcon.GetComponent<Renderer>().sharedMaterial.SetTexture("_MainTex", Resources.Load("Textures/Ach/" + desc.name) as Texture);

			// Earned achievements carry only this marker; the popup tests for the key, not its
			// value.
			_args.Add("Earned", "Earned");
		}
		else  {
			//Close
			transform.Find("achievement_icon_?").gameObject.SetActive(true);

			_args.Add("Required", desc.required.ToString());
			_args.Add("Progress", desc.progress.ToString());
		}

		_args.Add("Name", desc.name);

		target = gameObject;
		invokeOnUp = "OnSelect";
	}

	void OnSelect() {
		if(SingleScript<InputManager>.instance.guiMoved)
			return;

		PopupManager.instance.ShowPopup(PopupTypes.ACHIEVMENT, _args);
	}

}
