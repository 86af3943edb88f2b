/*
 * Drives the monster while its animator is in the chase state. On entry it caches the MonsterAI
 * and NavMeshAgent, sends the agent to MonsterAI.ChasePosition and marks the state as Chase. Each
 * frame it re-targets when MonsterAI.StartChase has raised the StartChase flag again, scales speed
 * by alertness and times the wait at the target. After an unbroken wait there it fires either the
 * search trigger, also setting NewSearch for the search state, or the patrol trigger, depending on
 * alertness.
 */
using Characters.Player;
using UnityEngine;
using UnityEngine.AI;

namespace Characters.Monster.BehaviourStates
{
    public class MonsterChaseState : StateMachineBehaviour {

        private MonsterAI _monsterAi;
        private NavMeshAgent _navMeshAgent;
        private float _timeAtPosition;
        /// <summary>
        /// Set once a leaving trigger fires, so the remaining frames of this state don't fire it
        /// again or keep steering.
        /// </summary>
        private bool _endingState;

        private const float _minDistanceToPosition = 2f;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _monsterAi = animator.gameObject.GetComponent<MonsterAI>();
            _navMeshAgent = _monsterAi.GetComponent<NavMeshAgent>();
            _endingState = false;
            StartNewChase(animator);
            animator.SetBool(StateHashConstants.StartPatrol, false);
            _monsterAi.CurrentState = MonsterAI.MonsterState.Chase;
        }

        

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!_endingState)
            {
                if (animator.GetBool(StateHashConstants.StartChase))
                {
                    StartNewChase(animator);
                }
                
                // Speed rises with alertness, e.g. a range of 0.5 to 2 at alertness 0.4 gives 1.1.
                _navMeshAgent.speed = Mathf.Lerp(_monsterAi.ChaseSpeedMin, _monsterAi.ChaseSpeedMax,
                    _monsterAi.Alertness);
                UpdateDistance(animator);
            }
        }

        private void UpdateDistance(Animator animator)
        {
            var distance = Vector3.Distance(animator.gameObject.transform.position, _monsterAi.ChasePosition);
            
            if (distance < _minDistanceToPosition)
            {
                _timeAtPosition += Time.deltaTime;
                if (_timeAtPosition >= _monsterAi.WaitAtChasePosition)
                {
                    if (_monsterAi.Alertness >= _monsterAi.AlertnessToSearch)
                    {
                        animator.SetTrigger(StateHashConstants.StartSearch);
                        _monsterAi.NewSearch = true;
                    }

                    else
                    {
                        animator.SetTrigger(StateHashConstants.StartPatrol);
                    }
                    _endingState = true;
                }
            }
            else
            {
                // Leaving the two-unit radius restarts the wait, so it must be spent without
                // interruption.
                _timeAtPosition = 0;
            }
        }

        private void StartNewChase(Animator animator)
        {
            _navMeshAgent.SetDestination(_monsterAi.ChasePosition);
            // Stores the destination the agent reports back, so the arrival check measures against
            // the point the agent heads for.
            _monsterAi.ChasePosition = _navMeshAgent.destination;
            _timeAtPosition = 0;
            // Clearing the flag keeps the same request from restarting the chase every frame.
            animator.SetBool(StateHashConstants.StartChase, false);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SetBool(StateHashConstants.StartChase,false);

        }

    }
}
