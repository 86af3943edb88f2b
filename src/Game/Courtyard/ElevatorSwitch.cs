/*
 * Drives one three-position lever of the elevator puzzle. Each pull moves it one step along Up,
 * Middle, Down, Middle, Up, animating with the angles, speed and sound of the ElevatorBigSwitch
 * that owns it. That big switch sets BigSwitch and calls SetStartSetting, reads CurrentSetting to
 * check the combination, and sets IsDone to lock the lever once the puzzle is solved.
 */
using System;
using System.Collections;

using UnityEngine;
using Sound;
using Characters.Player;
using Director.Inventory;
using SaveGame;

namespace Game.Courtyard
{
    public class ElevatorSwitch : MonoBehaviour, IInteractable, ISaveble
    {
        /// <summary>
        /// Saves store this as an int, so the values follow declaration order: Up is 0, Middle 1,
        /// Down 2.
        /// </summary>
        public enum LeverSetting { Up, Middle, Down }

        public LeverSetting StartSetting;
        public ElevatorBigSwitch BigSwitch { get; set; }
        public LeverSetting CurrentSetting { get; private set; }
        public bool IsDone { get; set; }

        private GameObject _lever;
        private bool _isSwitching;
        /// <summary>
        /// Direction of travel through Middle; it decides whether the next pull from Middle leads
        /// to Up or to Down.
        /// </summary>
        private bool _isGoingUp;

        /// <summary>
        /// A lever starting at an end heads away from it. One starting in the middle picks a random
        /// direction, since Random.Range with int arguments returns 0 or 1 here.
        /// </summary>
        public void OnEnable()
        {
            CurrentSetting = StartSetting;
            switch (CurrentSetting)
            {
                case LeverSetting.Up:
                    _isGoingUp = false;
                    break;
                case LeverSetting.Middle:
                    _isGoingUp = UnityEngine.Random.Range(0, 2) != 0;
                    break;
                case LeverSetting.Down:
                    _isGoingUp = true;
                    break;
            }
        }

        /// <summary>
        /// Needs BigSwitch to be set first and the lever mesh to be the first child; it snaps the
        /// lever into place with no animation.
        /// </summary>
        public void SetStartSetting()
        {
            _lever = transform.GetChild(0).gameObject;
            _lever.transform.localRotation = Quaternion.Euler(BigSwitch.GetAnglesForLever(CurrentSetting));
        }

        public bool CanInteract(ItemData item)
        {
            // IsDone makes the lever dead once the puzzle is solved.
            return item == null && !_isSwitching && !IsDone;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                SwitchLever();
            }
            return pickedUpItem == null;
        }

        /// <summary>
        /// CurrentSetting changes before the animation starts, so a big-switch check made
        /// mid-animation already sees the new step. Example: starting at Middle with _isGoingUp
        /// false, pulls give Down, then Middle with _isGoingUp set true, then Up, then Middle with
        /// it false again.
        /// </summary>
        private void SwitchLever()
        {
            _isSwitching = true;
            switch (CurrentSetting)
            {
                case LeverSetting.Up:
                    CurrentSetting = LeverSetting.Middle;
                    _isGoingUp = false;
                    break;
                case LeverSetting.Middle:
                    CurrentSetting = _isGoingUp ? LeverSetting.Up : LeverSetting.Down;
                    break;
                case LeverSetting.Down:
                    CurrentSetting = LeverSetting.Middle;
                    _isGoingUp = true;
                    break;
            }
            StartCoroutine(RotateSwitch(BigSwitch.GetAnglesForLever(CurrentSetting)));
            AudioManager.QueueEvent(BigSwitch.LeverPullSound, null, _lever);
        }

        private IEnumerator RotateSwitch(Vector3 targetAngles)
        {
            Quaternion targetRotation = Quaternion.Euler(targetAngles);

            while (_lever.transform.localRotation != targetRotation)
            {
                _lever.transform.localRotation = Quaternion.RotateTowards(_lever.transform.localRotation,
                    targetRotation, Time.deltaTime * BigSwitch.RotationSpeed);
                yield return null;
            }
            _lever.transform.localRotation = targetRotation;
            // This is the only place the lever is unlocked for its next pull.
            _isSwitching = false;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return Characters.Player.PlayerCrosshair.InteractSymbol.Hand;
        }

        public void Save(SaveData saveData)
        {
            // Keys carry no per-switch id: each switch's own Saveable gives it save data of its
            // own.
            saveData.Put("ElevatorSwitch_IsGoingUp", _isGoingUp);
            saveData.Put("ElevatorSwitch_IsDone", IsDone);
            saveData.Put("ElevatorSwitch_CurrentSetting", (int)CurrentSetting);
        }

        public void Load(SaveData saveData)
        {
            // Missing keys keep the current values, and the lever's rotation is not touched here.
            _isGoingUp = saveData.GetBool("ElevatorSwitch_IsGoingUp", _isGoingUp);
            IsDone = saveData.GetBool("ElevatorSwitch_IsDone", IsDone);
            CurrentSetting = (LeverSetting)saveData.GetInt("ElevatorSwitch_CurrentSetting", (int)CurrentSetting);
        }
    }
}
