using UnityEngine;

/// <summary>
/// The mesh of a beam's ray: a strip along its shape in the beam's colour and intensity.
/// </summary>
public class BeamRenderNode : RenderNode {
	private Vector3[] _shape;
	private float _width;
	private float _height;
	private float _uvStart;
	private BeamType _type;
	private BeamColor _color;
	private BeamIntensity _intensity;

	public BeamRenderNode(Vector3[] shape, float width, float height) : base("BeamNode", null) {
		_shape = shape;
		_width = width;
		_height = height;
		Rebuild();
	}

	public void SetBeam(BeamType type, BeamColor color, BeamIntensity intensity) {
		_type = type;
		_color = color;
		_intensity = intensity;
		UpdateTint();
	}

	public void SetColor(BeamColor c) {
		_color = c;
		UpdateTint();
	}

	public void SetIntensity(BeamIntensity i) {
		_intensity = i;
		UpdateTint();
	}

	public void SetShape(Vector3[] shape) {
		_shape = shape;
		Rebuild();
	}

	public void SetUVStart(float uv) {
		_uvStart = uv;
		Rebuild();
	}

	private void Rebuild() {
		BuildStrip(_shape, _width, _height, _uvStart, 1f);
	}

	private void UpdateTint() {
		// Ice beams are drawn white and dark ones black; ordinary beams take their colour.
		Color color;
		switch (_type) {
			case BeamType.ICE:
				color = Color.white;
				break;
			case BeamType.DARK:
				color = Color.black;
				break;
			default:
				color = ValuesConverter.GetColour(_color);
				break;
		}
		if (_intensity == BeamIntensity.NORMAL) {
			color.a = 1f;
		}
		SetTint(color);
	}
}
