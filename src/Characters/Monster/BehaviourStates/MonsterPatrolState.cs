/*
 * Walks the monster around a loop of waypoints while its animator is in the patrol state. On entry
 * it collects the child transforms of MonsterAI.Waypoints in child order and heads for the current
 * one. Each frame it sets speed from alertness and moves on when close enough or after 15 seconds
 * on one target. Alertness also decays toward its minimum each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
namespace Characters.Monster.BehaviourStates
{
    public class MonsterPatrolState : StateMachineBehaviour
    {
        private MonsterAI _monsterAi;
        private int _currentWaypointIndex;
        private NavMeshAgent _navMeshAgent;
        private Vector3 _destination;
        private float _timeInSameWaypoint;
        private const float _maxTimeInSameWaypoint = 15f;

        private readonly List<Transform> _waypoints = new List<Transform>();

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

            _monsterAi = animator.gameObject.GetComponent<MonsterAI>();


            // Unity's object test fails for both a missing and a destroyed object; without
            // waypoints the monster is not steered, but alertness still decays.
            if (_monsterAi.Waypoints)
            {
                for (int i = 0; i < _monsterAi.Waypoints.transform.childCount; i++)
                {
                    Transform waypoint = _monsterAi.Waypoints.transform.GetChild(i);
                    _waypoints.Add(waypoint.transform);
                }
            }

            else
            {
                Debug.Log("Monster in patrol state doesn't have waypoints.");
            }
            _navMeshAgent = _monsterAi.GetComponent<NavMeshAgent>();
            _timeInSameWaypoint = 0;
            SetDestination();
            _monsterAi.CurrentState = MonsterAI.MonsterState.Patrol;
        }

        /// <summary>
        /// Patrol steering runs only when waypoints exist, while the decay below runs regardless,
        /// e.g. alertness 0.5 with decrease 0.1 over a 0.02 s frame drops to 0.498, never below
        /// MinAlertness or above 1.
        /// </summary>
        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

            if (_waypoints.Count > 0)
            {
                UpdatePatrol();
            }

            //Alertness decrease towards minimum automatically
            _monsterAi.Alertness = Mathf.Clamp(_monsterAi.Alertness 
                - (Time.deltaTime * _monsterAi.AlertnessDecrease), 
                _monsterAi.MinAlertness, 
                1);
        }

        private void UpdatePatrol()
        {

            _navMeshAgent.speed = Mathf.Lerp(_monsterAi.PatrolSpeedMin, _monsterAi.PatrolSpeedMax,
                _monsterAi.Alertness);
            UpdateDistance();
        }

        private void UpdateDistance()
        {
            if (_waypoints.Count > 0)
            {
                // Counts seconds since the target last changed; reaching 15 forces a move to the
                // next waypoint even if this one is never reached.
                _timeInSameWaypoint += Time.deltaTime;


                // Player is trying to mess with monsters so lets skip that waypoint.
                bool tooMuchTimeInSameWaypoint = _timeInSameWaypoint >= _maxTimeInSameWaypoint;

                float distance = Vector3.Distance(_monsterAi.transform.position, _destination);

                if (distance < _monsterAi.MinDistanceToPatrolPoint || tooMuchTimeInSameWaypoint)
                {
                    SetNextWaypoint();
                }
            }
        }
        public void SetNextWaypoint()
        {
            if (_waypoints.Count > 0)
            {
                _timeInSameWaypoint = 0;
                _currentWaypointIndex++;

                // Wraps to the first waypoint, e.g. with three waypoints index 2 advances to 3 and
                // becomes 0.
                if (_currentWaypointIndex > (_waypoints.Count - 1))
                {
                    _currentWaypointIndex = 0;
                }

                SetDestination();
            }
        }

        private void SetDestination()
        {
            if (_waypoints.Count > 0)
            {
                _navMeshAgent.SetDestination(_waypoints[_currentWaypointIndex].position);
                // Keeps the destination as the agent reports it, so the distance check compares
                // against the point it actually walks to.
                _destination = _navMeshAgent.destination;
            }
        }

       
    }
}
