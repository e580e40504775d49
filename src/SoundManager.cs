using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds and music by their reference ids (SoundRef): a sound takes one of its
/// clips at random, with the clip's volume and pitch, on an audio source of its own; the music
/// plays looped on one source. Sounds and music can be switched off and everything muted.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private App _app;
    private bool _musicEnabled = true;
    private bool _soundsEnabled = true;
    private bool _muted;

    private AudioSource _musicSource;
    private string _musicId;
    private float _musicVolume = 1f;
    private float _fadeTime;
    private float _fadeLeft;
    private float _resumeDelay = -1f;

    private int _lastDescriptor;
    private readonly Dictionary<int, AudioSource> _sounds = new Dictionary<int, AudioSource>();

    public bool MusicEnabled
    {
        get { return _musicEnabled; }
        set
        {
            _musicEnabled = value;
            UpdateMusicMute();
        }
    }

    public bool SoundsEnabled
    {
        get { return _soundsEnabled; }
        set
        {
            _soundsEnabled = value;
            if (!value)
            {
                StopAllSounds();
            }
        }
    }

    public bool Muted
    {
        get { return _muted; }
        set
        {
            _muted = value;
            UpdateMusicMute();
            foreach (AudioSource source in _sounds.Values)
            {
                source.mute = value;
            }
        }
    }

    /// <summary>
    /// Plays the sound through the app's sound manager, if the app is up. Gives the sound's
    /// descriptor, or -1 when nothing plays.
    /// </summary>
    public static int PlaySound(string soundId)
    {
        return PlaySound(soundId, false);
    }

    public static int PlaySound(string soundId, bool looped)
    {
        if (!App.IsInitialized() || App.Instance().soundManager == null)
        {
            return -1;
        }
        return App.Instance().soundManager.PlaySoundByID(soundId, looped);
    }

    public void Init(App app, bool musicEnabled, bool soundsEnabled)
    {
        _app = app;
        _musicEnabled = musicEnabled;
        _soundsEnabled = soundsEnabled;
    }

    public int PlaySoundByID(string soundId)
    {
        return PlaySoundByID(soundId, false);
    }

    /// <summary>
    /// Plays the sound; gives its descriptor for TryStopSound, or -1 when sounds are off or the
    /// id has no clip.
    /// </summary>
    public int PlaySoundByID(string soundId, bool looped)
    {
        if (!_soundsEnabled || string.IsNullOrEmpty(soundId))
        {
            return -1;
        }
        ReleaseFinishedSounds();
        AudioSource source = gameObject.AddComponent<AudioSource>();
        if (!Setup(source, soundId, looped))
        {
            Destroy(source);
            return -1;
        }
        source.mute = _muted;
        source.Play();
        _sounds[++_lastDescriptor] = source;
        return _lastDescriptor;
    }

    /// <summary>
    /// Stops the sound with this descriptor if it still plays.
    /// </summary>
    public void TryStopSound(int descriptor)
    {
        AudioSource source;
        if (_sounds.TryGetValue(descriptor, out source))
        {
            _sounds.Remove(descriptor);
            if (source != null)
            {
                source.Stop();
                Destroy(source);
            }
        }
    }

    /// <summary>
    /// Plays the music looped, unless it plays already.
    /// </summary>
    public void PlayMusicByID(string musicId)
    {
        if (_musicSource == null)
        {
            _musicSource = gameObject.AddComponent<AudioSource>();
        }
        _fadeLeft = 0f;
        _resumeDelay = -1f;
        if (_musicId == musicId && _musicSource.isPlaying)
        {
            return;
        }
        _musicId = musicId;
        _musicSource.Stop();
        if (Setup(_musicSource, musicId, true))
        {
            _musicVolume = _musicSource.volume;
            UpdateMusicMute();
            _musicSource.Play();
        }
    }

    public void StopMusic()
    {
        _fadeLeft = 0f;
        _resumeDelay = -1f;
        if (_musicSource != null)
        {
            _musicSource.Stop();
        }
    }

    /// <summary>
    /// Fades the music out over the time given, then stops it.
    /// </summary>
    public void StopMusicSoft(float fadeTime)
    {
        if (_musicSource == null || !_musicSource.isPlaying || fadeTime <= 0f)
        {
            StopMusic();
            return;
        }
        _fadeTime = fadeTime;
        _fadeLeft = fadeTime;
    }

    /// <summary>
    /// Starts the last music again from the start after the delay.
    /// </summary>
    public void ResumeMusicDelayed(float delay)
    {
        if (_musicId != null)
        {
            _resumeDelay = delay;
        }
    }

    void Update()
    {
        if (_fadeLeft > 0f)
        {
            _fadeLeft -= Time.deltaTime;
            if (_fadeLeft <= 0f)
            {
                _musicSource.Stop();
                _musicSource.volume = _musicVolume;
            }
            else
            {
                _musicSource.volume = _musicVolume * _fadeLeft / _fadeTime;
            }
        }
        if (_resumeDelay >= 0f)
        {
            _resumeDelay -= Time.deltaTime;
            if (_resumeDelay < 0f)
            {
                string musicId = _musicId;
                _musicId = null;
                PlayMusicByID(musicId);
            }
        }
    }

    /// <summary>
    /// Puts one of the sound's clips, chosen at random, on the source with its volume and pitch.
    /// </summary>
    private bool Setup(AudioSource source, string soundId, bool looped)
    {
        SoundRef soundRef = Reference.Find<SoundRef>(soundId);
        if (soundRef == null || soundRef.audioClips == null || soundRef.audioClips.Count == 0)
        {
            return false;
        }
        SoundClipRef clipRef = RandomUtils.GetElement(soundRef.audioClips);
        AudioClip clip = DungeonUtils.LoadAudioClip(clipRef.clipName);
        if (clip == null)
        {
            return false;
        }
        source.clip = clip;
        source.loop = looped;
        source.volume = clipRef.volume * soundRef.volumeMultiplier;
        source.pitch = clipRef.useRandomPitch ? Random.Range(clipRef.minPitch, clipRef.maxPitch) : 1f;
        return true;
    }

    private void UpdateMusicMute()
    {
        if (_musicSource != null)
        {
            _musicSource.mute = _muted || !_musicEnabled;
        }
    }

    private void StopAllSounds()
    {
        foreach (int descriptor in new List<int>(_sounds.Keys))
        {
            TryStopSound(descriptor);
        }
    }

    private void ReleaseFinishedSounds()
    {
        foreach (KeyValuePair<int, AudioSource> sound in new List<KeyValuePair<int, AudioSource>>(_sounds))
        {
            if (sound.Value == null || !sound.Value.isPlaying)
            {
                TryStopSound(sound.Key);
            }
        }
    }
}
