/*
 * Rotates one disc of a dial puzzle a fixed step around its local X axis each time the player uses
 * it with empty hands, cycling through the dial's settings. The setting is reset to StartSetting
 * on enable and turned into a starting angle in Start. It is advanced only after the rotation
 * coroutine finishes, and the owning PuzzleDial is notified at that point. The setting is saved
 * and loaded as an integer.
 */
using Characters.Player;
using Characters.Player.MovementState;
using Director;
using Director.Inventory;
using SaveGame;
using Sound;
using UnityEngine;
using Logger = Director.Logger;
using Random = System.Random;

namespace Game.House
{
    public class PuzzleDialDisc : MonoBehaviour, IInteractable, ISaveble
    {
        public bool CanUse { get; set; }
        public PuzzleDial PuzzleDial;
        public PuzzleDial.DialSetting StartSetting;
        public PuzzleDial.DialSetting CorrectSetting;
        public float RotationAmount = 90;
        public float RotationSpeed = 100;
        private PuzzleDial.DialSetting _settingIndex;
        private bool _isChanging;

        private void OnEnable()
        {
            _settingIndex = StartSetting;
        }

        private void Start()
        {
            // The setting's integer value times RotationAmount gives the disc angle, so setting 2
            // with the default 90 gives 180 degrees.
            transform.localRotation = Quaternion.Euler((int) _settingIndex * RotationAmount, 0, 0);
        }

        public bool CanInteract(ItemData item)
        {
            // Rotation is refused while one is already running, when an item is held, when CanUse
            // is off, or once the dial is done.
            return item == null && !_isChanging && CanUse && !PuzzleDial.IsDone;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                StartCoroutine(RotateDisc());
                _isChanging = true;
            }

            // Returns true for empty hands even when the rotation was refused, and false for any
            // held item.
            return pickedUpItem == null;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        public bool IsCorrect()
        {
            return _settingIndex == CorrectSetting;
        }

        private System.Collections.IEnumerator RotateDisc()
        {
            AudioManager.QueueEvent(PuzzleDial.DialRotateSound, gameObject: gameObject);
            // The target is the current rotation turned a further RotationAmount degrees, so each
            // step is relative to wherever the disc is now.
            var targetRotation = transform.localRotation * Quaternion.Euler(RotationAmount, 0, 0);
            while (transform.localRotation != targetRotation)
            {
                transform.localRotation = Quaternion.RotateTowards(transform.localRotation, targetRotation,
                    Time.deltaTime * RotationSpeed);
                yield return null;
            }

            // The index is advanced and the busy flag cleared before PuzzleDial is notified, so
            // the dial sees the new setting and the disc can be turned again.
            SetNextIndex();
            _isChanging = false;
            PuzzleDial.OnDiscRotated();
        }

        private void SetNextIndex()
        {
            _settingIndex += 1;
            var maxValue = 4;
            // Once the setting passes value 4 it wraps back to Sigma, so the disc cycles through a
            // fixed set of settings.
            if ((int) _settingIndex > maxValue) _settingIndex = PuzzleDial.DialSetting.Sigma;
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("PuzzleDialDisc_SettingIndex", (int) _settingIndex);
        }

        public void Load(SaveData saveData)
        {
            _settingIndex = (PuzzleDial.DialSetting) saveData.GetInt("PuzzleDialDisc_SettingIndex", (int) _settingIndex);
        }
    }
}
