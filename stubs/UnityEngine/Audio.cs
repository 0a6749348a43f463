// Stand-in for the Unity engine (not the engine itself): audio sources only hold their values;
// a source plays for its clip's length, and nothing is heard.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public static class AudioListener
	{
		public static bool pause;
	}

	public class AudioSource : Behaviour
	{
		bool _playing;
		float _startTime;

		public AudioClip clip;
		public bool loop;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;
		public float volume = 1f;

		public bool isPlaying
		{
			get { return _playing && clip != null && (loop || Time.time - _startTime < clip.length); }
		}

		public void Play()
		{
			_playing = true;
			_startTime = Time.time;
		}

		public void Stop() { _playing = false; }
	}
}
