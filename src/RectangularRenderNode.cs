using UnityEngine;

/// <summary>
/// A square plane: a beam's end halo, a star's halo or a solution object's ghost. Its size is the
/// side of the square; a size of 0 hides it.
/// </summary>
public class RectangularRenderNode : RenderNode {
	public RectangularRenderNode(Vector3 position) : this(position, null, BeamObject.HEIGHT_POSITION) {
	}

	public RectangularRenderNode(Vector3 position, Material material, float height) : base("RectangularNode", material) {
		_gameObject.transform.position = new Vector3(position.x, height, position.z);
		Mesh mesh = _meshFilter.mesh;
		mesh.vertices = new Vector3[] {
			new Vector3(-0.5f, 0f, -0.5f),
			new Vector3(-0.5f, 0f, 0.5f),
			new Vector3(0.5f, 0f, 0.5f),
			new Vector3(0.5f, 0f, -0.5f)
		};
		mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
		mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
		SetSize(0f);
	}

	public void SetColor(BeamColor c) {
		SetHaloTint(ValuesConverter.GetColour(c));
	}

	public void SetDarkColor() {
		SetHaloTint(Color.black);
	}

	public void SetDefaultColor() {
		SetHaloTint(Color.white);
	}

	/// <summary>
	/// Turns the plane about the vertical so that its up side faces along dir.
	/// </summary>
	public void SetDirection(Vector3 dir) {
		dir.y = 0f;
		if (dir != Vector3.zero) {
			_gameObject.transform.rotation = Quaternion.LookRotation(dir);
		}
	}

	/// <summary>
	/// Moves the plane over the point; its height stays.
	/// </summary>
	public void SetPosition(Vector3 pos) {
		Transform t = _gameObject.transform;
		t.position = new Vector3(pos.x, t.position.y, pos.z);
	}

	public void SetSize(float size) {
		_gameObject.transform.localScale = new Vector3(size, 1f, size);
		_meshRenderer.enabled = size > 0f;
	}
}
