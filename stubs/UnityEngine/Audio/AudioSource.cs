// Stand-in for UnityEngine.AudioSource, AudioListener, AudioReverbZone and their enums (Unity engine):
// plain components; the listener keeps its volume and pause. Nothing is heard.

namespace UnityEngine
{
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
