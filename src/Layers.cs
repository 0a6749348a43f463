/// <summary>
/// The layer masks that beams cast against.
/// </summary>
public static class Layers {
	public const int BEAM_NORMAL_MASK = 1 << 8;
	public const int BEAM_COLOR1_MASK = 1 << 9;
	public const int BEAM_COLOR2_MASK = 1 << 10;
	public const int BEAM_ACTIVE_MASK = 1 << 11;

	public static int GetFuckingPrismMask(int mask) {
		return 0;
	}
}
