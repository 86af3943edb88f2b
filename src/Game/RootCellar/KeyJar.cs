/*
 * Gives the player a key when the jar is used with an empty hand: it finds the root object named
 * Director, looks up the Inventory item whose asset name matches KeyName, sends that item in a
 * PickupItem message and then destroys the jar.
 */
using Characters.Player;
using Director.Inventory;
using Sound;
using UnityEngine;

namespace Game.RootCellar
{
    public class KeyJar : MonoBehaviour, IInteractable
    {
        public string KeyName;

        private void Start()
        {

        }

        private void Update()
        {

        }

        private void PickupKey()
        {
            var director = GameObject.Find("/Director");
            if (director)
            {
                // PickupItem takes the ItemData asset, so the key is looked up by its name.
                var key = System.Array.Find(director.GetComponent<Director.Inventory.Inventory>().AllItems, p => p != null && p.name == this.KeyName);
                // With no Director or no matching name, nothing is added, yet the jar is still
                // destroyed below.
                if (key) director.SendMessage("PickupItem", key);
            }

            Destroy(this.gameObject);
        }

        #region -- IInteractable interface ---------------------

        public bool CanInteract(ItemData item)
        {
            return true;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            // A held item is refused, so only an empty hand takes the key, even though CanInteract
            // always allows use.
            if (pickedUpItem != null)
            {
                return false;
            }

            this.PickupKey();
            return true;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }
        #endregion -------------------------------------------------------
    }
}
