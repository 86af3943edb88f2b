/*
 * Runs a switch that moves two water pools through a fixed cycle of four settings. Each setting
 * sets the pool heights, their gauge needles, the blockers, the ladders, the particles and the
 * sounds. The switch responds only while the coal furnace reports IsDone. Update polls that flag
 * and starts or stops the steam rays, the idle steam loop and the endlessly turning big wheel
 * whenever it changes. Each pool move runs in its own coroutine that sets one slot of
 * _isAnimating, and IsChanging refuses interaction until both slots clear. The setting is saved as
 * an int, and loading applies it instantly.
 */
using MireVia;
using Game.Well;
using Sound;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Characters.Player.PlayerCrosshair;
using Director.Inventory;
using static Characters.Player.PlayerCamera;
using SaveGame;
using Characters.Player;

namespace Game.Laundry
{
    public class WaterPoolSwitch : MonoBehaviour, IInteractable, ISaveble
    {
        /// <summary>
        /// The saved value is the int cast of this enum, so reordering the members changes what
        /// existing saves load as.
        /// </summary>
        public enum WaterPoolSetting
        {
            Uninitialized,
            Right,
            Left,
            MiddleOne,
            MiddleTwo
        }

        /// <summary>
        /// Gates the switch in UseItem and is polled every frame in Update.
        /// </summary>
        public CoalFurnace CoalFurnace;
        public WaterPoolSetting CurrentSetting { get; private set; }
        /// <summary>
        /// Applied instantly in Start, but only while CurrentSetting is still Uninitialized.
        /// </summary>
        public WaterPoolSetting StartSetting = WaterPoolSetting.Left;
        public GameObject WaterPoolRight;
        public GameObject WaterPoolLeft;
        public GameObject BlockerPoolRight;
        public GameObject BlockerPoolLeft;
        public GameObject BlockerPoolLeftWithBox;
        public GameObject BlockerLedge;
        public GameObject PoolNeedleLeft;
        public GameObject PoolNeedleRight;
        public Rigidbody BoxRigidBody;

        public float WaterFillSpeed = 5f;
        public float NeedleMoveSpeed = 0.2f;
        public float WheelRotationSpeed = 200f;

        /// <summary>
        /// NeedleHeight is the needle's local y when a pool is full. The three positions are local
        /// y targets for the pools, and Half sits exactly midway: (91.11 + 89.35) / 2 = 90.23.
        /// </summary>
        public float NeedleHeight = 0.2f;
        public float FullPosition = 91.11f;
        public float HalfPosition = 90.23f;
        public float EmptyPosition = 89.35f;

        /// <summary>
        /// Euler targets for this switch's own transform, used by RotateWheel.
        /// </summary>
        public Vector3 RightWheelRotationAngles;
        public Vector3 MiddleWheelRotationAngles;
        public Vector3 LeftWheelRotationAngles;

        public SoundEvent WaterDrainSound;
        public SoundEvent WaterFillSound;
        public SoundEvent WheelSound;

        public SoundEvent SteamCorrectIdleLoop;
        public SoundEvent BigWheelSound;

        public Ladder RightLadder;
        public Ladder LeftLadder;

        public GameObject RotatingWheel;
        /// <summary>
        /// Degrees per second for the big wheel in RotateBigWheel.
        /// </summary>
        public float RotatingSpeed = 100f;

        public List<ParticleSystem> SteamRays;

        public List<ParticleSystem> RightWaterParticles;
        public List<ParticleSystem> LeftWaterParticles;

        public void OnEnable()
        {
            // Two slots, one per running pool coroutine; they must exist before any MoveWaterPool
            // or IsChanging call. Which pool uses slot 0 or 1 differs between the side and middle
            // settings, but the two moves always use different slots.
            _isAnimating = new bool[] { false, false };
        }

        /// <summary>
        /// Any object other than WaterPoolLeft maps to the right needle.
        /// </summary>
        private GameObject GetNeedleFromGameObject(GameObject go)
        {
            if (go == WaterPoolLeft)
                return PoolNeedleLeft;
            return PoolNeedleRight;
        }

        void Start()
        {
            // Skipped when Load has already set a setting. The instant apply plays no particles
            // and no pool sounds.
            if (CurrentSetting == WaterPoolSetting.Uninitialized)
                SwitchWaterPools(StartSetting, true);

            // disable particle systems so they don't play on start
            foreach (var system in SteamRays)
                system.Stop();
            foreach (var system in RightWaterParticles)
                system.Stop();
            foreach (var system in LeftWaterParticles)
                system.Stop();
        }

        /// <summary>
        /// Starts false, so a furnace that is already done on the first Update fires the change
        /// branch once.
        /// </summary>
        private bool _previousFurnaceDone;

        /// <summary>
        /// CurrentSetting changes at once, before the animations end. The pool that fills gets
        /// stopParticles true, so its arrival stops the water particles.
        /// </summary>
        private void SwitchWaterPools(WaterPoolSetting setting, bool instant = false)
        {
            // Every setting turns off the box blocker and turns on the ledge blocker; this method
            // never re-enables the box blocker.
            BlockerPoolLeftWithBox.SetActive(false);
            BlockerLedge.SetActive(true);

            CurrentSetting = setting;
            switch (setting)
            {
                // Right fills and left drains, and the blockers and ladders follow that: the right
                // blocker is on and the right ladder is off.
                case WaterPoolSetting.Right:
                    StartCoroutine(RotateWheel(RightWheelRotationAngles, instant));
                    StartCoroutine(MoveWaterPool(WaterPoolRight, FullPosition, instant, true, 0));
                    StartCoroutine(MoveWaterPool(WaterPoolLeft, EmptyPosition, instant, false, 1));

                    BlockerPoolRight.SetActive(true);
                    BlockerPoolLeft.SetActive(false);

                    RightLadder.Disabled = true;
                    LeftLadder.Disabled = false;
                    if (!instant)
                        foreach (var system in RightWaterParticles)
                            system.Play();
                    PlayPoolChangeSound(instant, WaterPoolRight, WaterPoolLeft);
                    break;
                case WaterPoolSetting.Left:
                    StartCoroutine(RotateWheel(LeftWheelRotationAngles, instant));
                    StartCoroutine(MoveWaterPool(WaterPoolRight, EmptyPosition, instant, false, 0));
                    StartCoroutine(MoveWaterPool(WaterPoolLeft, FullPosition, instant, true, 1));

                    BlockerPoolRight.SetActive(false);
                    BlockerPoolLeft.SetActive(true);

                    RightLadder.Disabled = false;
                    LeftLadder.Disabled = true;
                    if (!instant)
                        foreach (var system in LeftWaterParticles)
                            system.Play();
                    PlayPoolChangeSound(instant, WaterPoolLeft, WaterPoolRight);
                    break;
                // Both middle settings put both pools at half and differ only in which pool counts
                // as filling. ActivateSwitch cycles Left → MiddleOne → Right → MiddleTwo → Left.
                // From Left, the right pool rises from 89.35 to 90.23 and the left drops from
                // 91.11 to 90.23, so MiddleOne plays the right particles and fill sound.
                case WaterPoolSetting.MiddleOne:
                case WaterPoolSetting.MiddleTwo:
                    StartCoroutine(RotateWheel(MiddleWheelRotationAngles, instant));
                    StartCoroutine(MoveWaterPool(WaterPoolRight, HalfPosition, instant, setting == WaterPoolSetting.MiddleOne, 1));
                    StartCoroutine(MoveWaterPool(WaterPoolLeft, HalfPosition, instant, setting != WaterPoolSetting.MiddleOne, 0));

                    BlockerPoolRight.SetActive(true);
                    BlockerPoolLeft.SetActive(true);

                    RightLadder.Disabled = true;
                    LeftLadder.Disabled = true;
                    if (setting == WaterPoolSetting.MiddleOne)
                    {
                        if (!instant)
                            foreach (var system in RightWaterParticles)
                                system.Play();
                        PlayPoolChangeSound(instant, WaterPoolRight, WaterPoolLeft);
                    }
                    else
                    {
                        if (!instant)
                            foreach (var system in LeftWaterParticles)
                                system.Play();
                        PlayPoolChangeSound(instant, WaterPoolLeft, WaterPoolRight);
                    }
                    break;
            }
        }

        /// <summary>
        /// Instant changes are silent; otherwise the fill sound plays on the rising pool and the
        /// drain sound on the falling one.
        /// </summary>
        private void PlayPoolChangeSound(bool instant, GameObject fillObject, GameObject drainObject)
        {
            if (!instant)
            {
                AudioManager.QueueEvent(WaterFillSound, Fabric.EventAction.PlaySound, fillObject);
                AudioManager.QueueEvent(WaterDrainSound, Fabric.EventAction.PlaySound, drainObject);
            }
        }

        /// <summary>
        /// Only with empty hands, and not while either pool is still moving.
        /// </summary>
        public bool CanInteract(ItemData item)
        {
            return item == null && !IsChanging;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        /// <summary>
        /// Always reports the use as handled; a furnace that is not done runs the furnace's
        /// PumpNotWorkingEvent instead of switching.
        /// </summary>
        public bool UseItem(PlayerInteractData playerInteractData, ItemData pickedUpItem, CrosshairType icon)
        {
            if (CoalFurnace.IsDone)
                ActivateSwitch();
            else
                Director.Manuscriptor.RunEvent(CoalFurnace.PumpNotWorkingEvent);
            return true;
        }

        void Update()
        {
            // if furnace state changed
            if (CoalFurnace.IsDone != _previousFurnaceDone)
            {
                if (CoalFurnace.IsDone)
                {
                    // enable particle systems
                    foreach (var system in SteamRays)
                        system.Play();
                    
                    AudioManager.QueueEvent(BigWheelSound, Fabric.EventAction.PlaySound, RotatingWheel);
                    // Kept so the not-done branch can stop this coroutine later.
                    _rotateWheelCoroutine =  StartCoroutine(RotateBigWheel());
                }
                else
                {
                    // disable particle systems
                    foreach (var system in SteamRays)
                        system.Stop();
                    if (_rotateWheelCoroutine != null)
                        StopCoroutine(_rotateWheelCoroutine);
                    AudioManager.QueueEvent(BigWheelSound, Fabric.EventAction.StopSound, RotatingWheel);
                }
                if (CoalFurnace.IsDone)
                    AudioManager.QueueEvent(SteamCorrectIdleLoop, Fabric.EventAction.PlaySound, gameObject);
                else
                    AudioManager.QueueEvent(SteamCorrectIdleLoop, Fabric.EventAction.StopSound, gameObject);
            }
            // Stored every frame so the next Update can detect a change.
            _previousFurnaceDone = CoalFurnace.IsDone;
        }

        /// <summary>
        /// Each frame aims 90° further around local X and steps Time.deltaTime * RotatingSpeed
        /// degrees, for example 2° at 0.02 s with a speed of 100. A step under 90° never reaches
        /// the aim, so the wheel keeps turning until the coroutine is stopped.
        /// </summary>
        private IEnumerator RotateBigWheel()
        {
            while (true)
            {
                RotatingWheel.transform.localRotation = Quaternion.RotateTowards(RotatingWheel.transform.localRotation,
                    RotatingWheel.transform.localRotation * Quaternion.Euler(90f, 0f, 0f), Time.deltaTime * RotatingSpeed);
                yield return null;
            }
        }

        private void ActivateSwitch()
        {
            // switch water pools
            switch(CurrentSetting)
            {
                case WaterPoolSetting.Right:
                    SwitchWaterPools(WaterPoolSetting.MiddleTwo);
                    break;
                case WaterPoolSetting.Left:
                    SwitchWaterPools(WaterPoolSetting.MiddleOne);
                    break;
                case WaterPoolSetting.MiddleOne:
                    SwitchWaterPools(WaterPoolSetting.Right);
                    break;
                case WaterPoolSetting.MiddleTwo:
                    SwitchWaterPools(WaterPoolSetting.Left);
                    break;
            }

            // wake up box if sleeping, so it may fall into water
            BoxRigidBody.WakeUp();
        }

        public InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return InteractSymbol.Hand;
        }

        /// <summary>
        /// Tracks only the pool moves; the wheel rotation is not counted.
        /// </summary>
        public bool IsChanging { get { return _isAnimating[0] || _isAnimating[1]; } }
        private bool[] _isAnimating;
        private Coroutine _rotateWheelCoroutine;

        /// <summary>
        /// Only local y changes. An instant move finishes before StartCoroutine returns; an
        /// animated one moves WaterFillSpeed units per second. For example, 89.35 → 91.11 (1.76
        /// units) at 5 takes about 0.35 s.
        /// </summary>
        IEnumerator MoveWaterPool(GameObject waterPool, float targetY, bool instant, bool stopParticles, int poolIndex)
        {
            _isAnimating[poolIndex] = true;
            var targetPosition = new Vector3(waterPool.transform.localPosition.x, targetY, waterPool.transform.localPosition.z);
            var needle = GetNeedleFromGameObject(waterPool);
            if (instant)
            {
                waterPool.transform.localPosition = targetPosition;
                // On an instant move the box is placed at the left pool's world height, plus 0.73
                // up when the target counts as empty.
                if (waterPool == WaterPoolLeft)
                {
                    var position = BoxRigidBody.position;
                    BoxRigidBody.position = new Vector3(position.x, waterPool.transform.position.y, position.z);
                    if (IsEmptyWaterLevel(targetY))
                        BoxRigidBody.position += Vector3.up * 0.73f;
                }
                UpdateNeedlePosition(targetY, needle);
            }
            else
            {
                // Ends once MoveTowards lands on the target, which it does when the remaining
                // distance is within one step.
                while (waterPool.transform.localPosition != targetPosition)
                {
                
                    waterPool.transform.localPosition = Vector3.MoveTowards(waterPool.transform.localPosition,
                        targetPosition, Time.deltaTime * WaterFillSpeed);

                    // also update needles
                    UpdateNeedlePosition(waterPool.transform.localPosition.y, needle);
                
                    yield return null;
                }
            }
            // Stops both particle lists, not just this pool's.
            if (stopParticles)
            {
                // disable particle systems
                foreach (var system in RightWaterParticles)
                    system.Stop();
                foreach (var system in LeftWaterParticles)
                    system.Stop();
            }
            // Clears this pool's slot so IsChanging can turn false.
            _isAnimating[poolIndex] = false;
        }

        private bool IsEmptyWaterLevel(float targetY)
        {
            // Counts as empty up to 0.1 above EmptyPosition, so at most 89.45 with the defaults.
            return targetY <= EmptyPosition + 0.1f;
        }

        private void UpdateNeedlePosition(float targetY, GameObject needle)
        {
            // The needle's local y becomes NeedleHeight times the squared fill fraction.
            var fillPercent = GetFilledPercentage(targetY);
            var localPosition = needle.transform.localPosition;
            var newPos = new Vector3(localPosition.x, NeedleHeight * fillPercent, localPosition.z);
            needle.transform.localPosition = newPos;
        }

        private float GetFilledPercentage(float targetY)
        {
            // (y − Empty) / (Full − Empty), squared. Half gives (90.23 − 89.35) / 1.76 = 0.5, then
            // 0.25, so the needle sits at 0.05 of 0.2. Full gives 1, so the needle sits at 0.2.
            return Mathf.Pow((targetY - EmptyPosition) / (FullPosition - EmptyPosition), 2);
        }

        IEnumerator RotateWheel(Vector3 target, bool instant)
        {
            // Plays WheelSound in every case, instant changes included.
            AudioManager.QueueEvent(WheelSound, Fabric.EventAction.PlaySound, gameObject);
            var targetRotation = Quaternion.Euler(target);
            if (instant)
                transform.localRotation = targetRotation;
            else
            {
                // RotateTowards reaches the target once the remaining angle is within one step,
                // which ends the loop.
                while(transform.localRotation != targetRotation)
                {
                    transform.localRotation = Quaternion.RotateTowards(transform.localRotation, targetRotation, Time.deltaTime * WheelRotationSpeed);
                    yield return null;
                }
            }
        }

        #region Save/Load
        public void Save(SaveData saveData)
        {
            saveData.Put("WaterPoolSwitch_CurrentSetting", (int) CurrentSetting);
        }

        public void Load(SaveData saveData)
        {
            // Falls back to the current setting when the key is absent. It applies instantly: no
            // particles or pool sounds, and the box is repositioned.
            var setting = (WaterPoolSetting) saveData.GetInt("WaterPoolSwitch_CurrentSetting", (int) CurrentSetting);
            SwitchWaterPools(setting, true);
        }
        #endregion
    }
}
