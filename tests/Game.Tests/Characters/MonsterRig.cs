// Monsters for tests, as a level holds them: the AIManager, and a monster (tag "Monster") with its body, capsule,
// NavMeshAgent, MonsterAI, attack area and Animator. What the monster's Animator Controller asset holds (its states
// with their state machine behaviours, and the transitions on its parameters) is played by MonsterController.
using Characters.Monster;
using Characters.Monster.BehaviourStates;
using Sound;
using UnityEngine;
using UnityEngine.AI;

namespace Game.Tests.Characters
{
    public static class MonsterRig
    {
        public static AIManager.AIManager Manager(bool canKillPlayer = false)
        {
            AIManager.AIManager manager = null;
            Engine.Build(() => manager = Host.Scenes.Make("AIManager").AddComponent<AIManager.AIManager>());
            manager.CanKillPlayer = canKillPlayer;
            return manager;
        }

        /// <summary>A monster at <paramref name="at"/> facing <paramref name="facing"/>, patrolling the given waypoints.</summary>
        public static MonsterAI Monster(Vector3 at, Vector3 facing, params Vector3[] waypoints)
        {
            MonsterAI monster = null;
            Engine.Build(() =>
            {
                var g = Host.Scenes.Make("Monster");
                g.tag = "Monster";
                g.transform.SetPositionAndRotation(at, Quaternion.LookRotation(facing));
                g.AddComponent<Rigidbody>().isKinematic = true;
                var capsule = g.AddComponent<CapsuleCollider>();
                capsule.center = Vector3.up;
                capsule.radius = 0.4f;
                g.AddComponent<NavMeshAgent>();
                var animator = g.AddComponent<Animator>();
                animator.AddBehaviour(ScriptableObject.CreateInstance<MonsterPatrolState>(), "Patrol");
                animator.AddBehaviour(ScriptableObject.CreateInstance<MonsterChaseState>(), "Chase");
                animator.AddBehaviour(ScriptableObject.CreateInstance<MonsterSearchState>(), "Search");
                foreach (var attack in new[] { "AttackFront", "AttackLeft", "AttackRight", "AttackGrab" })
                {
                    var growl = ScriptableObject.CreateInstance<MonsterSoundState>();
                    growl.SoundEvent = new SoundEvent { EventName = "Monster/" + attack };
                    animator.AddBehaviour(growl, attack);
                    var wait = ScriptableObject.CreateInstance<MonsterWaitForAnimationState>();
                    wait.TriggerName = "AttackDone";
                    animator.AddBehaviour(wait, attack);
                    animator.SetStateLength(attack, 1f);
                }
                monster = g.AddComponent<MonsterAI>();
                monster.MinAlertness = 0.1f;
                if (waypoints.Length > 0)
                {
                    monster.Waypoints = Host.Scenes.Make("Waypoints");
                    foreach (var w in waypoints) Host.Scenes.Make("Waypoint", monster.Waypoints.transform).transform.position = w;
                }
                g.AddComponent<MonsterController>();
                var area = Host.Scenes.Make("AttackArea", g.transform, typeof(MonsterAttackArea));
                area.transform.localPosition = new Vector3(0f, 1f, 0.8f);
                var box = area.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(1f, 2f, 1f);
            });
            return monster;
        }
    }

    // The transitions of the monster's Animator Controller: patrol at entry; to Chase when StartChase is set; from
    // Chase to Search or Patrol on their triggers, from Search to Patrol; to an attack on its trigger, and from a
    // finished attack back to Chase.
    public class MonsterController : MonoBehaviour
    {
        Animator _animator;

        void Awake()
        {
            _animator = GetComponent<Animator>();
            _animator.Play("Patrol");
        }

        bool Take(int parameter)
        {
            if (!_animator.GetBool(parameter)) return false;
            _animator.ResetTrigger(parameter);
            return true;
        }

        void LateUpdate()
        {
            var now = _animator.GetCurrentAnimatorStateInfo(0);
            bool attacking = now.IsName("AttackFront") || now.IsName("AttackLeft") || now.IsName("AttackRight") || now.IsName("AttackGrab");
            string next = null;
            foreach (var attack in new[] { "AttackGrab", "AttackFront", "AttackLeft", "AttackRight" })
                if (next == null && Take(Animator.StringToHash(attack))) next = attack;
            if (next != null) { }
            else if (attacking) { if (!now.IsName("AttackGrab") && now.normalizedTime >= 1f) next = "Chase"; }
            else if (!now.IsName("Chase") && _animator.GetBool(StateHashConstants.StartChase)) next = "Chase";
            else if (now.IsName("Chase") && Take(StateHashConstants.StartSearch)) next = "Search";
            else if ((now.IsName("Chase") || now.IsName("Search")) && Take(StateHashConstants.StartPatrol)) next = "Patrol";
            if (next != null) _animator.Play(next);
        }
    }
}
