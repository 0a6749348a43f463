/// <summary>
/// Quality tiers, slowest first; Platform saves the choice as an int, HIGH by default.
/// </summary>
public enum HardwareLevel {
	ULTRA_SLOW,
	LOW,
	MIDDLE,
	HIGH
}
