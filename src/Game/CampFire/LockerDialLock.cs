/*
 * One of the two arrow controls of a LockerDial. It forwards a click to RotateRight or RotateLeft
 * on the dial that LockerDial assigns to it in its Start, and it shows the matching rotation
 * crosshair symbol.
 */
using Characters.Player;
using Director.Inventory;
using UnityEngine;

namespace Game.CampFire
{
    public class LockerDialLock : MonoBehaviour, IInteractable
    {
        public LockerDial LockerDial { get; set; }
        public bool RotateRight;

        public bool CanInteract(ItemData item)
        {
            // Clicks are refused while the dial is rotating or waiting to check its angle.
            return item == null && !LockerDial.IsChanging;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem,
            PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem)) {
                if (RotateRight) {
                    LockerDial.RotateRight();
                }
                else
                {
                    LockerDial.RotateLeft();
                }
            }

            // Returns true whenever no item is held, even when the click was refused.
            return pickedUpItem == null;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return RotateRight ? PlayerCrosshair.InteractSymbol.RotationRight : PlayerCrosshair.InteractSymbol.RotationLeft;
        }
    }
}
