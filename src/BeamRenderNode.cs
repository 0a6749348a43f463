using UnityEngine;

/// <summary>
/// The mesh of a beam's ray.
/// </summary>
public class BeamRenderNode : RenderNode {
	public BeamRenderNode(Vector3[] shape, float width, float height) {
	}

	public void SetBeam(BeamType type, BeamColor color, BeamIntensity intensity) {
	}

	public void SetColor(BeamColor c) {
	}

	public void SetIntensity(BeamIntensity i) {
	}

	public void SetShape(Vector3[] shape) {
	}

	public void SetUVStart(float uv) {
	}
}
