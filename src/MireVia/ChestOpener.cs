/*
 * Rotates a chest lid between a closed and an open angle when the player uses it with an empty
 * hand, and copies the lid's rotation onto the extra level-of-detail objects. Start reads the
 * closed angles from the lid's scene pose and builds the open angles by replacing only the z
 * component with OpenRotation. Toggle flips the open flag and starts a coroutine that turns the
 * lid toward the matching angles. Between an enter and an exit reported to OnPlayerCollision, a
 * polling routine blocks opening unless the player is below the chest. The open flag is saved, and
 * a restored value takes priority over IsOpenAtStart.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using Game;
using SaveGame;
using Sound;
using UnityEngine;

namespace MireVia
{
    public class ChestOpener : MonoBehaviour, IInteractable, ISaveble
    {
        public GameObject ChestLid;

        /// <summary>
        /// Z Euler angle in degrees for the open pose. For example, closed angles (0, 90, 0) and
        /// OpenRotation 110 give open angles (0, 90, 110).
        /// </summary>
        public float OpenRotation;
        /// <summary>
        /// Degrees per second, scaled by frame time in RotateTowards.
        /// </summary>
        public float RotationSpeed;
        public bool IsOpenAtStart;

        public string EventOnInteract;
        public SoundEvent OpeningSound;
        public SoundEvent ClosingSound;

        /// <summary>
        /// Each of these receives the lid's local rotation whenever the lid moves or snaps, so they
        /// must share the lid's rest pose.
        /// </summary>
        public List<GameObject> OtherLODs;

        /// <summary>
        /// Written every frame by CheckCanOpen and set back to true when the player leaves.
        /// </summary>
        private bool _canOpen = true;

        private bool _isOpen;
        private bool _isLoaded;
        /// <summary>
        /// True while UpdateRotation runs, and CanInteract returns false during that time.
        /// </summary>
        private bool _isChanging;

        private Vector3 _closedAngles;
        private Vector3 _openAngles;

        private Transform _playerTransform;
        private Coroutine _checkCanOpenRoutine;

        private void Start()
        {
            // Load can run before Start and may already have set _isOpen from a save;
            // IsOpenAtStart only applies when no state was restored.
            if (!_isLoaded)
            {
                _isOpen = IsOpenAtStart;
            }

            // The closed angles come from the current pose, so the lid must be placed closed in
            // the scene even when it starts open.
            _closedAngles = ChestLid.transform.localEulerAngles;
            _openAngles = new Vector3(ChestLid.transform.localEulerAngles.x,
                ChestLid.transform.localEulerAngles.y, OpenRotation);

            if (_isOpen)
            {
                // Snaps straight to open with no sound and no event.
                ChestLid.transform.localRotation = Quaternion.Euler(_openAngles);
                foreach (var lod in OtherLODs)
                {
                    lod.transform.localRotation = ChestLid.transform.localRotation;
                }
            }
        }

        public bool CanInteract(Director.Inventory.ItemData item)
        {
            // All three must hold: an empty hand, no motion in progress, and no block from the
            // height check.
            return item == null && !_isChanging && _canOpen;
        }

        public bool CanInvestigate(Director.Inventory.ItemData item)
        {
            return false;
        }

        private IEnumerator UpdateRotation()
        {
            _isChanging = true;
            // Toggle flips _isOpen before starting this coroutine, so the target is the new state.
            Vector3 targetAngles = _isOpen ? _openAngles : _closedAngles;

            // An empty string skips the event.
            if (EventOnInteract.Length > 0)
            {
                Director.Manuscriptor.RunEvent(EventOnInteract);
            }
            if (_isOpen && OpeningSound.EventName.Length > 0)
            {
                AudioManager.QueueEvent(OpeningSound, parent: gameObject);
            }
            else if (!_isOpen && ClosingSound.EventName.Length > 0)
            {
                AudioManager.QueueEvent(ClosingSound, parent: gameObject);
            }

            // RotateTowards stops exactly on the target instead of overshooting, so this
            // comparison ends the loop once the lid arrives.
            while (ChestLid.transform.localRotation != Quaternion.Euler(targetAngles))
            {
                ChestLid.transform.localRotation = Quaternion.RotateTowards(ChestLid.transform.localRotation,
                    Quaternion.Euler(targetAngles), Time.deltaTime * RotationSpeed);
                foreach (var lod in OtherLODs)
                {
                    lod.transform.localRotation = ChestLid.transform.localRotation;
                }
                // One step per frame.
                yield return null;
            }

            _isChanging = false;
        }

        private IEnumerator CheckCanOpen()
        {
            while (true)
            {
                // The comparison is strict, so a player at exactly the chest's pivot height is
                // blocked too.
                _canOpen = _playerTransform.position.y < transform.position.y;
                yield return null;
            }
        }

        /// <summary>
        /// Does not call CanInteract itself. Any empty-hand use toggles the chest and reports that
        /// it was handled.
        /// </summary>
        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, Director.Inventory.ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (pickedUpItem == null)
            {
                Toggle();
                return true;
            }

            return false;
        }

        public void Toggle()
        {
            _isOpen = !_isOpen;
            StartCoroutine(UpdateRotation());
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        public void OnPlayerCollision(bool hasEntered, Transform playerTransform = null)
        {
            // Each enter stops any running routine before starting a new one, so only one
            // routine runs at a time.
            if (hasEntered)
            {
                _playerTransform = playerTransform;
                if (_checkCanOpenRoutine != null)
                {
                    StopCoroutine(_checkCanOpenRoutine);
                }
                _checkCanOpenRoutine = StartCoroutine(CheckCanOpen());
            }
            else
            {
                if (_checkCanOpenRoutine != null)
                {
                    StopCoroutine(_checkCanOpenRoutine);
                    _checkCanOpenRoutine = null;
                }
                _canOpen = true;
            }
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("ChestOpener_IsOpen", _isOpen);
        }

        public void Load(SaveData saveData)
        {
            // If the key is missing, the current value is kept.
            _isOpen = saveData.GetBool("ChestOpener_IsOpen", _isOpen);
            // Tells Start not to overwrite the restored state with IsOpenAtStart.
            _isLoaded = true;
        }
    }
}
