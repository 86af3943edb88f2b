using System;

namespace Assets.Scripts.Sound
{
    /// <summary>
    /// A music volume picked in the inspector, in decibels.
    /// </summary>
    [Serializable]
    public class MusicVolume
    {
        public float VolumeInDB;
    }
}
