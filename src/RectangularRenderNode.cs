using UnityEngine;

/// <summary>
/// A square plane: a beam's end halo, a star's halo or a solution object's ghost.
/// </summary>
public class RectangularRenderNode : RenderNode {
	public RectangularRenderNode(Vector3 position) {
	}

	public RectangularRenderNode(Vector3 position, Material material, float height) {
	}

	public void SetColor(BeamColor c) {
	}

	public void SetDarkColor() {
	}

	public void SetDefaultColor() {
	}

	public void SetDirection(Vector3 dir) {
	}

	public void SetPosition(Vector3 pos) {
	}

	public void SetSize(float size) {
	}
}
