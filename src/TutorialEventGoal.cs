/// <summary>
/// Names the two ways a tutorial event can change its target.
/// </summary>
public enum TutorialEventGoal {
	DEACTIVATE,
	REACTIVATE
}
