/*
 * Plays sound effects and music by name, creating a GameObject with an AudioSource and a helper
 * component for each. Effects are tracked per sender and name, music by name only; RemoveSoud and
 * RemoveMsuic drop helpers from these maps. Flags read in Init decide whether anything may play.
 * SwitchSounds and SwitchMusic change and save those flags and stop playback when turned off. The
 * constructor reads music clips from the ResourcesManager instance, so that instance must exist
 * first.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : NonScriptableSingleton<SoundManager> {
    public const float SOUND_VOLUME = 1f;
    public const float MUSIC_VOLUME = 0.2f;
    
    /// <summary>
    /// Checked before every play and stop; turning a flag off stops playback but keeps the tracked
    /// entries.
    /// </summary>
    public static bool CanPlaySounds { get; private set; }
    public static bool CanPlayMusic { get; private set; }

    /// <summary>
    /// Plain object senders are compared by reference, so each sender keeps its own set of sound
    /// names.
    /// </summary>
    Dictionary<object, Dictionary<string, SoundHelper>> _sounds = new Dictionary<object, Dictionary<string, SoundHelper>>();
    Dictionary<string, MusicHelper> _music = new Dictionary<string, MusicHelper>();

    /// <summary>
    /// Only names present here can be played as music; the clips come from ResourcesManager fields.
    /// </summary>
    Dictionary<string, AudioClip> _musicContainer;

    public SoundManager() {
        SceneLoader.StartScene_Event += ScenLoadHendler;
        Init();
        _musicContainer = new Dictionary<string, AudioClip> { { "Epic", SingleScript<ResourcesManager>.instance.Epic},
                                                            { "Embient", SingleScript<ResourcesManager>.instance.Embient} };
    }

    public static void Init() {
        // On first launch both flags are switched on and saved; otherwise the saved values are
        // read.
        if (PlayerProfile.isFirstLaunch) {
            CanPlaySounds = true;
            CanPlayMusic = true;
            SaveManager.SaveSoundSettings(true, SoundType.SOUND);
            SaveManager.SaveSoundSettings(true, SoundType.MUSIC);
        }
        else {
            CanPlaySounds = SaveManager.GetSoundSettings(SoundType.SOUND);
            CanPlayMusic = SaveManager.GetSoundSettings(SoundType.MUSIC);
        }
    }

    /// <summary>
    /// Clearing drops the tracking only and does not destroy the helper objects.
    /// </summary>
    void ScenLoadHendler(SceneType sceneType, SceneType prev) { _sounds.Clear(); }

    public static void ClearSounds() { NonScriptableSingleton<SoundManager>.instance._sounds.Clear(); }

    public static void RemoveSoud(SoundHelper soundObject) {
        // A sender no longer tracked (the map was cleared, e.g. by a scene change) has nothing to remove.
        if (NonScriptableSingleton<SoundManager>.instance._sounds.ContainsKey(soundObject.sender)) {
            NonScriptableSingleton<SoundManager>.instance._sounds[soundObject.sender].Remove(soundObject.key);
        }
        GameObject.Destroy(soundObject.gameObject);
    }

    public static void RemoveMsuic(MusicHelper musicObject) {
        NonScriptableSingleton<SoundManager>.instance._music.Remove(musicObject.key);
    }

    /// <summary>
    /// A new object per call never matches an existing key, so each sound without a sender gets a
    /// fresh helper and entry rather than restarting an earlier one.
    /// </summary>
    public static void PlaySound(string soundName, bool loopPlay = false) { NonScriptableSingleton<SoundManager>.instance._PlaySound(new object(), soundName, loopPlay); }
    public static void PlaySound(object sender, string soundName, bool loopPlay = false) { NonScriptableSingleton<SoundManager>.instance._PlaySound(sender, soundName, loopPlay); }
    private void _PlaySound(object sender, string soundName, bool loopPlay) {
        if (CanPlaySounds) {
            if (!_sounds.ContainsKey(sender)) {
                _sounds.Add(sender, new Dictionary<string, SoundHelper>());
            }
            if (!_sounds[sender].ContainsKey(soundName)) {
                _sounds[sender].Add(soundName, CreateSoundObject());
                _sounds[sender][soundName].PlaySound(sender, soundName, Resources.Load("Sounds/" + soundName) as AudioClip, loopPlay); 
            }
            else if (!_sounds[sender][soundName].isLooped) {
                _sounds[sender][soundName].StopSound();
                _sounds[sender].Add(soundName, CreateSoundObject());
                _sounds[sender][soundName].PlaySound(sender, soundName, Resources.Load("Sounds/" + soundName) as AudioClip, loopPlay);
            }
        }
    }

    public static void PlayMusic(string musicName, bool throughScenes, bool loopPlay = true) { NonScriptableSingleton<SoundManager>.instance._PlayMusic(musicName, throughScenes, loopPlay); }
    private void _PlayMusic(string musicName, bool throughScenes, bool loopPlay) {
        // Music already registered under a name is not started again, so repeated PlayMusic calls
        // keep one track.
        if (CanPlayMusic && !_music.ContainsKey(musicName)) {
            _music.Add(musicName, CreateMusicObject());
            _music[musicName].PlaySound(musicName, _musicContainer[musicName], throughScenes, loopPlay);
        }
    }

    public static void StopSound(object sender, string soundName, bool fading = true) { NonScriptableSingleton<SoundManager>.instance._StopSound(sender, soundName, fading); }
    private void _StopSound(object sender, string soundName, bool fading) {
        // Unknown senders or names are ignored, and nothing is stopped while sounds are disabled.
        if (CanPlaySounds && _sounds.ContainsKey(sender) && _sounds[sender].ContainsKey(soundName)) {
            if (fading) {
                _sounds[sender][soundName].StopSoundWithFade(2);
            }
            else {
                _sounds[sender][soundName].StopSound();
            }
        }
    }

	/// <summary>
	/// Pauses all audio at the listener, independent of the CanPlay flags and saved settings.
	/// </summary>
	public static void SimpleMute() { AudioListener.pause = true; }

	public static void SimpleUnmute() { AudioListener.pause = false; }

    public static void StopMusic(string musicName, bool fading = true) { NonScriptableSingleton<SoundManager>.instance._StopMusic(musicName, fading); }
    private void _StopMusic(string musicName, bool fading) {
        if (CanPlayMusic && _music.ContainsKey(musicName)) {
            if (fading) {
                _music[musicName].StopSoundWithFade(0.5f);
            } else {
                _music[musicName].StopSound();
            }
        }
    }

    private void MuteAllSounds() {
        // Helpers are gathered into a separate list first, so the dictionaries are not enumerated
        // while helpers are stopped.
        List<SoundHelper> onStop = new List<SoundHelper>();
        foreach (Dictionary<string, SoundHelper> d in _sounds.Values) {
            onStop.AddRange(d.Values);
        }
        int count = onStop.Count;
        for (int i = 0; i < count; i++) {
            onStop[i].StopSound();
        }
    }

    private void MuteAllMusic() {
        foreach (MusicHelper music in _music.Values) {
            music.StopSound();
        }
    }

    private SoundHelper CreateSoundObject() {
        GameObject g = new GameObject("SoundObject");
        g.AddComponent<AudioSource>();
        return g.AddComponent<SoundHelper>();
    }

    private MusicHelper CreateMusicObject() {
        GameObject g = new GameObject("MusicObject");
        g.AddComponent<AudioSource>();
        return g.AddComponent<MusicHelper>();
    }

    public static void SwitchSounds(bool value) {
        // Acts only on a change, so repeated calls neither save nor stop again; switching on does
        // not resume stopped sounds.
        if (CanPlaySounds != value) {
            CanPlaySounds = value;
            if (!value) { NonScriptableSingleton<SoundManager>.instance.MuteAllSounds(); }
            SaveManager.SaveSoundSettings(value, SoundType.SOUND);
        }
    }

    public static void SwitchMusic(bool value) {
        if (CanPlayMusic != value) {
            CanPlayMusic = value;
            if (!value) { NonScriptableSingleton<SoundManager>.instance.MuteAllMusic(); }
            SaveManager.SaveSoundSettings(value, SoundType.MUSIC);
        }
    }
}
