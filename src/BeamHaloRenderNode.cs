/*
 * Builds a glow strip along a beam's path at the beams' fixed height, covering texture coordinates
 * 0 to 1, and tints it white by default, black for dark, or a beam colour.
 */
using UnityEngine;

/// <summary>
/// The glow mesh along a beam's ray.
/// </summary>
public class BeamHaloRenderNode : RenderNode {
	private Vector3[] _shape;
	private float _width;

	public BeamHaloRenderNode(Vector3[] shape, float width) : base("BeamHaloNode", null) {
		_shape = shape;
		_width = width;
		BuildStrip(_shape, _width, BeamObject.HEIGHT_POSITION, 0f, 1f);
		SetDefaultColor();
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
	/// Only the path changes; the construction width is kept.
	/// </summary>
	public void SetShape(Vector3[] shape) {
		_shape = shape;
		BuildStrip(_shape, _width, BeamObject.HEIGHT_POSITION, 0f, 1f);
	}
}
