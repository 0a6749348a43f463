using UnityEngine;

/// <summary>
/// Puts an object's model into the static batch or takes it out. A batched model is drawn by the
/// batch, so its own renderers are off; out of the batch they draw it (and can animate).
/// </summary>
public class RenderProxy : CustomBehaviour {
	public void PushToBatcher() {
		SetRenderers(false);
	}

	public void RemoveFromBatcher() {
		SetRenderers(true);
	}

	private void SetRenderers(bool value) {
		foreach (Transform t in transform) {
			Renderer r = t.GetComponent<Renderer>();
			if (r != null) {
				r.enabled = value;
			}
		}
	}
}
