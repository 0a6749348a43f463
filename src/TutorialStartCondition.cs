public enum TutorialStartCondition {
	INSTANTLY,
	AFTER_PLAYER,
	AFTER_ACTIVATION
}
