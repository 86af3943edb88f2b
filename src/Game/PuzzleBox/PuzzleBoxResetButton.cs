/*
 * A reset lever for a PuzzleBox. Using it asks the box to restore the buttons' starting states,
 * then blocks further use for one second by clearing _canPress and waiting in a coroutine.
 */
using System.Collections;
using Characters.Player;
using Director.Inventory;
using SaveGame;
using UnityEngine;

namespace Game.PuzzleBox
{
    public class PuzzleBoxResetButton : MonoBehaviour, IInteractable
    {
        public PuzzleBox PuzzleBox;

        private bool _canPress;
            
        private void Start()
        {
            _canPress = true;
        }

        public bool CanInteract(ItemData item)
        {
            return item == null && _canPress;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (_canPress)
            {
                // ResetPuzzle may do nothing if a button is still rotating, but the cooldown
                // starts anyway.
                PuzzleBox.ResetPuzzle();
                _canPress = false;
                StartCoroutine(WaitToPress());
            }

            // Always reports the interaction as handled, including during the cooldown.
            return true;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        private IEnumerator WaitToPress()
        {
            yield return new WaitForSeconds(1f);
            _canPress = true;
        }
    }
}
