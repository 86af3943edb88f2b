/*
 * Starts the light projector when the player turns its crank with an empty hand: plays the crank
 * animation, turns the projector on and runs an optional script event. The crank can only turn the
 * projector on, and it can't be used while a fade is running or once the light is on.
 */
using Characters.Player;
using Characters.Player.MovementState;
using Director;
using Director.Inventory;

namespace Game.House
{
    public class LightProjectorCrank : UnityEngine.MonoBehaviour, IInteractable
    {
        public LightProjector LightProjector;
        public UnityEngine.Animation TurnOnAnimation;
        public string StartEvent;

        // Use this for initialization
        void Start() {
        
        }

        public bool CanInteract(ItemData item)
        {
            return item == null && !LightProjector.IsSwitching && !LightProjector.IsOn;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                TurnOnAnimation.Play();

                LightProjector.TurnOnLight();

                if (!string.IsNullOrEmpty(StartEvent))
                {
                    Manuscriptor.RunEvent(StartEvent);
                }

                return true;
            }

            // An empty-handed use that was refused still returns true; only a held item returns
            // false.
            return pickedUpItem == null;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(UnityEngine.Vector3 rayStartPosition, UnityEngine.Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }
    }
}
