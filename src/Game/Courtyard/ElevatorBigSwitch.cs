/*
 * Runs a lever puzzle that unlocks an elevator. At Start it gathers the ElevatorSwitch children of
 * Switches, gives each a back reference and sets their levers, and the small switches then read
 * lever angles, speed and sound from here. Pulling the big lever checks every small switch against
 * CorrectSettings: a wrong combination springs the lever back to the middle, and a right one locks
 * all switches and raises the elevator. After that, each pull sends the elevator the other way.
 * _isSwitching blocks new pulls until the running animation clears it, and Save and Load keep the
 * solved and raised flags.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Characters.Player;
using Director.Inventory;
using Sound;
using SaveGame;

namespace Game.Courtyard
{
    public class ElevatorBigSwitch : MonoBehaviour, IInteractable, ISaveble
    {
        public GameObject Switches;
        public GameObject Elevator;
        public Vector3 LeverUpAngles;
        public Vector3 LeverMiddleAngles;
        public Vector3 LeverDownAngles;
        public float RotationSpeed;
        /// <summary>
        /// Expected settings, matched by index to the switches in the order GetComponentsInChildren
        /// returns them; IsLeversCorrect reads one entry per switch, so the list needs at least
        /// that many.
        /// </summary>
        public List<ElevatorSwitch.LeverSetting> CorrectSettings;
        public Vector3 ElevatorDownPosition;
        public Vector3 ElevatorUpPosition;
        public float ElevatorSpeed;
        public SoundEvent LeverPullSound;
        public SoundEvent ElevatorMovingSound;
        public SoundEvent CorrectPullSound;
        public SoundEvent WrongPullSound;

        /// <summary>
        /// Degrees per second that each wheel in RotatingWheels turns while the elevator moves.
        /// </summary>
        public float RotatingSpeed = 100f;
        public List<GameObject> RotatingWheels;
        /// <summary>
        /// Switched on for as long as the elevator is moving and off otherwise; Start turns it off.
        /// </summary>
        public GameObject Blocker;

        private List<ElevatorSwitch> _elevatorSwitches;

        private GameObject _lever;
        /// <summary>
        /// True from a pull until its animation ends. TryRotateLever clears it after a wrong try
        /// and MoveElevator clears it in every other case, so once solved the lever stays locked
        /// until the elevator stops.
        /// </summary>
        private bool _isSwitching;
        private bool _isDone;
        /// <summary>
        /// Whether the elevator was last sent to ElevatorUpPosition; once solved, this picks the
        /// direction of the next pull.
        /// </summary>
        private bool _isUp;

        private void Start()
        {
            _elevatorSwitches = Switches.GetComponentsInChildren<ElevatorSwitch>().ToList();
            SetLeverGameObject();
            foreach(ElevatorSwitch item in _elevatorSwitches)
            {
                item.BigSwitch = this;
                item.SetStartSetting();
            }
            Blocker.SetActive(false);
        }

        /// <summary>
        /// Shared angle table: the small switches call this too, so every lever uses the same three
        /// poses. None of the three declared values reaches the default branch.
        /// </summary>
        public Vector3 GetAnglesForLever(ElevatorSwitch.LeverSetting setting)
        {
            switch (setting)
            {
                case ElevatorSwitch.LeverSetting.Up:
                    return LeverUpAngles;
                case ElevatorSwitch.LeverSetting.Middle:
                    return LeverMiddleAngles;
                case ElevatorSwitch.LeverSetting.Down:
                    return LeverDownAngles;
                default:
                    return Vector3.zero;
            }
        }

        /// <summary>
        /// Only empty hands can pull, and not while a pull is still animating.
        /// </summary>
        public bool CanInteract(ItemData item)
        {
            return item == null && !_isSwitching;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        /// <summary>
        /// Returns whether the hands were empty, even when a pull is refused because one is already
        /// running.
        /// </summary>
        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                _isSwitching = true;
                // Before the puzzle is solved, every pull is a try at the combination; after that,
                // a pull only toggles the elevator.
                if (!_isDone)
                {
                    StartCoroutine(TryRotateLever());
                }
                else
                {
                    if (_isUp)
                    {
                        // Lever and elevator coroutines run side by side, and only MoveElevator
                        // clears _isSwitching, so the lock lasts until the elevator arrives.
                        StartCoroutine(RotateLever(LeverDownAngles));
                        StartCoroutine(MoveElevator(ElevatorDownPosition));
                    }
                    else
                    {
                        StartCoroutine(RotateLever(LeverUpAngles));
                        StartCoroutine(MoveElevator(ElevatorUpPosition));
                    }
                    // Flipped at once rather than when the move ends, so a save taken mid-move
                    // stores the destination.
                    _isUp = !_isUp;
                }
            }
            return pickedUpItem == null;
        }

        private IEnumerator TryRotateLever()
        {
            Quaternion targetRotation = Quaternion.Euler(LeverUpAngles);

            // The outcome and its sound are fixed at the start of the pull, before the lever
            // moves.
            bool isCorrectLever = IsLeversCorrect();
            AudioManager.QueueEvent(isCorrectLever ? CorrectPullSound : WrongPullSound, null, _lever);

            // RotateTowards turns by at most Time.deltaTime * RotationSpeed degrees a frame; with
            // RotationSpeed 90 at 60 frames a second that is 1.5 degrees. Unity's quaternion
            // inequality is approximate, so the loop can stop just short, and the line after it
            // snaps the lever exactly onto the target.
            while (_lever.transform.localRotation != targetRotation)
            {
                _lever.transform.localRotation = Quaternion.RotateTowards(_lever.transform.localRotation,
                    targetRotation, Time.deltaTime * RotationSpeed);
                yield return null;
            }
            _lever.transform.localRotation = targetRotation;

            // Solved: the switches are locked first and then the elevator rises, with _isSwitching
            // staying true until MoveElevator finishes.
            if (isCorrectLever)
            {
                OnPuzzleIsDone();
                StartCoroutine(MoveElevator(ElevatorUpPosition));
                _isUp = true;
            }
            else
            {
                // Short pause at the top before the lever springs back to the middle pose.
                yield return new WaitForSeconds(0.2f);

                targetRotation = Quaternion.Euler(LeverMiddleAngles);
                while (_lever.transform.localRotation != targetRotation)
                {
                    _lever.transform.localRotation = Quaternion.RotateTowards(_lever.transform.localRotation,
                        targetRotation, Time.deltaTime * RotationSpeed);
                    yield return null;
                }
                _lever.transform.localRotation = targetRotation;
                _isSwitching = false;
            }
        }

        /// <summary>
        /// With instant set, it snaps the lever with no sound, which is how Load restores the pose;
        /// otherwise it plays CorrectPullSound and turns the lever the same way TryRotateLever
        /// does.
        /// </summary>
        private IEnumerator RotateLever(Vector3 targetAngles, bool instant = false)
        {
            Quaternion targetRotation = Quaternion.Euler(targetAngles);
            if (instant)
            {
                _lever.transform.localRotation = targetRotation;
                yield break;
            }
            AudioManager.QueueEvent(CorrectPullSound, null, _lever);

            while (_lever.transform.localRotation != targetRotation)
            {
                _lever.transform.localRotation = Quaternion.RotateTowards(_lever.transform.localRotation,
                    targetRotation, Time.deltaTime * RotationSpeed);
                yield return null;
            }

            _lever.transform.localRotation = targetRotation;
        }

        /// <summary>
        /// Slides the elevator by at most Time.deltaTime * ElevatorSpeed units a frame until it
        /// reaches the target, then clears the lock and the blocker.
        /// </summary>
        private IEnumerator MoveElevator(Vector3 _targetPosition)
        {
            AudioManager.QueueEvent(ElevatorMovingSound, null, Elevator);
            Blocker.SetActive(true);

            while (_targetPosition != Elevator.transform.localPosition)
            {
                Elevator.transform.localPosition = Vector3.MoveTowards(Elevator.transform.localPosition,
                    _targetPosition, Time.deltaTime * ElevatorSpeed);

                foreach (GameObject item in RotatingWheels)
                {
                    // Each wheel aims 90 degrees past its current Z angle, so the target is never
                    // reached and the wheel turns steadily at RotatingSpeed; at 100 with a 0.02
                    // second frame that is 2 degrees.
                    item.transform.localRotation = Quaternion.RotateTowards(item.transform.localRotation,
                        item.transform.localRotation * Quaternion.Euler(0, 0, 90), Time.deltaTime * RotatingSpeed);
                }

                yield return null;
            }
            Elevator.transform.localPosition = _targetPosition;
            _isSwitching = false;
            Blocker.SetActive(false);
        }

        /// <summary>
        /// Sets IsDone on every small switch so their CanInteract refuses further pulls, and puts
        /// this lever into toggle mode.
        /// </summary>
        private void OnPuzzleIsDone()
        {
            foreach (ElevatorSwitch item in _elevatorSwitches)
            {
                item.IsDone = true;
            }

            _isDone = true;
            Debug.Log("Levers are correct!");
        }

        /// <summary>
        /// Compares by index and stops at the first mismatch; with no switches it returns true.
        /// </summary>
        private bool IsLeversCorrect()
        {
            for (int i = 0; i < _elevatorSwitches.Count; i++)
            {
                if (_elevatorSwitches[i].CurrentSetting != CorrectSettings[i])
                {
                    return false;
                }
            }
            return true;
        }

        public Characters.Player.PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return Characters.Player.PlayerCrosshair.InteractSymbol.Hand;
        }

        /// <summary>
        /// Only the two flags are stored; Load rebuilds the lever pose from them.
        /// </summary>
        public void Save(SaveData saveData)
        {
            saveData.Put("ElevatorBigSwitch_IsDone", _isDone);
            saveData.Put("ElevatorBigSwitch_IsUp", _isUp);
        }

        public void Load(SaveData saveData)
        {
            // The current values serve as defaults, so a key missing from the save leaves its
            // field unchanged.
            _isDone = saveData.GetBool("ElevatorBigSwitch_IsDone", _isDone);
            _isUp = saveData.GetBool("ElevatorBigSwitch_IsUp", _isUp);
            if (_isDone)
            {
                // Sets _lever here rather than relying on Start, because the snap below needs it;
                // an unsolved puzzle keeps the lever pose it already has.
                SetLeverGameObject();
                StartCoroutine(RotateLever(_isUp ? LeverUpAngles : LeverDownAngles, true));
            }
        }

        /// <summary>
        /// The big lever must be the first child of this object.
        /// </summary>
        private void SetLeverGameObject()
        {
            _lever = transform.GetChild(0).gameObject;
        }
    }
}
