/*
 * Makes the monster search around where a chase ended. When entered with MonsterAI.NewSearch set,
 * it picks a fresh set of random points and a search duration from alertness; otherwise it resumes
 * the current point. Each frame it is in one of three phases: walking to a point, standing still
 * before the search animation, or playing that animation, after which it walks to the next point.
 * The duration counts down in every phase but is checked only while walking, and expiry sets the
 * StartPatrol flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Characters.Monster.BehaviourStates
{
    public class MonsterSearchState : StateMachineBehaviour
    {

        private MonsterAI _monsterAi;
        private NavMeshAgent _navMeshAgent;
        private Rigidbody _rigidbody;

        private int _currentSearchIndex;
        private List<Vector3> _searchPositions = new List<Vector3>();

        private float _timeSearching;
        private float _timeReachingPosition;
        private float _searchAnimationTime;
        private float _timeBeforeSearchAnimation;

        private bool _endingState;
        private bool _doingSearchAnimation;
        /// <summary>
        /// Together with _doingSearchAnimation this selects the phase; both false means walking.
        /// </summary>
        private bool _waitBeforeSearchAnimation;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _monsterAi = animator.gameObject.GetComponent<MonsterAI>();
            _navMeshAgent = _monsterAi.GetComponent<NavMeshAgent>();
            _rigidbody = _monsterAi.GetComponent<Rigidbody>();
            _monsterAi.CurrentState = MonsterAI.MonsterState.Search;
          
            _endingState = false;

            // Clearing NewSearch makes a later re-entry resume the existing points instead of
            // rolling new ones.
            if (_monsterAi.NewSearch)
            {
                _doingSearchAnimation = false;
                _waitBeforeSearchAnimation = false;
                StartSearch();
                _monsterAi.NewSearch = false;
            }

            else
            {
                SetDestination();
            }
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!_endingState)
            {
                _timeSearching -= Time.deltaTime;

                if (!_doingSearchAnimation && !_waitBeforeSearchAnimation)
                {

                    _navMeshAgent.speed = Mathf.Lerp(_monsterAi.SearchSpeedMin, _monsterAi.SearchSpeedMax,
                        _monsterAi.Alertness);
                    if (_timeSearching <= 0)
                    {
                        // The search ends here only when it expires during a walk; a timer that
                        // runs out mid-animation is noticed on the first walking frame after it.
                        animator.SetBool(StateHashConstants.StartPatrol, true);
                        _endingState = true;
                        return;
                    }

                    UpdateDestination(animator);
                }
                else if (_waitBeforeSearchAnimation)
                {
                    _timeBeforeSearchAnimation -= Time.deltaTime;
                    if (_timeBeforeSearchAnimation <= 0)
                    {
                        _waitBeforeSearchAnimation = false;
                        _doingSearchAnimation = true;
                        animator.SetTrigger(StateHashConstants.DoSearchAnimation);
                        _searchAnimationTime = _monsterAi.SearchAnimationTime;
                    }
                }
                else if (_doingSearchAnimation)
                {
                    _navMeshAgent.speed = 0;
                    _searchAnimationTime -= Time.deltaTime;

                    if (_searchAnimationTime <= 0)
                    {
                        _doingSearchAnimation = false;
                        // Restarts the agent toward the point chosen when the previous one was
                        // reached.
                        SetDestination();
                    }
                }
            }
        }

       
        

        private void UpdateDestination(Animator animator)
        {
            _timeReachingPosition += Time.deltaTime;
            var distance = Vector3.Distance(animator.gameObject.transform.position, _navMeshAgent.destination);

            // A point counts as done when reached or after MaxTimeSearchingPosition seconds, so an
            // unreachable point can't hold up the search.
            if (distance < _monsterAi.MinDistanceToPatrolPoint || _timeReachingPosition >= _monsterAi.MaxTimeSearchingPosition)
            {
                SetNextIndex();
                _timeReachingPosition = 0;

                _timeBeforeSearchAnimation = _monsterAi.TimeBeforeSearchAnimation;
                _waitBeforeSearchAnimation = true;
                // The agent's speed, its stop flag and the rigidbody velocity are all halted so
                // the monster stays put through the wait and the animation.
                _navMeshAgent.speed = 0;
                _navMeshAgent.isStopped = true;
                _rigidbody.velocity = Vector3.zero;
            }
        }

        private void SetNextIndex()
        {
            _currentSearchIndex++;
            if (_currentSearchIndex >= _searchPositions.Count)
            {
                _currentSearchIndex = 0;
            }
        }

        private void StartSearch()
        {
            // E.g. min 2, max 3 and alertness 0.5 give 2.5 seconds, plus a random offset within
            // ±2, so between 0.5 and 4.5; a result at or below zero ends the search on the first
            // walking frame.
            _timeSearching = Mathf.Lerp(_monsterAi.MinSearchTime, _monsterAi.MaxSearchTime,_monsterAi.Alertness) + UnityEngine.Random.Range(-_monsterAi.SearchTimeRandomness, _monsterAi.SearchTimeRandomness);
            _searchPositions.Clear();
            _currentSearchIndex = 0;
            // Points are spread over a square of side twice SearchRadius centred on the monster,
            // 0.1 above its own height.
            for (int i = 0; i < _monsterAi.SearchPositions; i++)
            {
                var vector = new Vector3(UnityEngine.Random.Range(-_monsterAi.SearchRadius, _monsterAi.SearchRadius),
                                        0.1f,
                                        UnityEngine.Random.Range(-_monsterAi.SearchRadius, _monsterAi.SearchRadius));

                vector += _monsterAi.transform.position;
                _searchPositions.Add(vector);
            }

            SetDestination();
            
        }

        private void SetDestination()
        {
            // Needs at least one search point, since it indexes the list; the agent's resolved
            // destination is written back into the list.
            _navMeshAgent.destination = _searchPositions[_currentSearchIndex];
            _searchPositions[_currentSearchIndex] = _navMeshAgent.destination;
            _navMeshAgent.isStopped = false;
        }

    }
}
