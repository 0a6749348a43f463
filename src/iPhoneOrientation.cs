/// <summary>
/// How the device is held, as iPhoneInput reports it.
/// </summary>
public enum iPhoneOrientation {
	Unknown,
	Portrait,
	PortraitUpsideDown,
	LandscapeLeft,
	LandscapeRight,
	FaceUp,
	FaceDown
}
