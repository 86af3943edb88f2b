/*
 * Lets the player unlock a Door from one side by turning a key object. Start locks the door unless
 * a restored save says the key was already turned. An empty-hand use rotates the key by
 * RotationAmount, then unlocks and opens the door and deactivates this object. The turned flag is
 * saved so the door stays unlocked after loading.
 */
using System.Collections;
using Characters.Player;
using Director.Inventory;
using Game;
using SaveGame;
using Sound;
using UnityEngine;

namespace MireVia
{
    public class OneSideDoorUnlocker : MonoBehaviour, IInteractable, ISaveble
    {
        public Door DoorToUnlock;
        public GameObject Key;
        public SoundEvent KeyUnlockSound;
        public float KeyTurnSpeed = 100;
        public Vector3 RotationAmount;

        private bool _isOpening = false;

        void Start()
        {
            // A true flag here can only come from Load, which means the key was already turned in
            // the save.
            if(!_isOpening)
                DoorToUnlock.Lock();
        }

        public bool CanInteract(ItemData item)
        {
            return item == null && !_isOpening;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, Director.Inventory.ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                // Set before the coroutine starts, so CanInteract refuses any further use.
                _isOpening = true;
                StartCoroutine(TurnKey());
            }

            return pickedUpItem == null;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        private IEnumerator TurnKey()
        {
            // The target is relative to the current pose. For example, RotationAmount (0, 0, 90)
            // turns the key 90 degrees about its local z axis.
            Quaternion targetRotation = Key.transform.localRotation * Quaternion.Euler(RotationAmount);
            while (targetRotation != Key.transform.localRotation)
            {
                // Degrees per second.
                Key.transform.localRotation = Quaternion.RotateTowards(Key.transform.localRotation, targetRotation,
                    Time.deltaTime * KeyTurnSpeed);
                yield return null;
            }

            DoorToUnlock.Unlock();
            DoorToUnlock.Open();
            // Deactivating this object removes the unlocker after use.
            gameObject.SetActive(false);
        }

        public void Save(SaveData saveData)
        {
            // Saved as true as soon as turning starts, even if the key has not finished.
            saveData.Put("OneSideDoorUnlocker_IsOpening", _isOpening);
        }

        public void Load(SaveData saveData)
        {
            _isOpening = saveData.GetBool("OneSideDoorUnlocker_IsOpening", _isOpening);
            if (_isOpening)
            {
                // Only unlocks the door here. Whether the door is open comes from the door's own
                // saved data.
                DoorToUnlock.Unlock();
            }
        }
    }
}
