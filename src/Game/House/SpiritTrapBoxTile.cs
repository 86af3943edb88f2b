/*
 * One clickable cell of the spirit trap box grid. The box assigns its grid coordinates, its
 * clickability and its arrow symbol. A click with empty hands, while the box's piece is not
 * moving, asks the box to move the piece here.
 */
using Characters.Player;
using Director;
using Director.Inventory;
using UnityEngine;
using Logger = Director.Logger;

namespace Game.House
{
    public class SpiritTrapBoxTile : MonoBehaviour, IInteractable
    {
        public SpiritTrapBox SpiritTrapBox;
        public int IndexX { get; set; }
        public int IndexY { get; set; }

        public bool IsClickable { get; set; }
        public PlayerCrosshair.InteractSymbol InteractSymbol { get; set; }

        private void Start()
        {
        }

        public bool CanInteract(ItemData item)
        {
            return item == null && IsClickable && !SpiritTrapBox.IsMoving;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                SpiritTrapBox.ClickedOnTile(this);
            }
            // Returns true for empty hands even when the click was ignored.
            return pickedUpItem == null;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return InteractSymbol;
        }
    }
}
