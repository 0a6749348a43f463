using UnityEngine;

/// <summary>
/// Base of the mesh nodes drawn for beams, halos and solution ghosts; each owns its game object.
/// The node holds its mesh, colour and size on that object; nothing is drawn here.
/// </summary>
public abstract class RenderNode {
	private const float HALO_ALPHA = 0.5f;

	protected GameObject _gameObject;
	protected MeshFilter _meshFilter;
	protected MeshRenderer _meshRenderer;

	public GameObject gameObject { get { return _gameObject; } }

	protected RenderNode(string name, Material material) {
		_gameObject = new GameObject(name);
		_meshFilter = _gameObject.AddComponent<MeshFilter>();
		_meshRenderer = _gameObject.AddComponent<MeshRenderer>();
		if (material != null) {
			_meshRenderer.sharedMaterial = material;
		}
	}

	/// <summary>
	/// Destroys the node's object at the end of the frame; until then the node may still be set.
	/// </summary>
	public void CleanUp() {
		if (_gameObject != null) {
			Object.Destroy(_gameObject);
		}
	}

	protected void SetTint(Color color) {
		if (_meshRenderer != null) {
			_meshRenderer.material.SetColor("_Color", color);
		}
	}

	/// <summary>
	/// Halos are drawn half transparent in the given colour.
	/// </summary>
	protected void SetHaloTint(Color color) {
		color.a = HALO_ALPHA;
		SetTint(color);
	}

	/// <summary>
	/// A flat strip in the horizontal plane along the points, width wide, at the given height.
	/// </summary>
	protected void BuildStrip(Vector3[] shape, float width, float height, float uvStart, float uvScale) {
		if (_meshFilter == null || shape == null || shape.Length < 2) {
			return;
		}
		Vector3[] vertices = new Vector3[shape.Length * 2];
		Vector2[] uv = new Vector2[shape.Length * 2];
		int[] triangles = new int[(shape.Length - 1) * 6];
		float length = 0f;
		for (int i = 0; i < shape.Length; i++) {
			Vector3 dir = i < shape.Length - 1 ? shape[i + 1] - shape[i] : shape[i] - shape[i - 1];
			dir.y = 0f;
			Vector3 side = Vector3.Cross(Vector3.up, dir.normalized) * (width * 0.5f);
			Vector3 point = new Vector3(shape[i].x, height, shape[i].z);
			if (i > 0) {
				length += (shape[i] - shape[i - 1]).magnitude;
			}
			vertices[i * 2] = point - side;
			vertices[i * 2 + 1] = point + side;
			float v = uvStart + (width > 0f ? length / width : 0f) * uvScale;
			uv[i * 2] = new Vector2(0f, v);
			uv[i * 2 + 1] = new Vector2(1f, v);
			if (i < shape.Length - 1) {
				int t = i * 6;
				triangles[t] = i * 2;
				triangles[t + 1] = i * 2 + 1;
				triangles[t + 2] = i * 2 + 2;
				triangles[t + 3] = i * 2 + 1;
				triangles[t + 4] = i * 2 + 3;
				triangles[t + 5] = i * 2 + 2;
			}
		}
		Mesh mesh = _meshFilter.mesh;
		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;
	}
}
