/*
 * Plays one sound effect for a sender object under a key. When it is stopped, its fade ends or
 * playback ends, it halts and hands itself back to SoundManager through RemoveSoud instead of
 * being destroyed.
 */
using UnityEngine;
using System.Collections;

public class SoundHelper : CustomBehaviour {

    AudioSource _audio;

    /// <summary>
    /// The sender and key let SoundManager find this sound for a given object and name.
    /// </summary>
    object _sender;
    public object sender { get { return _sender; } }

	string _key;
    public string key { get { return _key; } }

    bool _isLooped;
    public bool isLooped { get { return _isLooped; } }
    
    void Awake() {
        _audio = GetComponent<AudioSource>();
        _audio.ignoreListenerVolume = true;
        _audio.playOnAwake = false;
        _audio.volume = SoundManager.SOUND_VOLUME;
    }

    public void PlaySound(object sender, string key, AudioClip sound, bool loopPlay = false) {

        _sender = sender;
        _isLooped = loopPlay;
		_key = key;

        _audio.loop = loopPlay;
        _audio.clip = sound;
        _audio.Play();

        if (!loopPlay) {
            StartCoroutine(AutoReturn());
        }
    }

    public void StopSound() {
        StopAllCoroutines();
        _audio.Stop();
        SoundManager.RemoveSoud(this);
    }

    public void StopSoundWithFade(float intensity = 2.0f) {
        // Cleared so the sound no longer counts as looping while it fades out.
        _isLooped = false;
        StopAllCoroutines();
        // Volume drops by intensity per second, so the default 2.0 takes half a second from a
        // volume of 1.0.
        StartCoroutine(FadeAndStop(intensity));
    }

    IEnumerator FadeAndStop(float intensity) {
        while (_audio.volume > 0.0f) {
            _audio.volume -= intensity * Time.deltaTime;
            yield return null;
        }

        StopSound();
    }

    IEnumerator AutoReturn() {
        while (_audio.isPlaying) {
            yield return null;            
        }

        StopSound();
    }
}
