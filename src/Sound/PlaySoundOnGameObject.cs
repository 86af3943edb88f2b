using Fabric;
using UnityEngine;

namespace Sound
{
    /// <summary>
    /// Plays its sound event on its own game object when an animation event calls PlaySound.
    /// While OverrideSounds is set (SaveableAnimation restoring a clip's time) no sound plays.
    /// </summary>
    public class PlaySoundOnGameObject : MonoBehaviour
    {
        public static bool OverrideSounds;

        public SoundEvent SoundEvent;

        public void PlaySound()
        {
            if (!OverrideSounds)
            {
                AudioManager.QueueEvent(SoundEvent, EventAction.PlaySound, gameObject);
            }
        }
    }
}
