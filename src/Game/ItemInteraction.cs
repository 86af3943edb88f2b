/*
 * Lets one specific item be used on this object once. The matching item can grant another item,
 * run an event, swap models and play a sound, after which the component disables itself.
 * Empty-handed investigation runs InvestigateEvent if one is set. Only the component's enabled
 * state is saved, and loading derives the disabled flag from it.
 */
using Characters.Player;
using Director;
using Director.Inventory;
using Sound;
using UnityEngine;
using SaveGame;
using Logger = Director.Logger;

namespace Game
{
    public class ItemInteraction : MonoBehaviour, IInteractable, ISaveble
    {
        public ItemData ItemToUse;
        public ItemData ItemToRecieve;
        public GameObject ModelToActivate;
        public GameObject ModelToDeactivate;

        public string InvestigateEvent;
        public string CorrectItemEvent;
        public SoundEvent UnlockSound;

        /// <summary>
        /// The interaction checks read this flag, not enabled, so it is what blocks further use
        /// after the correct item.
        /// </summary>
        private bool _disabled;

        private void Start()
        {
            // The model to reveal stays hidden until the correct item is used.
            if (ModelToActivate != null)
            {
                ModelToActivate.SetActive(false);
            }
        }

        public bool CanInteract(ItemData item)
        {
            // Any held item is accepted here; UseItem compares it with ItemToUse and returns false
            // for a mismatch.
            return item != null && !_disabled;
        }

        public bool CanInvestigate(ItemData item)
        {
            return item == null && InvestigateEvent.Length > 0 && !_disabled;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (pickedUpItem != null)
            {
                if (pickedUpItem == ItemToUse)
                {
                    OnCorrectItem();
                    return true;
                }
                return false;
            }
            
            if (icon == PlayerCrosshair.CrosshairType.Investigate)
            {
                Manuscriptor.RunEvent(InvestigateEvent);
            }
            return true;
        }

        private void OnCorrectItem()
        {
            if (ItemToRecieve != null)
            {
                // The inventory is looked up each time on the root object named Director.
                Inventory inventory = GameObject.Find("/Director").GetComponent<Inventory>();
                inventory.PickupItem(ItemToRecieve);
            }

            if (CorrectItemEvent.Length > 0)
            {
                Manuscriptor.RunEvent(CorrectItemEvent);
            }

            if (ModelToActivate != null)
            {
                ModelToActivate.SetActive(true);
            }

            if (ModelToDeactivate != null)
            {
                ModelToDeactivate.SetActive(false);
            }
            
            if (UnlockSound != null)
            {
                AudioManager.QueueEvent(UnlockSound, gameObject: gameObject);
            }
            _disabled = true;
            // Save records this disabled component as the used state.
            enabled = false;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("ItemInteraction_Enabled", enabled);
        }

        public void Load(SaveData saveData)
        {
            enabled = saveData.GetBool("ItemInteraction_Enabled", enabled);
            _disabled = !enabled;
        }
    }
}
