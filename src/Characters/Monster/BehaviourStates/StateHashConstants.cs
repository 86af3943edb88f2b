/*
 * Holds animator parameter hashes shared by MonsterAI and the monster state behaviours, computed
 * once so that calls avoid string lookups.
 */
using UnityEngine;
using UnityEngine.AI;

namespace Characters.Monster.BehaviourStates
{
    public class StateHashConstants {
        /// <summary>
        /// Each name must match a parameter in the monster's animator controller; a mismatched name
        /// yields a hash the animator has no parameter for.
        /// </summary>
        public static int CurrentSpeed = Animator.StringToHash("CurrentSpeed");
        public static int StartChase = Animator.StringToHash("StartChase");
        public static int StartPatrol = Animator.StringToHash("StartPatrol");
        public static int StartSearch = Animator.StringToHash("StartSearch");
        public static int AlertnessAmount = Animator.StringToHash("AlertnessAmount");
        public static int AttackFront = Animator.StringToHash("AttackFront");
        public static int AttackLeft = Animator.StringToHash("AttackLeft");
        public static int AttackRight = Animator.StringToHash("AttackRight");
        public static int AttackGrab = Animator.StringToHash("AttackGrab");
        public static int InPatrolState = Animator.StringToHash("InPatrolState");
        public static int DoSearchAnimation = Animator.StringToHash("DoSearchAnimation");
        public static int IsInside = Animator.StringToHash("IsInside");
    }
}
