/*
 * Runs a combination-dial puzzle. Interacting with the dial puts the player into a dedicated
 * movement state, and two LockerDialLock objects then step the dial model left or right by
 * StepDegree. After each step finishes animating and a short wait, the new angle must match the
 * next entry in CorrectAngles; a miss rotates the dial back to its rest rotation and restarts the
 * sequence. Matching every entry opens the linked cabinet door, and the solved state is saved and
 * restored through the save system.
 */
using Characters.Player;
using Characters.Player.MovementState;
using SaveGame;
using Sound;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

using Director.Inventory;
using Fabric;
using MireVia;
using Rendering;

namespace Game.CampFire
{
    public class LockerDial : MonoBehaviour, IInteractable, ISaveble
    {
        public Transform PlayerTarget;
        public bool IsChanging { get; private set; }
        public LockerDialLock LockRight;
        public LockerDialLock LockLeft;

        public SoundEvent RotateSound;
        public SoundEvent ResetSound;
        public SoundEvent ResetLoopingSound;
        public SoundEvent SolvedSound;

        public float StepDegree = 9;
        public float RotationSpeed = 20f;
        public float ResetRotationSpeed = 100f;

        /// <summary>
        /// Angles around the local X axis, one per step, each compared within 1 degree. With
        /// StepDegree 9 and entries [0, -9, -18, -9], the player must step right, right, then left.
        /// Entry 0 is the rest rotation, checked after a reset.
        /// </summary>
        public List<float> CorrectAngles;
        public float WaitAfterRotationTime = 0.5f;
        public float WaitAfterFinishedTime = 0.5f;

        public GameObject LockerDoor;
        public GameObject LockerDialModel;
        public bool IsDone { get; set; }

        private bool _isResetting;
        private Quaternion _targetRotation;
        const float MinRotationAngle = 0.1f;
        private bool _hasRotated = true;
        private Collider _collider;
        void Start()
        {
            if (!IsDone)
            {
                _collider = GetComponent<Collider>();
                LockRight.LockerDial = this;
                LockLeft.LockerDial = this;

                LockRight.gameObject.SetActive(false);
                LockLeft.gameObject.SetActive(false);

                // The index starts at 1, so the first step is checked against entry 1; entry 0 is
                // only checked after a reset.
                _currentCorrectIndex = 1;

                LockerDoor.GetComponent<CabinetDoor>().enabled = false;
            }
        }

        private int _currentCorrectIndex;
        // Update is called once per frame
        void Update()
        {
            if (IsChanging && !_hasRotated)
            {
                // RotateTowards moves at most speed times deltaTime degrees per frame, so at 20
                // degrees per second a 9 degree step takes about 0.45 seconds. Resets use the
                // faster speed.
                LockerDialModel.transform.localRotation = Quaternion.RotateTowards(LockerDialModel.transform.localRotation, _targetRotation, Time.deltaTime * (_isResetting ? ResetRotationSpeed : RotationSpeed));

                // Being within 0.1 degrees counts as arrived. IsChanging stays true through the
                // wait, so the locks keep refusing input until OnRotatedDial decides.
                if (!_hasRotated && Quaternion.Angle(LockerDialModel.transform.localRotation, _targetRotation) < MinRotationAngle)
                {
                    _hasRotated = true;
                    _isResetting = false;
                    AudioManager.QueueEvent(ResetLoopingSound, EventAction.StopSound, gameObject);
                    StartCoroutine(WaitAfterRotation());
                }
            }
        }

        private IEnumerator WaitAfterRotation()
        {
            yield return new WaitForSeconds(WaitAfterRotationTime);

            OnRotatedDial();
        }
        #region IInteractable

        public bool CanInteract(ItemData item)
        {
            // Once the puzzle is solved, OpenDoor and Load disable the component, which makes the
            // dial refuse interaction.
            return enabled 
                && item == null;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                PlayerCamera.Instance.SetMovementState(PlayerMovementState.MovementState.LockerDial, this);
                return true;
            }
            // Returns true whenever no item is held, even if nothing was started.
            return pickedUpItem == null;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        #endregion

        public void OnPuzzleStart()
        {
            _collider.enabled = false;
            LockRight.gameObject.SetActive(true);
            LockLeft.gameObject.SetActive(true);
        }

        public void OnPuzzleExit()
        {
            _collider.enabled = !IsDone;
            LockRight.gameObject.SetActive(!IsDone);
            LockLeft.gameObject.SetActive(!IsDone);
        }

        public void OnRotatedDial()
        {
            if (Quaternion.Angle(LockerDialModel.transform.localRotation, Quaternion.Euler(CorrectAngles[_currentCorrectIndex], 0, 0)) < 1)
            {
                // After a match with the last entry the door opens and IsChanging stays true;
                // otherwise SetCanRotate hands control back to the locks.
                _currentCorrectIndex++;
                if (_currentCorrectIndex >= CorrectAngles.Count)
                {
                    StartCoroutine(OpenDoor());
                }
                else
                {
                    SetCanRotate();
                }
            }
            else
            {
                // When the reset finishes, OnRotatedDial runs again at the rest rotation and
                // compares it with entry 0; a match moves the index to 1 and re-enables input.
                _currentCorrectIndex = 0;
                ResetRotation();
            }
        }

        public void ResetRotation()
        {
            _targetRotation = Quaternion.identity;
            IsChanging = true;
            _hasRotated = false;
            _isResetting = true;
            AudioManager.QueueEvent(ResetSound, EventAction.PlaySound, gameObject);
            AudioManager.QueueEvent(ResetLoopingSound, EventAction.PlaySound, gameObject);
        }

        public void SetCanRotate()
        {
            // Clearing IsChanging is what lets LockerDialLock accept clicks again; Update stays
            // idle because it only runs while IsChanging is set.
            IsChanging = false;
            _hasRotated = false;
        }

        private IEnumerator OpenDoor()
        {
            // The locks are disabled first so they cannot be used during the solved sound. IsDone
            // is set halfway through the wait, and the door is enabled and opened only after the
            // full WaitAfterFinishedTime.
            LockRight.enabled = false;
            LockLeft.enabled = false;
            LockRight.GetComponent<Collider>().enabled = false;
            LockLeft.GetComponent<Collider>().enabled = false;

            AudioManager.QueueEvent(SolvedSound, EventAction.PlaySound, gameObject);
            yield return new WaitForSeconds(WaitAfterFinishedTime * 0.5f);

            IsDone = true;
            yield return new WaitForSeconds(WaitAfterFinishedTime * 0.5f);


            LockerDoor.GetComponent<Collider>().enabled = true;
            LockerDoor.GetComponent<CabinetDoor>().enabled = true;
            enabled = false;
            LockerDoor.GetComponent<CabinetDoor>().Open();

        }

        public void RotateRight()
        {
            // The step is applied to the current rotation, so steps accumulate; a right turn uses
            // minus StepDegree and a left turn uses plus.
            _targetRotation = LockerDialModel.transform.localRotation * Quaternion.Euler(-StepDegree, 0, 0);
            IsChanging = true;
            _hasRotated = false;
            AudioManager.QueueEvent(RotateSound, EventAction.PlaySound, gameObject);
        }

        public void RotateLeft()
        {
            _targetRotation = LockerDialModel.transform.localRotation * Quaternion.Euler(StepDegree, 0, 0);
            IsChanging = true;
            _hasRotated = false;
            AudioManager.QueueEvent(RotateSound, EventAction.PlaySound, gameObject);
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("LockerDial_IsDone", IsDone);
        }

        public void Load(SaveData saveData)
        {
            // IsDone keeps its current value when nothing was saved. A solved dial gets the same
            // end state as OpenDoor, except that the door is not opened. The collider is fetched
            // here because Start only fetches it when IsDone is false.
            IsDone = saveData.GetBool("LockerDial_IsDone", IsDone);
            _collider = GetComponent<Collider>();

            if (IsDone)
            {
                LockRight.enabled = false;
                LockLeft.enabled = false;
                _collider.enabled = false;
                LockRight.GetComponent<Collider>().enabled = false;
                LockLeft.GetComponent<Collider>().enabled = false;

                LockerDoor.GetComponent<Collider>().enabled = true;
                LockerDoor.GetComponent<CabinetDoor>().enabled = true;
                enabled = false;
            }
        }
    }
}
