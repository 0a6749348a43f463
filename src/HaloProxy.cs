using UnityEngine;

/// <summary>
/// The glow around an object.
/// </summary>
public class HaloProxy : CustomBehaviour {
	public void Setup(HaloProxyParams p) {
	}

	public void SetSize(float size) {
	}

	public void GlowUp() {
	}

	public void UpdatePosition(Vector3 pos) {
	}
}
