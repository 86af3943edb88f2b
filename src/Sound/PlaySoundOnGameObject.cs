using UnityEngine;

namespace Sound
{
    /// <summary>
    /// Plays sounds on its own game object. While OverrideSounds is set (SaveableAnimation
    /// restoring a clip's time) no sound is to play.
    /// </summary>
    public class PlaySoundOnGameObject : MonoBehaviour
    {
        public static bool OverrideSounds;
    }
}
