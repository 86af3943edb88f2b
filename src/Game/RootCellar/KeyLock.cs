/*
 * Provides a lock that opens once with one specific key item. Using the correct key marks it open,
 * runs OnCorrectKeyEvent when that string is non-empty and unlocks DoorToUnlock when one is
 * assigned. Any other key is refused, and an empty hand runs InvestigateEvent instead. After
 * opening, CanInteract returns false. The open flag is saved and restored.
 */
using Characters.Player;
using Director;
using Director.Inventory;
using Sound;
using UnityEngine;

namespace Game.RootCellar
{
    public class KeyLock : MonoBehaviour, SaveGame.ISaveble, IInteractable
    {
        public ItemData CorrectKey;
        public MireVia.Door DoorToUnlock;
        public string OnCorrectKeyEvent;
        public string InvestigateEvent;

        private bool _isOpen = false;

        public bool CanInteract(ItemData item)
        {
            return !_isOpen;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (pickedUpItem != null)
            {
                if (pickedUpItem == CorrectKey)
                {
                    _isOpen = true;

                    if (OnCorrectKeyEvent.Length > 0)
                    {
                        Manuscriptor.RunEvent(OnCorrectKeyEvent);
                    }

                    if (DoorToUnlock != null)
                    {
                        DoorToUnlock.Unlock();
                    }

                    return true;
                }

                // A wrong key returns false and leaves the lock shut.
                return false;
            }
            else
            {
                Manuscriptor.RunEvent(this.InvestigateEvent);
                return true;
            }
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }


        #region SaveGame.ISaveble
        public void Save(SaveGame.SaveData saveData)
        {
            saveData.Put("KeyLock_IsOpen", _isOpen);
        }

        public void Load(SaveGame.SaveData saveData)
        {
            // Without a stored entry, the current value is kept.
            _isOpen = saveData.GetBool("KeyLock_IsOpen", _isOpen);
        }
        #endregion SaveGame.ISaveble
    }
}
