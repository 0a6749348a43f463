/*
 * Plays one music clip on this object's AudioSource at SoundManager's music volume. The object is
 * destroyed when the clip ends, when it is stopped, or after a fade, and OnDestroy then tells
 * SoundManager to drop it.
 */
using UnityEngine;
using System.Collections;

public class MusicHelper : CustomBehaviour {

    AudioSource _audio;

	string _key;
    public string key { get { return _key; } }

    public bool isLoop { get { return _audio.loop; } }
    
    void Awake() {
        _audio = GetComponent<AudioSource>();
        // Ignoring the listener volume keeps the music at its own level.
        _audio.ignoreListenerVolume = true;
        _audio.playOnAwake = false;
        _audio.volume = SoundManager.MUSIC_VOLUME;
    }

    void OnDestroy() {
        SoundManager.RemoveMsuic(this);
    }

    public void PlaySound(string key, AudioClip sound, bool throughScenes, bool loopPlay = false) {

        // Keeps the object alive across scene loads.
        if (throughScenes) {
            DontDestroyOnLoad(gameObject);
        }

		_key = key;

        _audio.loop = loopPlay;
        _audio.clip = sound;
        _audio.Play();

        // Looping music stays until it is stopped; other music is destroyed once playback ends.
        if (!loopPlay) {
            StartCoroutine(AutoRemove());
        }
    }

    public void StopSound() {
        Destroy(gameObject);
    }

    public void StopSoundWithFade(float intensity = 0.5f) {
        // Stops AutoRemove so it cannot destroy the object mid-fade. Volume drops by intensity per
        // second, so the default 0.5 takes 2 s from a volume of 1.0.
        StopAllCoroutines();
        StartCoroutine(FadeAndStop(intensity));
    }

    IEnumerator FadeAndStop(float intensity) {
        while (_audio.volume > 0.0f) {
            _audio.volume -= intensity * Time.deltaTime;
            yield return null;
        }

        Destroy(gameObject);        
    }

    IEnumerator AutoRemove() {
        while (_audio.isPlaying) {
            yield return null;            
        }

        Destroy(gameObject);
    }
}
