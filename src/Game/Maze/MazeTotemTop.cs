/*
 * Handles the pebble socket on top of a totem. With a pebble item in hand it inserts it into an
 * empty socket; with an empty hand it takes the pebble out; with an empty hand at an empty socket
 * it runs an investigate event. It registers itself on its MazeTotem when enabled and keeps its
 * box collider widened while the socket is empty.
 */
using Characters.Player;
using Director.Inventory;
using UnityEngine;

namespace Game.Maze
{
    public class MazeTotemTop : MonoBehaviour, IInteractable
    {
        public MazeTotem MazeTotem;

        public string InvestigateEvent;

        private Vector3 _originalSize;
        private BoxCollider _boxCollider;
        
        public void OnEnable()
        {
            // MazeTotem uses this reference to disable the top when the seal opens and on load.
            MazeTotem.MazeTotemTop = this;
        }

        private void Start()
        {
            _boxCollider = GetComponent<BoxCollider>();
            _originalSize = _boxCollider.size;
            // An empty socket gets a collider doubled in x and z; for example 0.5 × 0.3 × 0.5
            // becomes 1 × 0.3 × 1. UseItem switches between the two sizes.
            _boxCollider.size = new Vector3(_originalSize.x*2, _originalSize.y, _originalSize.z*2);
        }

        public bool CanInteract(ItemData item)
        {
            // The top is disabled by MazeTotem.OnMazeUnlocked or Load, which locks the pebble in.
            if (!enabled)
                return false;

            // An empty hand means removal, which needs a pebble present; holding an item means
            // adding, which needs one of the totem's pebbles and the socket empty.
            return TriesToRemove(item) ? CanRemove() : CanAdd(item);
        }

        private bool CanAdd(ItemData item)
        {
            return MazeTotem.CurrentPebble == MazeTotem.MazeTotemPebble.None &&
                (item == MazeTotem.PebbleItemMiddle || item == MazeTotem.PebbleItemWater || item == MazeTotem.PebbleItemMountain ||
                 item == MazeTotem.PebbleItemVines || item == MazeTotem.PebbleItemExtra1 || item == MazeTotem.PebbleItemExtra2);
        }

        private bool CanRemove()
        {
            return !(MazeTotem.CurrentPebble == MazeTotem.MazeTotemPebble.None);
        }

        private static bool TriesToRemove(ItemData item)
        {
            return item == null;
        }

        public bool CanInvestigate(ItemData item)
        {
            // Excludes the removal case, so with an empty hand either the pebble comes out or, at
            // an empty socket, this event runs.
            return item == null && MazeTotem.CurrentPebble == MazeTotem.MazeTotemPebble.None && InvestigateEvent.Length > 0;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem,
            PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                // CanInteract lets only a pebble through to AddPebble.
                if (pickedUpItem == null && MazeTotem.CurrentPebble != MazeTotem.MazeTotemPebble.None)
                {
                    MazeTotem.RemovePebble();
                    _boxCollider.size = new Vector3(_originalSize.x*2, _originalSize.y, _originalSize.z*2);
                }
                else
                {
                    MazeTotem.AddPebble(pickedUpItem);
                    _boxCollider.size = _originalSize;
                }
                // True after an add or remove; otherwise the result is whether the hand was empty.
                return true;
            }
            
            if (CanInvestigate(pickedUpItem))
            {
                Director.Manuscriptor.RunEvent(InvestigateEvent);   
            }

            return pickedUpItem == null;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }
    }
}
