using System;

namespace Assets.Scripts.Sound.SoundTrigger
{
    /// <summary>
    /// One sound instruction: the Fabric event, what to do with it, and the value passed along
    /// (the volume or pitch for SetVolume/SetPitch).
    /// </summary>
    [Serializable]
    public class SoundCommand
    {
        public string EventName;
        public global::Sound.AudioManager.SoundEffectAction Action;
        public float Value;
    }
}
