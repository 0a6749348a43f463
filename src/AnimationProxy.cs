/// <summary>
/// Plays an object's animation clips by name.
/// </summary>
public class AnimationProxy : CustomBehaviour {
	public bool isPlaying { get { return false; } }

	public bool isPlayingNow(string clip) {
		return false;
	}

	public void playClip(string clip) {
	}

	public void playClip(string clip, AnimPlayMode mode) {
	}

	public void playClip(string clip, int times, AnimPlayMode mode) {
	}

	public void stopPlaying() {
	}
}
