/*
 * Opens a trapdoor when the player uses the Key item on the keyhole, by running two rotations one
 * after the other in a coroutine.
 */
using System.Collections;
using Characters.Player;
using Director;
using UnityEngine;
using ItemData = Director.Inventory.ItemData;

namespace Game.RootCellar
{
    public class TrapdoorKeyHole : MonoBehaviour, IInteractable
    {
        public ItemData Key;

        private bool _opening;
        
        void Start ()
        {
	
        }
        
        void Update ()
        {
	
        }

        public bool CanInteract(ItemData item)
        {
            // Interactable until opening starts. _opening is never cleared, so the trapdoor opens
            // at most once.
            return !_opening;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            // An empty hand or any item other than Key returns false and starts nothing.
            if (pickedUpItem == null || pickedUpItem != Key)
            {
                return false;
            }

            StartCoroutine(AnimateTrapDoor());
            return true;
        }

        private IEnumerator AnimateTrapDoor()
        {
            _opening = true;
            // The first child is shown and rotated to 90 degrees about Y, then the parent is
            // rotated to -100 degrees about Z. Because each WaitForRotation is yielded, the second
            // rotation only starts after the first one finishes.
            Transform childTransform = transform.GetChild(0);
            childTransform.gameObject.SetActive(true);
            yield return new WaitForRotation(childTransform, Quaternion.Euler(0f, 90f, 0f), 90f, true);
            yield return new WaitForRotation(transform.parent, Quaternion.Euler(0f, 0f, -100f), 180f, true);
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }
    }
}
