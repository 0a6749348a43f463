using System.Reflection;
using UnityEngine;

/// <summary>
/// Plays an object's animation clips by name on the Animation beside it. A clip whose end is
/// waited for holds an animation event calling OnClipEnded there; then the owner gets
/// OnAnimEnded and OnStopAnimation by name: the owner is the nearest of this object and its
/// parents with a script that has either message.
/// </summary>
public class AnimationProxy : CustomBehaviour {
	private const string ENDED_MESSAGE = "OnAnimEnded";
	private const string STOPPED_MESSAGE = "OnStopAnimation";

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
	}

	/// <summary>
	/// The clip's end event; a clip played several times in a row ends after the last.
	/// </summary>
	void OnClipEnded() {
		if (_timesLeft > 1) {
			return;
		}
		GameObject owner = FindOwner();
		if (owner != null) {
			owner.SendMessage(ENDED_MESSAGE, SendMessageOptions.DontRequireReceiver);
			owner.SendMessage(STOPPED_MESSAGE, SendMessageOptions.DontRequireReceiver);
		}
	}

	private GameObject FindOwner() {
		for (Transform t = transform; t != null; t = t.parent) {
			foreach (MonoBehaviour script in t.GetComponents<MonoBehaviour>()) {
				if (HasMessage(script.GetType())) {
					return t.gameObject;
				}
			}
		}
		return null;
	}

	private static bool HasMessage(System.Type type) {
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (System.Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
			if (t.GetMethod(ENDED_MESSAGE, flags, null, System.Type.EmptyTypes, null) != null
				|| t.GetMethod(STOPPED_MESSAGE, flags, null, System.Type.EmptyTypes, null) != null) {
				return true;
			}
		}
		return false;
	}
}
