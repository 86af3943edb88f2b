using System;
using System.Collections;
using System.Collections.Generic;
using static Characters.Player.MovementState.PlayerFPSMovement;
using Fabric;
using Game.Options;
using Sirenix.OdinInspector;
using Sound;
using UnityEngine;

namespace Characters.Player
{
    /// <summary>
    /// Class to play step sounds, based on the players movement state and surface material.
    /// </summary>
    [Serializable]
    public class PlayerStepSound : MonoBehaviour
    {
        public PlayerSoundMaterial DefaultPhysicsMaterial;
        public PlayerSoundMaterial WaterPhysicsMaterial;
        /// <summary>
        /// Every material from DefaultPhysicsMaterial down is kept as an individual field so it can
        /// be set in the inspector; only the water and terrain ones plus ExtraPhycisMaterials go
        /// into the lookup map.
        /// </summary>
        public PlayerSoundMaterial TerrainPhysicsMaterial0;
        public PlayerSoundMaterial TerrainPhysicsMaterial1;
        public PlayerSoundMaterial TerrainPhysicsMaterial2;
        public PlayerSoundMaterial TerrainPhysicsMaterial3;
        public PlayerSoundMaterial[] ExtraPhycisMaterials;
        public float CrouchSoundInterval = 0.3f;
        public float CrouchSoundRadius = 0.8f;
        public float RunSoundInterval = 0.5f;
        public float RunSoundRadius = 5.0f;
        public float SprintSoundInterval = 0.1f;
        public float SprintSoundRadius = 8.0f;
        public float RotationCrouchStepRadius = .5f;
        public float RotationStandStepRadius = 1.7f;
        public float RotationAmountToPlaySound = 20.0f;

        public PlayerCamera PlayerCamera { get; set; }
        public int WaterCount { get; set; }

        /// <summary>
        /// A rigidbody speed at or below this counts as standing still, so only rotation steps can
        /// sound.
        /// </summary>
        private const float _minMovementMagnitude = 0.7f;
        /// <summary>
        /// Units per second that the step interval and radius move toward their targets, so a
        /// change of state eases in over a few frames instead of jumping.
        /// </summary>
        private const float _intervalChangeSpeed = 10.0f;
        private const float _radiusChangeSpeed = 50.0f;

        private bool _isMakingStepSound;
        private bool _canPlayStepSound;
        private bool _waitForHeadbob;
        private bool _isRightStep;
        private bool _firstSprintStep;
        private float _cameraRotationAmount;
        private float _currentStepInterval;
        private float _currentStepRadius;
        private Dictionary<PhysicMaterial, PlayerSoundMaterial> _soundMaterials;

        /// <summary>
        /// The map is rebuilt on every enable and, through OnValidate, on every inspector edit, so
        /// changed materials take effect without restarting play.
        /// </summary>
        void OnEnable()
        {
            CreateSoundMaterialMap();
        }

        void OnValidate()
        {
            OnEnable();
        }

        /// <summary>
        /// Create Dictionary with physic materials and their corresponding player sound materials.
        /// </summary>
        private void CreateSoundMaterialMap()
        {
            // Extra materials are added first, so when one shares a PhysicMaterial with the water
            // or a terrain material it takes priority, because later duplicates are skipped.
            _soundMaterials = new Dictionary<PhysicMaterial, PlayerSoundMaterial>();

            if (ExtraPhycisMaterials != null)
            {
                for (int i = 0; i < ExtraPhycisMaterials.Length; i++)
                {
                    AddSoundMaterial(ExtraPhycisMaterials[i]);
                }
            }

            AddSoundMaterial(WaterPhysicsMaterial);
            AddSoundMaterial(TerrainPhysicsMaterial0);
            AddSoundMaterial(TerrainPhysicsMaterial1);
            AddSoundMaterial(TerrainPhysicsMaterial2);
            AddSoundMaterial(TerrainPhysicsMaterial3);
        }

        /// <summary>
        /// Add a sound material if there isn't already one with the same physic material with the dictionary.
        /// </summary>
        private void AddSoundMaterial(PlayerSoundMaterial item)
        {
            // Equals(item, null) goes through Unity's overloaded equality, which also catches a
            // destroyed asset, not just a null reference.
            if (!Equals(item, null) && item.PhysicMaterial != null && 
                !_soundMaterials.ContainsKey(item.PhysicMaterial))
            {
                _soundMaterials.Add(item.PhysicMaterial, item);
            }
        }

        /// <summary>
        /// Plays footstep sounds if the player is currently moving.
        /// </summary>
        public void UpdateFootstepSound()
        {
            // While sprinting with headbob enabled, steps follow the camera bob rather than a
            // timer, so the timer flag is cleared here.
            bool isUsingHeadbob = OptionsManager.UseHeadbob.Value &&
                                  PlayerCamera.CurrentState == FPSMovementState.Sprinting;

            if (isUsingHeadbob)
            {
                _isMakingStepSound = false;

                // _firstSprintStep is still true on the first frame of a headbob sprint, so the
                // timer coroutine left from walking is stopped before syncing begins.
                if (_firstSprintStep)
                {
                    StopAllCoroutines();
                }
            }

            if (ShouldMakeFootstepSound())
            {
                float movementMagnitude = GetComponent<Rigidbody>().velocity.magnitude;

                if (movementMagnitude > _minMovementMagnitude)
                {
                    _canPlayStepSound = true;

                    // SyncWithSprintHeadbob may clear _canPlayStepSound, which means a headbob
                    // step plays only on the frame its coroutine starts.
                    if (isUsingHeadbob)
                    {
                        SyncWithSprintHeadbob();
                    }
                    else
                    {
                        _firstSprintStep = true;
                    }

                    if (_canPlayStepSound)
                    {
                        PlayStepSound(isUsingHeadbob);
                        _canPlayStepSound = false;
                    }
                }
                else
                {
                    // When standing still, only turning the camera can make a step, and the radius
                    // and interval reset so the next real step eases in from zero.
                    MakeRotationStep();
                    _currentStepRadius = 0.0f;
                    _currentStepInterval = RunSoundInterval;
                }
            }
        }

        /// <summary>
        /// Return whether the player should make footstep sounds.
        /// </summary>
        /// <returns>Should play footstep sound.</returns>
        private bool ShouldMakeFootstepSound()
        {
            // Sprinting does not require IsGrounded, while running and crouching do; no step is
            // made while the step timer is active.
            return !_isMakingStepSound && (PlayerCamera.CurrentState == FPSMovementState.Sprinting ||
                   ((PlayerCamera.CurrentState == FPSMovementState.Running && PlayerCamera.IsGrounded) ||
                   (PlayerCamera.CurrentState == FPSMovementState.Crouching && PlayerCamera.IsGrounded)));
        }

        /// <summary>
        /// Make footstep sound when the player is moving while sprinting.
        /// </summary>
        private void SyncWithSprintHeadbob()
        {
            if (_firstSprintStep)
            {
                _isRightStep = true;
                _firstSprintStep = false;
            }

            // The sound fires once per bob peak; the coroutine holds _waitForHeadbob until the
            // peak passes, which blocks repeats on later frames at the peak.
            if (PlayerCamera.HeadbobAtMax && !_waitForHeadbob)
            {
                StartCoroutine(WaitForHeadbob());
            }
            else
            {
                _canPlayStepSound = false;
            }
        }

        /// <summary>
        /// Play footstep sounds when camera is rotating.
        /// </summary>
        private void MakeRotationStep()
        {
            if (!PlayerCamera.IsMoving)
            {
                // Rotation is summed only while the player stands still, so a step sounds after
                // roughly 20 degrees of turning, with the sign kept by Mathf.Abs.
                _cameraRotationAmount += PlayerCamera.RotationAmount;

                if (Mathf.Abs(_cameraRotationAmount) >= RotationAmountToPlaySound)
                {
                    switch (PlayerCamera.CurrentState)
                    {
                        case FPSMovementState.Running:
                            _currentStepRadius = RotationStandStepRadius;
                            break;
                        case FPSMovementState.Crouching:
                            _currentStepRadius = RotationCrouchStepRadius;
                            break;
                    }

                    // In any state other than Running or Crouching the radius remains whatever
                    // value was set before.
                    PlayStepSound(false);
                    _cameraRotationAmount = 0;
                }
            }
            else
            {
                _cameraRotationAmount = 0;
            }
        }

        /// <summary>
        /// Play footstep sound one time.
        /// </summary>
        /// <param name="useHeadbobSync">Whether to sync with headbob.</param>
        private void PlayStepSound(bool useHeadbobSync)
        {
            // 1.5 seconds is the fallback interval for states other than the three handled below.
            float desiredStepInterval = 1.5f;
            float desiredStepRadius = 0;

            switch (PlayerCamera.CurrentState)
            {
                case FPSMovementState.Running:
                    desiredStepInterval = RunSoundInterval;
                    desiredStepRadius = RunSoundRadius;
                    break;
                case FPSMovementState.Crouching:
                    desiredStepInterval = CrouchSoundInterval;
                    desiredStepRadius = CrouchSoundRadius;
                    break;
                case FPSMovementState.Sprinting:
                    desiredStepInterval = SprintSoundInterval;
                    desiredStepRadius = SprintSoundRadius;
                    break;
            }

            // With deltaTime 0.02, the interval moves by at most 0.2 seconds per step, so a change
            // from 0.5 to 0.1 takes two steps; the radius moves by at most 1.0 per step.
            _currentStepInterval = Mathf.MoveTowards(_currentStepInterval, desiredStepInterval,
                Time.deltaTime*_intervalChangeSpeed);

            _currentStepRadius = Mathf.MoveTowards(_currentStepRadius, desiredStepRadius,
                Time.deltaTime * _radiusChangeSpeed);

            // Monsters hear the eased _currentStepRadius, not the full target radius.
            AIManager.AIManager.MakeSoundToMonsters(transform.position, _currentStepRadius);

            PlaySound(PlayerCamera.CurrentState);

            // Headbob steps start no timer, since their pacing comes from the bob.
            if (!useHeadbobSync && !_isMakingStepSound)
            {
                StartCoroutine(WaitForFootsteps(_currentStepInterval));
            }
        }

        /// <summary>
        /// Play step sounds based on the given state.
        /// </summary>
        /// <param name="state">Player's movement state.</param>
        public void PlaySound(FPSMovementState state)
        {
            AudioManager.QueueEvent(GetFootStepSound(state), Fabric.EventAction.PlaySound, gameObject);
            // The left and right step alternate on each call; PlayerStepSound does not read
            // _isRightStep anywhere else.
            _isRightStep = !_isRightStep;
        }

        /// <summary>
        /// Get step sound based on the player's current ground material.
        /// </summary>
        /// <param name="state">Player's movement state.</param>
        /// <returns>Returns TerrainSoundEvent specific for that surface.</returns>
        private SoundEvent GetFootStepSound(FPSMovementState state)
        {
            // Being in water takes priority over the ground material, because water is a trigger
            // volume and is not found by the ground check.
            if (WaterCount != 0)
            {
                return GetSoundFromMaterial(WaterPhysicsMaterial, state);
            }

            PhysicMaterial physicMaterial = PlayerCamera.GroundMaterial;
            if (!Equals(physicMaterial, null) && _soundMaterials.ContainsKey(physicMaterial))
            {
                PlayerSoundMaterial soundMaterial = _soundMaterials[physicMaterial];
                return GetSoundFromMaterial(soundMaterial, state);
            }

            return GetSoundFromMaterial(DefaultPhysicsMaterial, state);
        }

        /// <summary>
        /// Get a step sound for a certain player state based on a PlayerSoundMaterial.
        /// </summary>
        /// <param name="soundMaterial">PlayerSoundMaterial which contains step sounds.</param>
        /// <param name="state">Player's movement state.</param>
        /// <returns>Returns SoundEvent for a certain surface and movement state.</returns>
        private SoundEvent GetSoundFromMaterial(PlayerSoundMaterial soundMaterial, FPSMovementState state)
        {
            switch (state)
            {
                case FPSMovementState.Sprinting:
                    // Sprinting uses the material's Run sound, and Running falls through to Walk.
                    return soundMaterial.Run;
                case FPSMovementState.Crouching:
                    return soundMaterial.Crouch;
                default:
                    return soundMaterial.Walk;
            }
        }

        /// <summary>
        /// Wait for footstep sounds to finish playing.
        /// </summary>
        /// <param name="stepsLength">The amount of time to wait for steps to finish.</param>
        /// <returns>Coroutine.</returns>
        private IEnumerator WaitForFootsteps(float stepsLength)
        {
            // Sets the flag that ShouldMakeFootstepSound checks, which suppresses steps for
            // stepsLength seconds.
            _isMakingStepSound = true;
            yield return new WaitForSeconds(stepsLength);
            _isMakingStepSound = false;
        }

        /// <summary>
        /// Wait for PlayerCamera.HeadbobAtMax to become false whilst PlayerCamera.CurrentState
        /// is still sprinting to prevent the camera from being stuck at that max value.
        /// </summary>
        /// <returns>Coroutine.</returns>
        private IEnumerator WaitForHeadbob()
        {
            // The flag is set inside the loop, so it is never set if the peak has already ended on
            // the first check.
            while (PlayerCamera.CurrentState == FPSMovementState.Sprinting && PlayerCamera.HeadbobAtMax)
            {
                _waitForHeadbob = true;
                yield return null;
            }

            _waitForHeadbob = false;
        }

        /// <summary>
        /// Check when player is in the water.
        /// (Water is a big float and capsule collider can't track straight down...)
        /// </summary>
        /// <param name="other">GameObject that collided with the player capsule.</param>
        private void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.CompareTag("Water"))
            {
                // This is a counter rather than a bool, so overlapping water volumes keep the
                // player wet until the last one is left.
                WaterCount++;
            }
        }

        /// <summary>
        /// Check when player is in the water.
        /// (Water is a big float and capsule collider can't track straight down...)
        /// </summary>
        /// <param name="other">GameObject that collided with the player capsule.</param>
        private void OnTriggerExit(Collider other)
        {
            if (other.gameObject.CompareTag("Water"))
            {
                WaterCount--;
            }
        }
    }
}
