using UnityEngine;

/// <summary>
/// Plays an object's animation clips by name on the Animation beside it. When a clip ends, the
/// owner (this object and its parents) gets OnAnimEnded and OnStopAnimation by name.
/// </summary>
public class AnimationProxy : CustomBehaviour {
	private Animation _animation;
	private string _currentClip;
	private int _timesLeft;
	private AnimPlayMode _currentMode;

	void Awake() {
		_animation = GetComponent<Animation>();
	}

	public bool isPlaying { get { return _currentClip != null && _animation != null && _animation.isPlaying; } }

	public bool isPlayingNow(string clip) {
		return _currentClip == clip && _animation != null && _animation.IsPlaying(clip);
	}

	public void playClip(string clip) {
		playClip(clip, 1, AnimPlayMode.FORWARD);
	}

	public void playClip(string clip, AnimPlayMode mode) {
		playClip(clip, 1, mode);
	}

	/// <summary>
	/// Plays the clip the given number of times in a row; reverse runs it from its end.
	/// </summary>
	public void playClip(string clip, int times, AnimPlayMode mode) {
		if (_animation == null) {
			_animation = GetComponent<Animation>();
		}
		if (_animation == null) {
			return;
		}
		_timesLeft = times;
		_currentMode = mode;
		if (StartClip(clip)) {
			_currentClip = clip;
		} else {
			_currentClip = null;
		}
	}

	public void stopPlaying() {
		if (_currentClip != null && _animation != null) {
			_animation[_currentClip].enabled = false;
		}
		_currentClip = null;
		_timesLeft = 0;
	}

	private bool StartClip(string clip) {
		if (!_animation.Play(clip)) {
			return false;
		}
		AnimationState state = _animation[clip];
		if (_currentMode == AnimPlayMode.REVERSE) {
			state.speed = -1f;
			state.time = state.length;
		} else {
			state.speed = 1f;
		}
		return true;
	}

	/// <summary>
	/// Runs after the Animation has advanced this frame, so an ended clip is seen in the same frame.
	/// </summary>
	void LateUpdate() {
		if (_currentClip == null || _animation.IsPlaying(_currentClip)) {
			return;
		}
		_timesLeft--;
		if (_timesLeft > 0 && StartClip(_currentClip)) {
			return;
		}
		_currentClip = null;
		for (Transform t = transform; t != null; t = t.parent) {
			t.gameObject.SendMessage("OnAnimEnded", SendMessageOptions.DontRequireReceiver);
			t.gameObject.SendMessage("OnStopAnimation", SendMessageOptions.DontRequireReceiver);
		}
	}
}
