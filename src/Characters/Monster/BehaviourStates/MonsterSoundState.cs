/*
 * Plays the configured SoundEvent through AudioManager when the animator enters this state. It
 * plays after Delay seconds when that exceeds 0.01 and is queued at once otherwise. The sound is
 * attached to the animator's GameObject when AttachToGameobject is set.
 */
using Sound;
using UnityEngine;

namespace Characters.Monster.BehaviourStates
{

    public class MonsterSoundState : StateMachineBehaviour
    {

        public SoundEvent SoundEvent;
        public float Delay;
        public bool AttachToGameobject = true;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (Delay > 0.01f)
            {
                AudioManager.PlaySoundAfter(SoundEvent, Delay, AttachToGameobject ? animator.gameObject : null);
            }
            else
            {
                AudioManager.QueueEvent(SoundEvent, attachToGameobject: AttachToGameobject ? animator.gameObject : null);
            }
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {


        }

    }

}
