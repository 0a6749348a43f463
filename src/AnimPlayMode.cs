/// <summary>
/// Direction a clip plays; REVERSE starts it from its end.
/// </summary>
public enum AnimPlayMode {
	FORWARD,
	REVERSE
}
