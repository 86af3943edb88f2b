using System;

namespace Sound
{
    /// <summary>
    /// A Fabric event picked in the inspector: its name is what AudioManager posts, and an EventID
    /// above 0 means an event has been chosen.
    /// </summary>
    [Serializable]
    public class SoundEvent
    {
        public string EventName;
        public int EventID;
    }
}
