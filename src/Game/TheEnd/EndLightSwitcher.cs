/*
 * Swaps the lighting near the end. On enable it turns off the guiding light's shadows and hides
 * the player light. When the player enters the trigger, it restores soft shadows, clears
 * FadeInLight, shows the player light and hides itself.
 */
using UnityEngine;

namespace Game.TheEnd
{
    public class EndLightSwitcher : MonoBehaviour
    {
        public OutsideVisionSphere OutsideVision;
        public PlayerLightFollower PlayerLightFollower;

        private void OnEnable()
        {
            OutsideVision.GuidingLight.shadows = LightShadows.None;
            PlayerLightFollower.gameObject.SetActive(false);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag.Equals("Player"))
            {
                OutsideVision.GuidingLight.shadows = LightShadows.Soft;
                OutsideVision.FadeInLight = false;
                PlayerLightFollower.gameObject.SetActive(true);
                // Hiding itself means the switch happens once per enable.
                gameObject.SetActive(false);
            }
        }
    }
}
