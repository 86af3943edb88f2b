/*
 * Marks a spot the player can investigate but not interact with. An empty-handed use runs an
 * optional script event and then switches the player camera into the Investigate movement state,
 * passing this point. EnterView turns the object's own collider off while it is being viewed, and
 * LeaveView turns it back on.
 */
using Characters.Player;
using Characters.Player.MovementState;
using Director;
using Director.Inventory;

namespace Game.House
{
    public class InvestigatePoint : UnityEngine.MonoBehaviour, IInteractable
    {
        public UnityEngine.Transform PlayerTransform;
        public UnityEngine.Transform LanternPosition;
        public string InvestigateEvent;

        private UnityEngine.Collider _collider;

        // Use this for initialization
        void Start() {
            // Cached for EnterView and LeaveView, which need a Collider on the same GameObject and
            // need Start to have run first.
            _collider = GetComponent<UnityEngine.Collider>();
        }

        public bool CanInteract(ItemData item)
        {
            return false;
        }

        public bool CanInvestigate(ItemData item)
        {
            return item == null;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInvestigate(pickedUpItem))
            {
                // An empty string means there is no event to run; Length is read directly, so
                // InvestigateEvent must not be null.
                if (InvestigateEvent.Length > 0)
                {
                    Manuscriptor.RunEvent(InvestigateEvent);
                }

                // The script event runs before the camera changes state.
                PlayerCamera.Instance.SetMovementState(Characters.Player.MovementState.PlayerMovementState.MovementState.Investigate, this);

                return true;
            }

            return false;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(UnityEngine.Vector3 rayStartPosition, UnityEngine.Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        public void EnterView()
        {
            _collider.enabled = false;
        }

        public void LeaveView()
        {
            _collider.enabled = true;
        }
    }
}
