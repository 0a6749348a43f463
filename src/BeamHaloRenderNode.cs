using UnityEngine;

/// <summary>
/// The glow mesh along a beam's ray.
/// </summary>
public class BeamHaloRenderNode : RenderNode {
	public BeamHaloRenderNode(Vector3[] shape, float width) {
	}

	public void SetColor(BeamColor c) {
	}

	public void SetDarkColor() {
	}

	public void SetDefaultColor() {
	}

	public void SetShape(Vector3[] shape) {
	}
}
