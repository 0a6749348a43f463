/// <summary>
/// Loads a level's stored solution: its beams and its objects.
/// </summary>
public static class SolutionEditor {
	public static BeamContainer[] LoadBeamScheme(int world, int level) {
		return null;
	}

	public static FuncObjectContainer[] LoadObjScheme(int world, int level) {
		return null;
	}
}
