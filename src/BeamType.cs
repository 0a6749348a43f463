/// <summary>
/// Beam kind; ICE beams are drawn white, DARK ones black.
/// </summary>
public enum BeamType {
	NORMAL,
	ICE,
	DARK
}
