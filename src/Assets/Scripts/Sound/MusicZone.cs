using UnityEngine;

namespace Assets.Scripts.Sound
{
    /// <summary>
    /// A trigger volume whose theme MusicManager plays while the player is inside (unless a manuscript
    /// has taken over the music); ResetToZone returns to it.
    /// </summary>
    public class MusicZone : MonoBehaviour
    {
        public MusicTheme Theme;
        public int Level = 1;

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                MusicManager.EnterZone(Theme.ThemeName, Level);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                MusicManager.ExitZone(Theme.ThemeName);
            }
        }
    }
}
