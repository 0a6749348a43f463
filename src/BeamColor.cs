/// <summary>
/// Beam colour; ValuesConverter.GetColour turns it into a tint.
/// </summary>
public enum BeamColor {
	NORMAL,
	COLOR1,
	COLOR2
}
