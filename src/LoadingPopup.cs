/*
 * Shows load progress by freezing the "Progress" animation at a fraction of its length.
 */
using UnityEngine;

public class LoadingPopup : PopupBase {
	public Animation animModel;

	public void SetProgress(float rate) {
		// A rate of 0.5 on a 2-second clip gives time 1, and speed 0 holds that frame.
		float timeN = animModel["Progress"].length * rate;

		animModel["Progress"].enabled = true;
		animModel["Progress"].time = timeN;
		animModel["Progress"].speed = 0f;
		animModel.Blend("Progress");
	}
}
