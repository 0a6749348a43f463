/// <summary>
/// Beam brightness; NORMAL makes a beam's tint fully opaque.
/// </summary>
public enum BeamIntensity {
	NORMAL
}
