/*
 * Turns a scene object into an inventory pickup. Interacting with empty hands adds Item to the
 * Inventory, runs the optional OnPickupEvent script event and then hides the object. The Inventory
 * is looked up on the "/Director" object in Start. OnEnable puts the object on the
 * "PlayerInteract" layer, and does so in edit mode too.
 */
using Characters.Player;
using Director;
using Director.Inventory;
using UnityEngine;

namespace Game {
    [RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
    [ExecuteInEditMode]
    public class PickupItem : MonoBehaviour, IInteractable {
        public ItemData Item;
        public string OnPickupEvent;
        [SerializeField] public bool changeMesh;
        [SerializeField] public bool CanHaveMultiple;

        private Inventory _inventory;

        public PickupItem() {
            changeMesh = true;
            CanHaveMultiple = true;
        }

        public void OnEnable() {
            gameObject.layer = LayerMask.NameToLayer("PlayerInteract");
        }

        private void Start() {
            var d = GameObject.Find("/Director");
            if (d) {
                _inventory = d.GetComponent<Inventory>();
            }
        }

        /// <summary>
        /// Interaction needs empty hands. When CanHaveMultiple is false, an Item already in
        /// PickedUpItems blocks it.
        /// </summary>
        public bool CanInteract(ItemData item) { return item == null && ShouldPickup();}

        private bool ShouldPickup() {
            return CanHaveMultiple || !_inventory.PickedUpItems.Contains(Item);
        }
        public bool CanInvestigate(ItemData item) { return false; }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem,
            PlayerCrosshair.CrosshairType icon) {
            if (CanInteract(pickedUpItem)) {
                
                _inventory.PickupItem(Item);
                
                if (OnPickupEvent.Length > 0) {
                    Manuscriptor.RunEvent(OnPickupEvent);
                }

                gameObject.SetActive(false);
            }

            // Returns true whenever no item is held, even if CanInteract refused and nothing was
            // picked up.
            return pickedUpItem == null;
        }
        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition) { return PlayerCrosshair.InteractSymbol.Hand; }
    }
}
