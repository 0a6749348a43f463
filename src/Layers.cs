/// <summary>
/// The layer masks that beams cast against. Layer 8 holds what stops every beam (walls, mirrors,
/// spotlights, the bud); 9-11 what only a normal, a first-colour or a second-colour beam hits;
/// 12 what only ice and dark beams hit; 13 the prisms. Stars, beam colliders and ghosts lie on
/// other layers, so beams pass through them.
/// </summary>
public static class Layers {
	private const int BEAM_ALL_LAYER = 8;
	private const int BEAM_NORMAL_LAYER = 9;
	private const int BEAM_COLOR1_LAYER = 10;
	private const int BEAM_COLOR2_LAYER = 11;
	private const int BEAM_ACTIVE_LAYER = 12;
	private const int PRISM_LAYER = 13;

	public const int BEAM_NORMAL_MASK = 1 << BEAM_ALL_LAYER | 1 << BEAM_NORMAL_LAYER;
	public const int BEAM_COLOR1_MASK = 1 << BEAM_ALL_LAYER | 1 << BEAM_COLOR1_LAYER;
	public const int BEAM_COLOR2_MASK = 1 << BEAM_ALL_LAYER | 1 << BEAM_COLOR2_LAYER;
	public const int BEAM_ACTIVE_MASK = 1 << BEAM_ALL_LAYER | 1 << BEAM_ACTIVE_LAYER;

	/// <summary>
	/// The mask with the prisms' layer added.
	/// </summary>
	public static int GetFuckingPrismMask(int mask) {
		return mask | 1 << PRISM_LAYER;
	}
}
