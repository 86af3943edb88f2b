/*
 * Produces the player's body sounds and the scare and exhaustion levels that drive them. A
 * coroutine rebuilds, every 0.5 s, the list of monsters the player can see. Each frame UpdateScare
 * turns that list into a scare amount and adds tiredness to get exhaustion. When MakeSound is set,
 * footstep, jump, land, heartbeat and breath sounds are triggered. Jump, land and loud heartbeats
 * also report a sound to monsters through AIManager. Bool flags, cleared by short wait coroutines,
 * stop each sound from repeating every frame.
 */
using Sound;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Characters.Player
{
    /// <summary>
    /// One entry per monster found in the last scan; only its distance is kept.
    /// </summary>
    public class GhostInView
    {
        public float Distance;
    }

    [System.Serializable]
    public class BreathSound
    {
        /// <summary>
        /// EventName is queued, SoundLength blocks the next breath for that many seconds, and
        /// AtExhaustionAmount is the minimum exhaustion at which this sound can be chosen.
        /// </summary>
        public string EventName;
        public float SoundLength;
        public float AtExhaustionAmount;
    }

    public class PlayerSound : MonoBehaviour
    {
        public bool MakeSound = true;
        public bool MakePantingSound = false;


        /// <summary>
        /// Serves as the scan range, the raycast length, and the denominator of the closeness
        /// weight in UpdateScare.
        /// </summary>
        public float GhostDistanceToScare = 40f;
        public float ExhaustionMax = 10f;
        public float ExhaustionAmountToAlert = 3f;
        public float ExhaustionAmountToHear = 8f;

        public float ScareAmountMax = 10f;
        public float ScareAmountIncrease = 1f;
        public float ScareAmountDecrease = 1f;

        public float ScareAlertRadius = 4f;
        public float ScareSoundRadius = 4f;

        public float HeartbeatMinVolume = 0.2f;
        public float HeartbeatMaxVolume = 1f;
        public float HeartbeatMinInterval = 0.8f;
        public float HeartbeatMaxInterval = 1.5f;
        public float BreathMinVolume = 0.2f;
        public float BreathMaxVolume = 1f;
        public float BreathMinInterval = 0.8f;
        public float BreathMaxInterval = 1.5f;

        public List<BreathSound> BreathSounds;

        public float JumpSoundRadius = 5f;
        public float LandSoundRadius = 7f;
        public SoundEvent LandSoundEvent;
        public SoundEvent JumpSoundEvent;
        public SoundEvent HeartbeatSoundEvent;

        PlayerCamera _playerCamera;
        PlayerStepSound _stepSound;

        /// <summary>
        /// Written by FindGhostsInView and read each frame by UpdateScare.
        /// </summary>
        List<GhostInView> _ghostsInView;
        bool _isMakingJumpSound = false;
        bool _isMakingLandSound = false;
        bool _isMakingHeartbeatSound = false;
        bool _isMakingBreathSound = false;
        /// <summary>
        /// The player must have been airborne at least this long before landing makes a sound.
        /// </summary>
        const float _minAirTimeToMakeSound = .4f;
        float _scareAmountCurrent = 0f;
        float _exhaustionAmount = 0f;
        float _tiredness = 0f;

        void Start()
        {
            // Needs PlayerMovement and PlayerStepSound on the same object, and shares the same
            // PlayerCamera with the step sound.
            _playerCamera = GetComponent<PlayerMovement>()._playerCamera;
            _stepSound = GetComponent<PlayerStepSound>();
            _stepSound.PlayerCamera = _playerCamera;
            _ghostsInView = new List<GhostInView>();
            StartCoroutine(FindGhostsInView(.5f));

            // Sorted descending so that FirstOrDefault in MakeBreathSound picks the highest
            // threshold not above the current exhaustion. With thresholds 8, 5 and 2 and
            // exhaustion 6, it picks 5.
            BreathSounds = BreathSounds.OrderByDescending(s => s.AtExhaustionAmount).ToList();
        }

        void Update()
        {
            if (MakeSound)
            {
                _stepSound.UpdateFootstepSound();

                MakeJumpSound();
                MakeLandSound();
                MakeHeartbeatSound();
                MakeBreathSound();
            }
            // Runs even when MakeSound is off, so scare keeps tracking while the player is silent.
            UpdateScare();
        }

        void UpdateScare()
        {
            if (_ghostsInView.Count > 0)
            {
                foreach (var ghost in _ghostsInView)
                {
                    // Closer monsters scare faster. At distance 10 of 40 the weight is 0.75, and
                    // each visible monster adds its own share per second.
                    float mod = 1 - (ghost.Distance / GhostDistanceToScare);

                    _scareAmountCurrent += Time.deltaTime * (ScareAmountIncrease * mod);
                }
            }
            else _scareAmountCurrent -= Time.deltaTime * ScareAmountDecrease;

            // Only tiredness above the player camera's hearing threshold counts toward exhaustion.
            _tiredness = Mathf.Max(0, _playerCamera.Tiredness - _playerCamera.TirednessAmountToHear);
            _scareAmountCurrent = Mathf.Clamp(_scareAmountCurrent, 0, ScareAmountMax);
            _exhaustionAmount = _scareAmountCurrent + _tiredness;
            // For example, scare 10 plus tiredness 3 gives 13, which is clamped to ExhaustionMax
            // (10 by default).
            _exhaustionAmount = Mathf.Clamp(_exhaustionAmount, 0, ExhaustionMax);
        }

        IEnumerator FindGhostsInView(float interval)
        {
            while (true)
            {
                // Cleared on each pass, so a monster leaving view drops out within one interval.
                _ghostsInView.Clear();

                if (AIManager.AIManager.Instance != null)
                {
                    foreach (var monster in AIManager.AIManager.Instance.Monsters)
                    {
                        if (monster)
                        {
                            // Rays are aimed at 0.5 and 1 unit above the monster's origin; either
                            // one reaching it counts as seen.
                            float monsterHeight = 1f;

                            // The cheap distance and facing checks come first, so the frustum test
                            // and raycasts run only for nearby monsters in front.
                            if (InDistance(monster.transform.position, GhostDistanceToScare)
                                && IsFacing(monster.transform.position)
                                && IsInsideFrustum(monster.gameObject))
                            {
                                if (RaycastForMonster(monster.transform.position + Vector3.up * (monsterHeight / 2))
                                || RaycastForMonster(monster.transform.position + Vector3.up * (monsterHeight)))
                                {
                                    _ghostsInView.Add(new GhostInView { Distance = Vector3.Distance(transform.position, monster.transform.position) });
                                }
                            }
                        }
                    }
                }

                yield return new WaitForSeconds(interval);
            }
        }

        void MakeHeartbeatSound()
        {
            if (!_isMakingHeartbeatSound && _scareAmountCurrent > .1f)
            {
                // With ScareAmountMax 10 and scare 5, the factor is 0.5, giving a 1.15 s interval
                // and volume 0.6 by default. Higher scare means faster, louder beats.
                var heartbeatSoundMod = _scareAmountCurrent / ScareAmountMax;
                float sInterval = Mathf.Lerp(HeartbeatMaxInterval, HeartbeatMinInterval, heartbeatSoundMod);
                float sVolume = Mathf.Lerp(HeartbeatMinVolume, HeartbeatMaxVolume, heartbeatSoundMod);

                PlaySound(HeartbeatSoundEvent, sVolume);
                // Each beat reaches monsters only when scare is at least ExhaustionAmountToHear.
                AlertMonsters();

                // Blocks the next beat until the computed interval has passed.
                StartCoroutine(WaitForHeartbeat(sInterval));
            }
        }

        void MakeBreathSound()
        {
            if (this.MakePantingSound
                && !_isMakingBreathSound
                && _exhaustionAmount > .1f)
            {
                var sound = this.BreathSounds.FirstOrDefault(breathSound => _exhaustionAmount >= breathSound.AtExhaustionAmount);
                // Null when exhaustion is below every threshold; then nothing plays and no wait
                // starts.
                if (sound != null)
                {
                    AudioManager.QueueEvent(sound.EventName, gameObject);
                    StartCoroutine(WaitForBreath(sound.SoundLength));
                }
            }
        }

        void AlertMonsters()
        {
            if (_scareAmountCurrent >= ExhaustionAmountToHear)
            {
                AIManager.AIManager.MakeSoundToMonsters(transform.position, ScareSoundRadius);
            }
        }

        IEnumerator WaitForHeartbeat(float soundLength)
        {
            _isMakingHeartbeatSound = true;
            yield return new WaitForSeconds(soundLength);
            _isMakingHeartbeatSound = false;
        }

        IEnumerator WaitForBreath(float soundLength)
        {
            _isMakingBreathSound = true;
            yield return new WaitForSeconds(soundLength);
            _isMakingBreathSound = false;
        }

        bool InDistance(Vector3 position, float withinDistance)
        {
            var distanceToTarget = Vector3.Distance(transform.position, position);

            return distanceToTarget <= withinDistance;
        }

        bool IsInsideFrustum(GameObject monster)
        {
            // The frustum planes are rebuilt from the camera on every call, so they follow its
            // current view.
            var camera = _playerCamera.Camera.GetComponent<Camera>();
            var planes = GeometryUtility.CalculateFrustumPlanes(camera);
            var monsterCollider = monster.GetComponent<Collider>();

            return GeometryUtility.TestPlanesAABB(planes, monsterCollider.bounds);
        }

        /// <summary>
        /// A dot product of 0 or more means the target lies within 90 degrees of the camera's
        /// forward direction, measured from the player's position.
        /// </summary>
        bool IsFacing(Vector3 position)
        {
            var dirToTarget = position - transform.position;

            var facingThatWay = Vector3.Dot(_playerCamera.Forward, dirToTarget);

            return facingThatWay >= 0;
        }

        /// <summary>
        /// Returns true only when the first thing hit is tagged Monster, so any other collider in
        /// between blocks the view. The debug lines last 0.5 s, the same as the scan interval: blue
        /// when a monster is seen, red otherwise.
        /// </summary>
        bool RaycastForMonster(Vector3 monsterPos)
        {
            var dirTarget = (monsterPos - transform.position).normalized;
            var ray = new Ray(transform.position, dirTarget);

            RaycastHit rHit;
            float rayLength = 20;

            const int mask = ~(1 << 2 | 1 << 10 | 1 << 11); // everything except the ignore raycast, playerCam & player layers
            if (Physics.Raycast(ray, out rHit, GhostDistanceToScare, mask))
            {
                rayLength = Vector3.Distance(ray.origin, rHit.point);

                if (rHit.collider.gameObject.tag.Equals("Monster"))
                {
                    Debug.DrawLine(ray.origin, ray.origin + ray.direction * rayLength, Color.blue, .5f);
                    return true;
                }
            }
            Debug.DrawLine(ray.origin, ray.origin + ray.direction * rayLength, Color.red, .5f);
            return false;
        }


        void MakeLandSound()
        {
            // Fires once per landing: only after enough air time, once grounded, and not on a
            // frame that started a jump. The flag then blocks it for 0.5 s.
            if (!_isMakingLandSound
            && _playerCamera.InAirTime >= _minAirTimeToMakeSound
            && _playerCamera.IsGrounded
            && !_playerCamera.JumpedThisFrame)
            {
                AudioManager.QueueEvent(LandSoundEvent, gameObject);
                AIManager.AIManager.MakeSoundToMonsters(transform.position, LandSoundRadius);

                StartCoroutine(WaitForLand());
            }
        }

        void MakeJumpSound()
        {
            if (!_isMakingJumpSound
                && _playerCamera.JumpedThisFrame)
            {
                AudioManager.QueueEvent(JumpSoundEvent, gameObject);
                AIManager.AIManager.MakeSoundToMonsters(transform.position, JumpSoundRadius);

                StartCoroutine(WaitForJump());
            }
        }


        void PlaySound(SoundEvent soundEvent, float volume, float pitch)
        {
            AudioManager.QueueEvent(soundEvent, gameObject);
            AudioManager.QueueEvent(soundEvent, Fabric.EventAction.SetPitch, gameObject, pitch);
            AudioManager.QueueEvent(soundEvent, Fabric.EventAction.SetVolume, gameObject, volume);
        }

        /// <summary>
        /// Queues a volume change, then the play event, then the same volume again, all on this
        /// object.
        /// </summary>
        void PlaySound(SoundEvent soundEvent, float volume)
        {
            AudioManager.QueueEvent(soundEvent, Fabric.EventAction.SetVolume, gameObject, volume);
            AudioManager.QueueEvent(soundEvent, gameObject);
            AudioManager.QueueEvent(soundEvent, Fabric.EventAction.SetVolume, gameObject, volume);
        }

        /// <summary>
        /// Blocks a second jump sound for 0.5 s.
        /// </summary>
        IEnumerator WaitForJump()
        {
            _isMakingJumpSound = true;
            yield return new WaitForSeconds(.5f);
            _isMakingJumpSound = false;
        }

        IEnumerator WaitForLand()
        {
            _isMakingLandSound = true;
            yield return new WaitForSeconds(.5f);
            _isMakingLandSound = false;
        }
    }
}
