/*
 * A one-time empty-handed switch that plays its animation, if one is set, and clears fog: each fog
 * particle system stops emitting at once, and two seconds later the fog objects are deactivated.
 * _canUse is cleared on use, so CanInteract refuses every later attempt.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using Director.Inventory;
using UnityEngine;
using static Characters.Player.PlayerCrosshair;

namespace Game.TheFire
{
    public class TriangleTotem : MonoBehaviour, IInteractable
    {
        public Animation Animation;
        public List<GameObject> FogToRemove;

        private bool _canUse = true;

        private const float waitBeforeTurnOff = 2f;

        public bool CanInteract(ItemData item)
        {
            return item == null && _canUse;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, CrosshairType icon)
        {
            if (pickedUpItem == null)
            {
                StartCoroutine(TurnOffFog());
                return true;
            }

            return false;
        }

        public InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return InteractSymbol.Hand;
        }

        IEnumerator TurnOffFog()
        {
            // Cleared before anything else and never set back.
            _canUse = false;
            if (Animation != null)
            {
                Animation.Play();
            }
            foreach (GameObject go in FogToRemove)
            {
                // Each entry needs a ParticleSystem on the object itself.
                go.GetComponent<ParticleSystem>().Stop();
            }
            // Emission is stopped first, so particles already out get this time before the objects
            // are hidden.
            yield return new WaitForSeconds(waitBeforeTurnOff); 
            foreach (GameObject go in FogToRemove)
            {
                go.SetActive(false);
            }
        }
    }
}
