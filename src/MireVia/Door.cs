/*
 * Swings a door about its local y axis between a closed rotation and one of two open rotations,
 * and can keep it locked until the player uses the matching key item. Start records the closed
 * rotation and precomputes open rotations at +Rotation and −Rotation degrees. Open and Close start
 * coroutines that may play a handle animation and a sound, then turn the door frame by frame.
 * After the turn, each coroutine turns the collider back on only once a box cast no longer touches
 * the Player. UseItem chooses between toggling an unlocked door, unlocking and opening with the
 * key, and playing the locked animation. Open and locked state, plus which way the door is open,
 * are saved.
 */
using System.Collections;
using System.Linq;
using Characters.Player;
using Director;
using Director.Inventory;
using Game;
using SaveGame;
using Sound;
using UnityEngine;

namespace MireVia
{
    [PrefabSaveable(Saveable.RegisterEvent.Start)]
    public class Door : MonoBehaviour, IInteractable, ISaveble
    {
        /// <summary>
        /// When this is false, the collider stays on during motion. The coroutines still set it to
        /// enabled when they end.
        /// </summary>
        public bool DisableCollisionWhenAnimating = true;
        public string HandleAnimationName;
        public string LockedAnimationName;
        public string EventOnInteract;
        public SoundEvent OpenSound;
        public SoundEvent CloseSound;
        public SoundEvent LockedSound;
        public SoundEvent UnlockSound;

        /// <summary>
        /// Degrees per second for the swing.
        /// </summary>
        public float RotationSpeed = 160;
        /// <summary>
        /// Swing angle in degrees. A two-way door can also open to the negative of this angle.
        /// </summary>
        public float Rotation = 90;
        /// <summary>
        /// Applied after the closed and open rotations are recorded, so it only offsets the
        /// starting pose.
        /// </summary>
        public float StartRotation;

        public bool Locked;
        public ItemData DoorKey;
        public GameObject Padlock;
        public bool IsTwoWay;

        /// <summary>
        /// All three are local rotations fixed in Start, and the open ones are relative to the
        /// closed one.
        /// </summary>
        private Quaternion _closedRotation;
        private Quaternion _openRotation;
        private Quaternion _openTwoWayRotation;

        private Animation _animation;
        private BoxCollider _doorCollider;

        private bool _isOpen = false;
        private bool _isChanging = false;

        /// <summary>
        /// Seconds waited after the handle animation starts before the door begins to turn.
        /// </summary>
        private const float HandleAnimationTime = 0.3f;

        public void OnEnable()
        {
            _doorCollider = GetComponent<BoxCollider>();
        }

        private void Start()
        {
            // Computed before StartRotation is applied. With Rotation 90 and StartRotation 20, the
            // door starts at +20, opens to +90 and closes to 0 relative to this pose.
            _closedRotation = transform.localRotation;
            _openRotation = transform.localRotation * Quaternion.Euler(0, Rotation, 0);
            _openTwoWayRotation = transform.localRotation * Quaternion.Euler(0, -Rotation, 0);

            transform.localRotation = transform.localRotation * Quaternion.Euler(0, StartRotation, 0);
            _isOpen = false;
            _isChanging = false;

            _animation = GetComponent<Animation>();
        }

        public void Open()
        {
            // Checks only the settled open flag, and does nothing for a door that is already open.
            if (!_isOpen)
            {
                if (DisableCollisionWhenAnimating)
                {
                    _doorCollider.enabled = false;
                }
                _isChanging = true;
                StartCoroutine(OpenDoor());
            }
        }

        public void Close()
        {
            if (_isOpen)
            {
                if (DisableCollisionWhenAnimating)
                {
                    _doorCollider.enabled = false;
                }
                _isChanging = true;
                StartCoroutine(CloseDoor());
            }
        }

        /// <summary>
        /// Hides the padlock if there is one and plays the unlock sound, but only on a transition
        /// from locked.
        /// </summary>
        public void Unlock()
        {
            if (Locked)
            {
                Locked = false;
                if (Padlock != null)
                {
                    Padlock.SetActive(false);
                }
                AudioManager.QueueEvent(UnlockSound, parent: gameObject);
            }
        }

        /// <summary>
        /// Close does nothing on a door that is already closed, and Locked is set at once, even
        /// while the door is still swinging shut.
        /// </summary>
        public void Lock()
        {
            Close();
            Locked = true;
        }

        public bool CanInteract(ItemData item)
        {
            // && binds tighter than ||. Interaction is allowed with an empty hand when the door is
            // not moving, or with any item when the door is locked. Holding an item at an unlocked
            // door gives false.
            return item == null && !_isChanging || item != null && Locked;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, Director.Inventory.ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                // Runs on every accepted interaction, including attempts with the wrong item.
                if (EventOnInteract.Length > 0)
                {
                    Manuscriptor.RunEvent(EventOnInteract);
                }

                if (!Locked)
                {
                    if (_isOpen)
                    {
                        Close();
                    }
                    else
                    {
                        Open();
                    }
                }
                else if (pickedUpItem != null)
                {
                    // With a wrong item nothing happens, and the method returns false below.
                    if (pickedUpItem == DoorKey)
                    {
                        Unlock();
                        Open();
                        return true;
                    }
                }
                else if (LockedAnimationName.Length > 0)
                {
                    // With a locked door and an empty hand, the sound and animation play only if
                    // LockedAnimationName is non-empty.
                    AudioManager.QueueEvent(LockedSound, parent: gameObject);
                    _animation.Play(LockedAnimationName);
                }
            }

            // Any empty-hand use counts as handled, even when CanInteract refused it.
            return pickedUpItem == null;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        private IEnumerator OpenDoor()
        {
            if (HandleAnimationName.Length > 0)
            {
                _animation.Play(HandleAnimationName);
                yield return new WaitForSeconds(HandleAnimationTime);
            }

            // The sound is queued only for a positive EventID.
            if (OpenSound.EventID > 0)
            {
                AudioManager.QueueEvent(OpenSound, parent: gameObject);
            }

            // The target is picked while _isOpen is still false, so the two-way choice applies.
            Quaternion targetRotation = GetTargetOpenRotation();
            while (transform.localRotation != targetRotation)
            {
                transform.localRotation = Quaternion.RotateTowards(transform.localRotation, targetRotation,
                    Time.deltaTime * RotationSpeed);
                yield return null;
            }
            // Interaction is possible again from here, before the collider is restored.
            _isOpen = true;
            _isChanging = false;

            // The near-zero cast distance turns this into an overlap test at the door's current
            // pose, with half the collider size as half-extents. The collider stays off while any
            // hit is tagged Player.
            RaycastHit[] allHits = Physics.BoxCastAll(_doorCollider.bounds.center, _doorCollider.size * 0.5f, transform.forward,
                transform.rotation, 0.00001f);
            while (allHits.Any(p => p.transform.gameObject.CompareTag("Player")))
            {
                yield return null;
                allHits = Physics.BoxCastAll(_doorCollider.bounds.center, _doorCollider.size * 0.5f, transform.forward,
                    transform.rotation, 0.00001f);
            }
            _doorCollider.enabled = true;
        }

        /// <summary>
        /// Snaps open and unlocks the door with no sound. It does not hide the padlock or touch the
        /// collider.
        /// </summary>
        public void OpenAndUnlockNoAnimation()
        {
            transform.localRotation = GetTargetOpenRotation();
            Locked = false;
            _isOpen = true;
            _isChanging = false;
        }

        /// <summary>
        /// Closing has no handle animation.
        /// </summary>
        private IEnumerator CloseDoor()
        {
            if (CloseSound.EventID > 0)
            {
                AudioManager.QueueEvent(CloseSound, parent: gameObject);
            }

            while (transform.localRotation != _closedRotation)
            {
                transform.localRotation = Quaternion.RotateTowards(transform.localRotation, _closedRotation,
                    Time.deltaTime * RotationSpeed);
                yield return null;
            }
            _isOpen = false;
            _isChanging = false;
            
            RaycastHit[] allHits = Physics.BoxCastAll(_doorCollider.bounds.center, _doorCollider.size * 0.5f, transform.forward,
                transform.rotation, 0.00001f);
            while (allHits.Any(p => p.transform.gameObject.CompareTag("Player")))
            {
                yield return null;
                allHits = Physics.BoxCastAll(_doorCollider.bounds.center, _doorCollider.size * 0.5f, transform.forward,
                    transform.rotation, 0.00001f);
            }
            _doorCollider.enabled = true;
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("Door_IsOpen", _isOpen);
            saveData.Put("Door_IsLocked", Locked);
            if (_isOpen)
            {
                // Stored only while open, as an exact comparison with the precomputed
                // negative-angle rotation.
                saveData.Put("Door_OpenTwoWay", transform.localRotation == _openTwoWayRotation);
            }
        }

        public void Load(SaveData saveData)
        {
            _isOpen = saveData.GetBool("Door_IsOpen", _isOpen);
            Locked = saveData.GetBool("Door_IsLocked", Locked);
            if (!Locked && Padlock != null)
            {
                Padlock.SetActive(false);
            }

            if (_isOpen)
            {
                // A missing key falls back to the normal open rotation.
                transform.localRotation = saveData.GetBool("Door_OpenTwoWay", false)
                    ? _openTwoWayRotation
                    : _openRotation;
            }
        }

        /// <summary>
        /// For a two-way door, compares the camera's forward direction and its reverse against the
        /// door's forward. Looking along the door's forward gives 0 against 180, so the door opens
        /// to +Rotation. Looking against it gives 180 against 0, so it opens to −Rotation.
        /// </summary>
        private Quaternion GetTargetOpenRotation()
        {
            if (IsTwoWay && !_isOpen)
            {
                float firstRotation = Vector3.Angle(PlayerCamera.Instance.Forward, transform.forward);
                float negativeRotation = Vector3.Angle(-PlayerCamera.Instance.Forward, transform.forward);
                return firstRotation > negativeRotation ? _openTwoWayRotation : _openRotation;
            }

            return _openRotation;
        }

        /// <summary>
        /// Resets the state and rotation immediately. It plays no sound and leaves the collider as
        /// it is.
        /// </summary>
        public void CloseInstantly()
        {
            _isOpen = false;
            _isChanging = false;
            transform.localRotation = _closedRotation;
        }
    }
}
