// Stand-in for UnityEngine.AudioSource, AudioListener, AudioReverbZone and their enums (Unity engine):
// plain components; the listener keeps its volume and pause. Nothing is heard.

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Custom = 2 }
    public enum AudioReverbPreset { Off, Room = 3, Cave = 9, Forest = 16 }

    public sealed class AudioSource : Behaviour
    {
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioReverbZone : Behaviour
    {
    }
}
