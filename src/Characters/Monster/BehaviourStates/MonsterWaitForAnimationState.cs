/*
 * Hashes the trigger named by TriggerName on entry and fires it when the animator leaves this
 * state, chaining the next transition to the end of this one.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Characters.Monster.BehaviourStates
{
    public class MonsterWaitForAnimationState : StateMachineBehaviour {

        public string TriggerName;
        private int _eventHash;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _eventHash = Animator.StringToHash(TriggerName);
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SetTrigger(_eventHash);
        }
    }
}
