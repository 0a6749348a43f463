using System.Collections;
using UnityEngine;

/// <summary>
/// The glow around an object: a square plane at the object that glows up from its active size to
/// its full size over the activation time.
/// </summary>
public class HaloProxy : CustomBehaviour {
	private HaloProxyParams _params;
	private RectangularRenderNode _node;
	private float _size;

	public void Setup(HaloProxyParams p) {
		_params = p;
		if (_node == null) {
			_node = new RectangularRenderNode(transform.position);
		}
		SetSize(p.activeSize);
	}

	public void SetSize(float size) {
		_size = size;
		if (_node != null) {
			_node.SetSize(size);
		}
	}

	public void GlowUp() {
		if (_params != null) {
			StartCoroutine(GlowRoutine());
		}
	}

	public void UpdatePosition(Vector3 pos) {
		if (_node != null) {
			_node.SetPosition(pos);
		}
	}

	void OnDestroy() {
		if (_node != null) {
			_node.CleanUp();
		}
	}

	private IEnumerator GlowRoutine() {
		float from = _size;
		float time = 0f;
		while (time < _params.activationTime) {
			time += Time.deltaTime;
			SetSize(Mathf.Lerp(from, _params.fullSize, time / _params.activationTime));
			yield return null;
		}
		SetSize(_params.fullSize);
	}
}
