// Stand-in for UnityEngine.AudioSource, AudioClip, AudioListener, AudioReverbZone and their enums (Unity engine):
// plain components that keep the values set on them. Play sets isPlaying and Stop clears it; the play position
// runs with real (unscaled) time, and a clip that is not looped ends after its length. Nothing is heard.
using System;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioReverbPreset
    {
        Off, Generic, PaddedCell, Room, Bathroom, Livingroom, Stoneroom, Auditorium, Concerthall, Cave, Arena, Hangar,
        CarpetedHallway, Hallway, StoneCorridor, Alley, Forest, City, Mountains, Quarry, Plain, ParkingLot, SewerPipe,
        Underwater, Drugged, Dizzy, Psychotic, User
    }

    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public bool loadInBackground { get; set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
    }

    public sealed class AudioSource : Behaviour
    {
        bool _playing, _paused;
        float _elapsed, _resumedAt, _pitch = 1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool bypassEffects { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioClip lastOneShot { get; private set; }
        public int oneShotCount { get; private set; }

        float Raw => _elapsed + (_playing ? Math.Max(0f, Time.unscaledTime - _resumedAt) * Math.Abs(_pitch) : 0f);
        bool Ended => !loop && (clip == null || Raw >= clip.length);

        public float pitch
        {
            get => _pitch;
            set { _elapsed = Raw; _resumedAt = Time.unscaledTime; _pitch = value; }
        }
        public bool isPlaying
        {
            get
            {
                if (_playing && Ended) { _playing = false; _elapsed = 0f; }
                return _playing;
            }
        }
        public float time
        {
            get
            {
                if (!isPlaying && !_paused) return 0f;
                var raw = Raw;
                return clip == null || clip.length <= 0f ? 0f : loop ? raw % clip.length : Math.Min(raw, clip.length);
            }
            set { _elapsed = Math.Max(0f, value); _resumedAt = Time.unscaledTime; }
        }
        public int timeSamples
        {
            get => clip == null ? 0 : (int)(time * clip.frequency);
            set => time = clip == null || clip.frequency == 0 ? 0f : (float)value / clip.frequency;
        }

        public void Play() { _elapsed = 0f; _resumedAt = Time.unscaledTime; _playing = clip != null; _paused = false; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { Play(); _elapsed = -delay; }
        public void Stop() { _playing = false; _paused = false; _elapsed = 0f; }
        public void Pause()
        {
            if (!isPlaying) return;
            _elapsed = Raw; _playing = false; _paused = true;
        }
        public void UnPause()
        {
            if (!_paused) return;
            _paused = false; _playing = true; _resumedAt = Time.unscaledTime;
        }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { lastOneShot = clip; oneShotCount++; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip; source.volume = volume; source.spatialBlend = 1f;
            source.Play();
            Destroy(go, clip != null ? clip.length : 0f);
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioReverbZone : Behaviour
    {
        public AudioReverbPreset reverbPreset { get; set; } = AudioReverbPreset.Generic;
        public float minDistance { get; set; } = 10f;
        public float maxDistance { get; set; } = 15f;
        public int room { get; set; } = -1000;
        public int roomHF { get; set; } = -100;
        public int roomLF { get; set; }
        public float decayTime { get; set; } = 1.49f;
        public float decayHFRatio { get; set; } = 0.83f;
        public int reflections { get; set; } = -2602;
        public float reflectionsDelay { get; set; } = 0.007f;
        public int reverb { get; set; } = 200;
        public float reverbDelay { get; set; } = 0.011f;
        public float diffusion { get; set; } = 100f;
        public float density { get; set; } = 100f;
    }
}
