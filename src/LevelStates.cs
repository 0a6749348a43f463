/// <summary>
/// Progress of one level: its state, best stars, best time and whether its fly was harvested.
/// </summary>
public class LevelStates {
	public LevelState levelState;
	public int gotStars;
	public float time;
	public bool flyHarvested;
}
