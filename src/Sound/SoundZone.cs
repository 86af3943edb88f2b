using UnityEngine;

namespace Sound
{
    /// <summary>
    /// A trigger volume that plays its SoundZoneData while the player is inside: entering and leaving
    /// hand the zone to AudioManager.EnterSoundZone / ExitSoundZone, as TogglableReverbZone does with its
    /// reverb.
    /// </summary>
    public class SoundZone : MonoBehaviour
    {
        public SoundZoneData SoundZoneData;

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                AudioManager.EnterSoundZone(SoundZoneData);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                AudioManager.ExitSoundZone(SoundZoneData);
            }
        }
    }
}
