using System.Collections;
using System.Collections.Generic;
using Fabric;
using Game.Options;
using UnityEngine;
using AudioManager = global::Sound.AudioManager;

namespace Assets.Scripts.Sound
{
    /// <summary>
    /// Singleton on the "/MusicManager" object of the sound scene. It plays one music theme at a time
    /// as a Fabric event (the theme's name, with its level as the parameter) on its own game object,
    /// and keeps the music zones: the last one entered chooses the music, unless a manuscript has
    /// taken over the music with IgnoreMusicZones. MusicZone triggers enter and leave the zones.
    /// </summary>
    public class MusicManager : MonoBehaviour
    {
        public static MusicManager Instance;

        /// <summary>
        /// While true, entering and leaving zones only records them and does not change the music.
        /// </summary>
        public bool IgnoreMusicZones { get; set; }

        private class MusicZone
        {
            public string ThemeName;
            public int Level;
        }

        private readonly List<MusicZone> _zones = new List<MusicZone>();
        private string _currentTheme;
        private int _currentLevel;
        private float _currentVolume = 1f;
        private Coroutine _fade;

        private void OnEnable()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Plays the theme at the level; a different theme fades the old one out first when
        /// fadeVolume is set. With setVolume the music goes to volumeInDb (faded or at once),
        /// otherwise it plays at full volume.
        /// </summary>
        public static void PlayMusic(string themeName, int level, bool setVolume, float volumeInDb, bool fadeVolume, float fadeTime)
        {
            if (Instance == null || string.IsNullOrEmpty(themeName))
            {
                return;
            }
            float volume = setVolume ? OptionsManager.ConvertDecibelToLinear(volumeInDb) : 1f;
            Instance.Play(themeName, level, volume, fadeVolume ? fadeTime : 0f);
        }

        /// <summary>
        /// Goes back to the music of the zone entered last; with no zone the music stays as it is.
        /// </summary>
        public static void ResetToZone()
        {
            if (Instance == null || Instance._zones.Count == 0)
            {
                return;
            }
            var zone = Instance._zones[Instance._zones.Count - 1];
            PlayMusic(zone.ThemeName, zone.Level, false, 0f, true, 3f);
        }

        /// <summary>
        /// The player entered a zone: its theme plays at its level, unless zones are ignored.
        /// </summary>
        public static void EnterZone(string themeName, int level)
        {
            if (Instance == null)
            {
                return;
            }
            Instance._zones.Add(new MusicZone { ThemeName = themeName, Level = level });
            if (!Instance.IgnoreMusicZones)
            {
                ResetToZone();
            }
        }

        /// <summary>
        /// The player left a zone: the music goes back to the zone entered before it, if any.
        /// </summary>
        public static void ExitZone(string themeName)
        {
            int index = Instance == null ? -1 : Instance._zones.FindLastIndex(z => z.ThemeName == themeName);
            if (index < 0)
            {
                return;
            }
            Instance._zones.RemoveAt(index);
            if (!Instance.IgnoreMusicZones)
            {
                ResetToZone();
            }
        }

        /// <summary>
        /// Forgets every zone, as when leaving the game for the main menu.
        /// </summary>
        public static void ClearZones()
        {
            if (Instance != null)
            {
                Instance._zones.Clear();
            }
        }

        private void Play(string themeName, int level, float volume, float fadeTime)
        {
            if (_fade != null)
            {
                StopCoroutine(_fade);
                _fade = null;
            }
            if (themeName == _currentTheme && level == _currentLevel)
            {
                _fade = StartCoroutine(FadeTo(themeName, volume, fadeTime));
                return;
            }
            _fade = StartCoroutine(Switch(themeName, level, volume, fadeTime));
        }

        private IEnumerator Switch(string themeName, int level, float volume, float fadeTime)
        {
            if (_currentTheme != null && _currentTheme != themeName)
            {
                yield return FadeTo(_currentTheme, 0f, fadeTime);
                AudioManager.QueueEvent(_currentTheme, EventAction.StopSound, gameObject);
                _currentVolume = 0f;
            }
            if (_currentTheme != themeName)
            {
                // A new theme starts silent when it is faded in.
                _currentVolume = fadeTime > 0f ? 0f : volume;
                AudioManager.QueueEvent(themeName, EventAction.SetVolume, gameObject, _currentVolume);
            }
            _currentTheme = themeName;
            _currentLevel = level;
            AudioManager.QueueEvent(themeName, EventAction.PlaySound, gameObject, level);
            yield return FadeTo(themeName, volume, fadeTime);
            _fade = null;
        }

        private IEnumerator FadeTo(string themeName, float volume, float fadeTime)
        {
            // Unscaled time keeps the music fading while the game is paused.
            float start = _currentVolume;
            for (float t = 0f; t < fadeTime; t += Time.unscaledDeltaTime)
            {
                _currentVolume = Mathf.Lerp(start, volume, t / fadeTime);
                AudioManager.QueueEvent(themeName, EventAction.SetVolume, gameObject, _currentVolume);
                yield return null;
            }
            _currentVolume = volume;
            AudioManager.QueueEvent(themeName, EventAction.SetVolume, gameObject, _currentVolume);
        }
    }
}
