/*
 * Builds an AIManager and one monster with MonsterRig, then advances time with Run or
 * PlayerRig.RunUntil. It reads the monster's Animator state and parameters, its MonsterAI fields
 * and the sound events posted to EventManager. Noises come from AIManager.MakeSoundToMonsters, and
 * contact comes from driving the player with the Vertical input axis. The constructor puts the
 * player at z = -20, so a monster at the origin is 20 m from it, while the attack tests place
 * their monster at z = -17.5, 2.5 m away.
 */
using System.Linq;
using Characters.Monster;
using Characters.Monster.BehaviourStates;
using Characters.Player;
using Fabric;
using Rewired;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using State = Characters.Player.MovementState.PlayerMovementState.MovementState;

namespace Game.Tests.Characters
{
    // Monsters: patrol, hearing and chase, search, attack and the player's death.
    public class MonsterTests : PlayerTest
    {
        public MonsterTests() : base(new Vector3(0f, 0f, -20f)) { }

        static bool In(MonsterAI m, string state) => m.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);
        static float Param(MonsterAI m, int id) => m.GetComponent<Animator>().GetFloat(id);

        [Fact]
        public void APatrollingMonsterWalksItsWaypointsInTurnAndCalmsDown()
        {
            MonsterRig.Manager();
            // The monster starts facing its first waypoint at (2, 0, 0); the second, at (2, 0, 3),
            // is the one that takes z past 1.5.
            var monster = MonsterRig.Monster(Vector3.zero, Vector3.right, new Vector3(2f, 0f, 0f), new Vector3(2f, 0f, 3f));
            monster.Alertness = 0.5f;
            Run(1f);
            Assert.True(In(monster, "Patrol"));
            Assert.True(monster.GetComponent<Animator>().GetBool(StateHashConstants.InPatrolState));
            // With alertness 0.4 the speed is 0.2 + 0.4 × (0.5 − 0.2) = 0.32.
            Assert.Equal(0.32f, Param(monster, StateHashConstants.CurrentSpeed), 2); // between 0.2 and 0.5 by alertness
            // An alertness set to 0.5 has dropped to about 0.4 after this 1 s run.
            Assert.Equal(0.4f, monster.Alertness, 1);

            Assert.True(PlayerRig.RunUntil(() => monster.transform.position.z > 1.5f, 15f)); // on to the second
            Assert.True(Vector3.Angle(monster.transform.forward, monster.GetComponent<NavMeshAgent>().velocity) < 30f);
            Assert.True(PlayerRig.RunUntil(() => monster.transform.position.z < 1.5f, 15f)); // and back to the first
            // Back at the first waypoint, alertness has fallen to the floor of 0.1 that MonsterRig
            // sets as MinAlertness.
            Assert.Equal(monster.MinAlertness, monster.Alertness);
        }

        [Fact]
        public void ANoiseSendsItToChaseThenSearchThenPatrolAgain()
        {
            MonsterRig.Manager();
            var monster = MonsterRig.Monster(Vector3.zero, Vector3.forward);
            // A small search radius and a fixed 3 s search with no randomness keep the timing
            // steady within the run limits below.
            monster.SearchRadius = 0.5f;
            monster.MinSearchTime = monster.MaxSearchTime = 3f;
            monster.SearchTimeRandomness = 0f;
            Run(0.5f);

            AIManager.AIManager.MakeSoundToMonsters(new Vector3(0f, 0f, 20f), 3f); // too far away to hear
            AIManager.AIManager.MakeSoundToMonsters(new Vector3(0f, 0f, 6f), 3f);
            Run(0.1f);
            Assert.True(In(monster, "Chase"));
            Assert.Equal(MonsterAI.MonsterState.Chase, monster.CurrentState);
            Assert.Equal(0.3f, monster.Alertness, 2);
            // The speed is 0.5 + 0.3 × (2 − 0.5) = 0.95 for the alertness of 0.3 just checked.
            Assert.Equal(0.95f, monster.GetComponent<NavMeshAgent>().speed, 2); // between 0.5 and 2 by alertness

            Assert.True(PlayerRig.RunUntil(() => In(monster, "Search"), 8f));
            // By the time it searches, it has moved from the origin past z = 4 toward the noise at
            // z = 6.
            Assert.True(monster.transform.position.z > 4f);
            Assert.True(PlayerRig.RunUntil(() => monster.GetComponent<Animator>().GetBool(StateHashConstants.DoSearchAnimation), 2f));
            Assert.True(PlayerRig.RunUntil(() => In(monster, "Patrol"), 6f)); // after the search animation
        }

        [Fact]
        public void ACalmMonsterThatFoundNothingGoesBackToPatrol()
        {
            MonsterRig.Manager();
            var monster = MonsterRig.Monster(Vector3.zero, Vector3.forward);
            // With this small AlertnessIncrease, a noise 1.5 m away leaves the monster patrolling
            // after 2 s and starts no new search.
            monster.AlertnessIncrease = 0.05f;
            Run(0.5f);
            AIManager.AIManager.MakeSoundToMonsters(new Vector3(0f, 0f, 1.5f), 3f);
            Run(2f);
            Assert.True(In(monster, "Patrol"));
            Assert.False(monster.NewSearch);
        }

        [Theory]
        [InlineData(0.3f, true)]  // attacks, then chases on
        [InlineData(0.9f, false)] // grabs, but the player is not killed
        public void AMonsterAttacksWhoComesNearAndGrabsWhenAlert(float alertness, bool attacks)
        {
            MonsterRig.Manager();
            var monster = MonsterRig.Monster(new Vector3(0f, 0f, -17.5f), Vector3.back);
            Run(0.2f);
            monster.Alertness = alertness;
            ReInput.SetAxis("Vertical", 1f);
            Assert.True(PlayerRig.RunUntil(() => EventManager.Instance.Posted.Any(e => e.EventName.StartsWith("Monster/Attack")), 2f));
            ReInput.SetAxis("Vertical", 0f);
            // Only the first attack event posted is checked; any name other than
            // Monster/AttackGrab counts as an attack.
            Assert.Equal(attacks, EventManager.Instance.Posted.First(e => e.EventName.StartsWith("Monster/Attack")).EventName != "Monster/AttackGrab");
            // The player stays in FPS movement in both rows, since this manager is built with
            // CanKillPlayer left false.
            Assert.Equal(State.FPS, Cam.CurrentMovementState);
            if (!attacks) return;
            Assert.True(PlayerRig.RunUntil(() => In(monster, "Chase"), 1.5f));
            Assert.True(monster.GetComponent<Animator>().GetBool(Animator.StringToHash("AttackDone")));
        }

        [Fact]
        public void AKillingGrabTakesThePlayerIntoTheDeathCutscene()
        {
            MonsterRig.Manager(canKillPlayer: true);
            var monster = MonsterRig.Monster(new Vector3(0f, 0f, -17.5f), Vector3.back);
            // Raising the floor to 0.9 holds the monster at the alertness at which the theory
            // above sees a grab.
            monster.MinAlertness = 0.9f;
            Run(0.2f);
            ReInput.SetAxis("Vertical", 1f);
            Run(1.5f);
            // During the killing grab, the player's transform is a child of the monster's.
            Assert.Same(monster.transform, Player.transform.parent);
            Assert.Equal(State.Cutscene, Cam.CurrentMovementState);
            Assert.True(Player.GetComponent<Animation>().IsPlaying("playerDeathBite"));
            Assert.True(In(monster, "AttackGrab"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
