public enum TutorialStartCondition {
	INSTANTLY,
	AFTER_PLAYER,
	AFTER_ACTIVATION,
	// The set starts itself (in its CustomInit).
	CUSTOM
}
