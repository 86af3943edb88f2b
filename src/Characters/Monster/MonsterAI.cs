/*
 * Central monster component: it holds the tuning values that the patrol, chase and search states
 * read, and an alertness level from 0 to 1 that scales their speeds. StartChase, called on noises,
 * collisions and attacks, records the target, raises alertness and sets the animator's StartChase
 * flag, which the chase state clears once it takes the new target. Update turns the monster by
 * hand toward its movement and feeds speed, alertness and patrol status to the animator. Attack
 * grabs the player when alertness is high and otherwise plays a random swipe and chases.
 */
using System;
using AIManager;
using Characters.Monster.BehaviourStates;
using Characters.Player;
using Characters.Player.MovementState;
using UnityEngine;
using UnityEngine.AI;

namespace Characters.Monster
{
    public class MonsterAI : MonoBehaviour {

        public GameObject Waypoints;
        public enum MonsterState
        {
            Chase,
            Patrol,
            Search,
        }

        /// <summary>
        /// Written by StartChase and replaced by the chase state with the agent's resolved
        /// destination.
        /// </summary>
        public Vector3 ChasePosition { get; set; }

        public bool IsInside = true;

        #region ---PATROL  VARIABLES---

        [Range(0f, 1f)]
        public float Alertness;

        public float MinAlertness;
        public float PatrolSpeedMin = 0.2f;
        public float PatrolSpeedMax = 0.5f;
        public float ChaseSpeedMin = 0.5f;
        public float ChaseSpeedMax = 2f;
        public float SearchSpeedMin = 0.2f;
        public float SearchSpeedMax = 0.4f;
        public float RotationSpeed = 2f;
        public float MaxRotationAngleToMove = 30f;
        public float MinDistanceToPatrolPoint = 1f;
        public float HearingRange = 5f;
        public float AlertnessIncrease = 0.2f;
        public float AlertnessDecrease = 0.1f;
        public float AlertnessToSearch = 0.2f;
        public float AlertnessToGrab = 0.8f;
        public float WaitAtChasePosition = 1f;
        public float TimeBeforeSearchAnimation;

        #endregion

        #region ---SEARCH VARIABLES---

        public float MinSearchTime = 2f;
        public float MaxSearchTime = 3f;
        public float SearchAnimationTime = 3.5f;
        public float SearchTimeRandomness = 2f;
        public float SearchRadius = 5f;
        public int SearchPositions = 5;
        public float MaxTimeSearchingPosition = 5f;

        #endregion

        public MonsterState CurrentState { get; set; }

        private Animator _animator;
        private NavMeshAgent _navMeshAgent;
        /// <summary>
        /// Set by the chase state before triggering a search, and cleared by the search state once
        /// it has rolled new points.
        /// </summary>
        public bool NewSearch { get; set; }

        // Use this for initialization
        void Awake()
        {
            _animator = GetComponent<Animator>();
            _navMeshAgent = GetComponent<NavMeshAgent>();
            // The agent moves the monster but doesn't turn it; UpdateRotation does that instead.
            _navMeshAgent.updateRotation = false;
            Alertness = MinAlertness;
            // IsInside reaches the animator only here, so later changes to the field aren't passed
            // on by this class.
            _animator.SetBool(StateHashConstants.IsInside, IsInside);
        }

        public void StartChase(Vector3 position)
        {
            ChasePosition = position;
            // E.g. 0.7 plus 0.2 gives 0.9, while 0.9 plus 0.2 is clamped to 1.
            Alertness = Mathf.Clamp(Alertness + AlertnessIncrease, 0f, 1f);
            _animator.SetBool(StateHashConstants.StartChase,true);
        }

        // Update is called once per frame
        void Update () {

            UpdateRotation();

            if (_animator.isInitialized)
            {
                _animator.SetFloat(StateHashConstants.CurrentSpeed, _navMeshAgent.velocity.magnitude);
                _animator.SetFloat(StateHashConstants.AlertnessAmount, Alertness);
                _animator.SetBool(StateHashConstants.InPatrolState, CurrentState == MonsterState.Patrol);
            }

        }

        private void UpdateRotation()
        {
            Vector3 velocity = _navMeshAgent.velocity;
            if (Mathf.Abs(velocity.magnitude) > 0.01f)
            {
                var angle = Vector3.Angle(velocity.normalized, this.transform.forward);
               
                // Zeroes the agent's speed while the heading is more than MaxRotationAngleToMove
                // degrees off, e.g. a 90 degree gap against the default 30.
                if (Mathf.Abs(angle) > MaxRotationAngleToMove)
                {
                    _navMeshAgent.speed = 0;
                }
                
                RotateTowards(velocity.normalized, RotationSpeed);
            }
        }

        public void RotateTowards(Vector3 target, float rotationSpeed)
        {
            if (target.magnitude < 0.01f)
            {
                return;
            }

            var rotation = Quaternion.LookRotation(target);

            // Dropping the pitch keeps the monster upright when the movement has a vertical part.
            rotation = Quaternion.Euler( 0, rotation.eulerAngles.y,rotation.eulerAngles.z);
            // Each frame covers a Time.deltaTime * rotationSpeed fraction of the remaining turn,
            // e.g. 0.04 at 0.02 s and speed 2.
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * rotationSpeed);
        }

        private void OnCollisionEnter(Collision other)
        {
            // Hears player
            if (other.gameObject.tag.Equals("Player"))
            {
                StartChase(other.transform.position);
            }
        }

        public void Attack(Vector3 position)
        {
            if (Alertness >= AlertnessToGrab)
            {
                KillPlayer();
            }
            else
            {
                // Random.Range with integer bounds excludes the upper one, so the cases are 0, 1
                // and 2 with equal chance.
                switch (UnityEngine.Random.Range(0, 3))
                {
                    case 0:
                        _animator.SetTrigger(StateHashConstants.AttackFront);
                        break;

                    case 1:
                        _animator.SetTrigger(StateHashConstants.AttackLeft);
                        break;

                    case 2:
                        _animator.SetTrigger(StateHashConstants.AttackRight);
                        break;
                }

                StartChase(position);
            }
        }

        private void KillPlayer()
        {
            // Only the player's capture depends on the manager; the grab trigger below fires in
            // either case.
            if (AIManager.AIManager.Instance.CanKillPlayer)
            {
                GameObject player = GameObject.Find("Player");

                // Parenting makes the player follow the monster, placed one unit in front of it
                // for the bite animation.
                player.transform.parent = this.transform;
                player.transform.position = this.transform.position + this.transform.forward;
                PlayerCamera.Instance.SetMovementState(PlayerMovementState.MovementState.Cutscene, false);

                Animation anim = player.GetComponent<Animation>();
                anim.Play("playerDeathBite");
            }

            _animator.SetTrigger(StateHashConstants.AttackGrab);
            
            Debug.Log("You are dead");
        }
    }
}
