using UnityEngine;

/// <summary>
/// A strip mesh along a path: a solution beam's ghost.
/// </summary>
public class SplineRenderNode : RenderNode {
	public SplineRenderNode(Vector3[] shape, Material material, float width, float height, float uvScale) : base("SplineNode", material) {
		BuildStrip(shape, width, height, 0f, uvScale);
	}
}
