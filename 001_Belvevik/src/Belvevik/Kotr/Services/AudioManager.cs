/*
 * Plays music and sound effects through two AudioSources on one GameObject. Each source is wrapped
 * by an AudioSourceManager that keeps the channel's volume and mute setting in PlayerPrefs under a
 * channel prefix. CreateRequiredComponents must run before playback, because it adds the listener
 * and both sources, and PlaySound plays nothing while there is no listener. Every play call
 * funnels into PlaySound, which applies a per-clip volume override, scales by the channel volume
 * and skips anything at or below 0.01. Music clips are loaded by identifier through the asset
 * bundle manager, and LevelWasLoaded starts a scene's track when it differs from the current one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
    public class AudioManager
    {
        private AudioListener _listener;
        
        /// <summary>
        /// Maps scene name to music identifier. Both listed scenes share one track, so moving
        /// between them does not restart it.
        /// </summary>
        private readonly Dictionary<string, string> _sceneMusic;

        public AudioManager()
        {
            // The names become PlayerPrefs key prefixes: music_volume, music_muted, sfx_volume and
            // sfx_muted.
            MusicSourceManager = new AudioSourceManager("music");
            SoundEffectsSourceManager = new AudioSourceManager("sfx");

            _sceneMusic = new Dictionary<string, string>();
            _sceneMusic.Add("settlement", "music/music_01");
            _sceneMusic.Add("worldmap", "music/music_01");
        }

        /// <summary>
        /// Set before the clip loads, so it names the requested clip even when loading fails.
        /// </summary>
        public string CurrentMusic { get; protected set; }

        public AudioSourceManager MusicSourceManager { get; protected set; }
        public AudioSourceManager SoundEffectsSourceManager { get; protected set; }

        public void CreateRequiredComponents(GameObject parent)
        {
            _listener = parent.AddComponent<AudioListener>();
            // Assigning Source applies the saved volume and mute to the new AudioSource.
            MusicSourceManager.Source = parent.gameObject.AddComponent<AudioSource>();
            // Only the music source loops, and this setting stays for every later PlayMusic call.
            MusicSourceManager.Source.loop = true;
            SoundEffectsSourceManager.Source = parent.gameObject.AddComponent<AudioSource>();
        }

        public AudioSource StopMusic()
        {
            MusicSourceManager.Source.Stop();

            return MusicSourceManager.Source;
        }

        /// <summary>
        /// Loads clipName as an AudioClip through the asset bundle manager: music/music_01 is asset
        /// music_01 in bundle music.
        /// </summary>
        public AudioSource PlayMusic(string clipName, bool loop)
        {
            CurrentMusic = clipName;

            var clip = ClientSingleton.Instance.AssetBundleManager.LoadAsset(clipName, typeof(AudioClip)) as AudioClip;
            if (clip != null)
            {
                // The music volume is applied once, inside PlaySound.
                return PlaySound(clip, 1, 1, false, true);
            }

            Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.WARN, string.Format("Music clip '{0}' was not loaded!", clipName));
            // When loading fails, the music source is returned unchanged and goes on playing
            // whatever it had.
            return MusicSourceManager.Source;
        }

        /// <summary>
        /// Not a one-shot: replaces the effects source's clip and restarts it, cutting off whatever
        /// it was playing.
        /// </summary>
        public AudioSource PlaySoundClip(AudioClip clip)
        {
            return PlaySound(clip, 1, 1, false);
        }

        /// <summary>
        /// One-shot: layers the clip over whatever the effects source is already playing.
        /// </summary>
        public AudioSource PlaySound(AudioClip clip)
        {
            return PlaySound(clip, 1, 1, true);
        }

        public AudioSource PlaySound(AudioClip clip, float volume)
        {
            return PlaySound(clip, volume, 1, true);
        }

        /// <summary>
        /// Effective volume is the override (or the given volume) times the channel volume. With
        /// volume 1, no override and an effects channel at 0.75, it is 0.75; a 0.5 override for
        /// that clip name gives 0.375. At or below 0.01, or before CreateRequiredComponents,
        /// nothing plays and null is returned.
        /// </summary>
        public AudioSource PlaySound(AudioClip clip, float volume, float pitch, bool oneShot, bool music = false)
        {
            if (clip == null) return  null;
            // An override replaces the caller's volume rather than scaling it.
            if (ClientSingleton.Instance.VolumeOverridesManager != null && ClientSingleton.Instance.VolumeOverridesManager.Volumes.ContainsKey(clip.name))
            {
                volume = ClientSingleton.Instance.VolumeOverridesManager.Volumes[clip.name];
            }

            if (music)
            {
                // Reading Volume also re-reads PlayerPrefs and resets the source's own volume to
                // the channel value.
                volume *= MusicSourceManager.Volume;
            }
            else
            {
                volume *= SoundEffectsSourceManager.Volume;
            }
            if (clip != null)
            {
                if (volume > 0.01f && _listener != null)
                {
                    var manager = music ? MusicSourceManager : SoundEffectsSourceManager;
                    if (manager != null)
                    {
                        manager.Source.pitch = pitch;
                        if (!music && oneShot)
                        {
                            // The source is set to 1 because PlayOneShot multiplies its volume
                            // scale by the source volume, so the one-shot plays at exactly the
                            // computed value.
                            manager.Source.volume = 1;
                            manager.Source.PlayOneShot(clip, volume);
                        }
                        else
                        {
                            // Looping and music playback set the scaled volume on the source only,
                            // so the channel's saved setting is not overwritten.
                            manager.Source.volume = volume;
                            manager.Source.clip = clip;
                            manager.Source.Play();
                        }
                    }

                    // Returns the source that was used, so callers can stop or adjust it.
                    return manager.Source;
                }
            }
            else return null;
            return null;
        }
        /// <summary>
        /// Decides by Application.loadedLevelName. A scene not in the map leaves the current music
        /// alone, and a track that is already current is not restarted.
        /// </summary>
        public void LevelWasLoaded(int level)
        {
            if (_sceneMusic.ContainsKey(Application.loadedLevelName))
            {
                if (CurrentMusic == null || !CurrentMusic.Equals(_sceneMusic[Application.loadedLevelName]))
                {
                    Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.DEBUG, "Starting music");
                    PlayMusic(_sceneMusic[Application.loadedLevelName], true);
                }
            }
        }
    }

    /// <summary>
    /// Volume and mute for one channel, pushed onto an optional AudioSource and stored in
    /// PlayerPrefs. The getters re-read PlayerPrefs on every call, so a value written under the
    /// same key elsewhere wins.
    /// </summary>
    public class AudioSourceManager
    {
        /// <summary>
        /// A static bool defaults to false, so a channel with nothing saved starts unmuted.
        /// </summary>
        private static bool DEFAULT_MUTED;

        private AudioSource _source;
        private string _volumeName, _mutedName;
        private bool _muted = DEFAULT_MUTED;
        private static float DEFAULT_VOLUME = 0.75f;
        private float _volume = DEFAULT_VOLUME;

        public AudioSourceManager(string name)
        {
            _volumeName = string.Format("{0}_volume", name);
            _mutedName = string.Format("{0}_muted", name);
        }

        public float Volume
        {
            get
            {
                // The cached value is only the fallback for a missing key. Each read also pushes
                // the value onto the source, overwriting any per-play volume PlaySound set.
                _volume = PlayerPrefs.GetFloat(_volumeName, _volume);
                if (_source != null)
                {
                    _source.volume = _volume;
                }
                return _volume;
            }
            set
            {
                // Clamped to 0–1 before storing: 1.4 is saved as 1 and -0.2 as 0.
                _volume = Mathf.Clamp(value, 0f, 1f);
                if (_source != null)
                {
                    _source.volume = _volume;
                }
                PlayerPrefs.SetFloat(_volumeName, _volume);

                // Flushes to disk now. The Muted setter only sets its key, leaving the flush to a
                // later Save such as SavePlayerSettings.
                PlayerPrefs.Save();
            }
        }

        public bool Muted
        {
            get
            {
                // Stored as int 1 for muted and 0 otherwise; any other stored value reads as
                // unmuted.
                _muted = PlayerPrefs.GetInt(_mutedName, _muted ? 1 : 0) == 1 ? true : false;
                if (_source != null)
                {
                    _source.mute = _muted;
                }
                return _muted;
            }
            set
            {
                _muted = value;
                if (_source != null)
                {
                    _source.mute = _muted;
                }
                PlayerPrefs.SetInt(_mutedName,  _muted ? 1 : 0);
            }
        }

        public AudioSource Source
        {
            get { return _source; }
            // Assigning a source applies the saved settings to it at once, so assigning null
            // throws inside LoadPlayerSettings.
            set
            {
                _source = value;
                LoadPlayerSettings();
            }
        }

        private void LoadPlayerSettings()
        {
            // Falls back to DEFAULT_VOLUME (0.75), not the cached value, when nothing is saved.
            _volume = PlayerPrefs.GetFloat(_volumeName, DEFAULT_VOLUME);
            _source.volume = _volume;
            _muted = PlayerPrefs.GetInt(_mutedName, _muted ? 1 : 0) == 1 ? true : false;
            _source.mute = _muted;
        }

        /// <summary>
        /// Writes both cached values and flushes them, which also persists a Muted change that had
        /// only been set.
        /// </summary>
        public void SavePlayerSettings()
        {
            PlayerPrefs.SetFloat(_volumeName, _volume);
            PlayerPrefs.SetInt(_mutedName, _muted ? 1 : 0);

            PlayerPrefs.Save();
        }
    }
}
