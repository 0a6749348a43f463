using UnityEngine;

/// <summary>
/// Scrolls a material's texture: once Move is called, the offset of the renderer's main texture
/// runs along at its speed.
/// </summary>
public class TextureMover : CustomBehaviour {
	private const float SPEED = 0.5f;

	private bool _isMoving;
	private float _offset;

	public void Move() {
		_isMoving = true;
	}

	void Update() {
		if (!_isMoving) {
			return;
		}
		_offset += SPEED * Time.deltaTime;
		if (_offset > 1f) {
			_offset -= 1f;
		}
		Renderer r = GetComponent<Renderer>();
		if (r != null) {
			r.material.SetFloat("_Offset", _offset);
		}
	}
}
