using UnityEngine;

/// <summary>
/// The glow mesh along a beam's ray.
/// </summary>
public class BeamHaloRenderNode : RenderNode {
	private const float HALO_ALPHA = 0.5f;

	private Vector3[] _shape;
	private float _width;

	public BeamHaloRenderNode(Vector3[] shape, float width) : base("BeamHaloNode", null) {
		_shape = shape;
		_width = width;
		BuildStrip(_shape, _width, BeamObject.HEIGHT_POSITION, 0f, 1f);
		SetDefaultColor();
	}

	public void SetColor(BeamColor c) {
		Color color = ValuesConverter.GetColour(c);
		color.a = HALO_ALPHA;
		SetTint(color);
	}

	public void SetDarkColor() {
		SetTint(new Color(0f, 0f, 0f, HALO_ALPHA));
	}

	public void SetDefaultColor() {
		SetTint(new Color(1f, 1f, 1f, HALO_ALPHA));
	}

	public void SetShape(Vector3[] shape) {
		_shape = shape;
		BuildStrip(_shape, _width, BeamObject.HEIGHT_POSITION, 0f, 1f);
	}
}
