/// <summary>
/// Selects which audio setting SaveManager stores: sound effects or music.
/// </summary>
public enum SoundType {
	SOUND,
	MUSIC
}
