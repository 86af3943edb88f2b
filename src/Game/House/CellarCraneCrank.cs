/*
 * Lets the player work a cellar crane crank with an empty hand while the crane isn't running an
 * animation. Each use calls either the sideways move or the up-and-down move on the linked
 * CellarCrane, depending on SwitchSideways.
 */
using Characters.Player;
using Characters.Player.MovementState;
using Director.Inventory;

namespace Game.House
{
    public class CellarCraneCrank : UnityEngine.MonoBehaviour, IInteractable
    {
        public bool SwitchSideways;
        public CellarCrane CellarCrane;

        // Use this for initialization
        void Start() {
        
        }

        public bool CanInteract(ItemData item)
        {
            return item == null && !CellarCrane.IsRunningAnimation();
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (SwitchSideways)
            {
                CellarCrane.SwitchSideways();
            }
            else
            {
                CellarCrane.SwitchUpAndDown();
            }

            // UseItem doesn't call CanInteract itself and returns true in every case.
            return true;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(UnityEngine.Vector3 rayStartPosition, UnityEngine.Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }
    }
}
