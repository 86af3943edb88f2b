/*
 * Each test drives the player with Rewired input or manuscript nodes, sometimes with monsters made
 * by MonsterRig, and checks sound through Fabric's EventManager. Posted records every event, the
 * local Played counts the player's successful PlaySound posts, and Playing lists the sounds still
 * going. Whether a monster heard something is read as its Alertness above MinAlertness. The
 * flashlight tests share a pickup helper and check the Light and the FlashLightCone collider under
 * the player.
 */
using System.Linq;
using Characters.Monster;
using Characters.Player;
using Director.Manuscript.Actions;
using Fabric;
using Game.CampFire;
using Rewired;
using UnityEngine;
using Xunit;

namespace Game.Tests.Characters
{
    // Footsteps, body sounds, fear and the flashlight.
    public class PlayerSoundTests : PlayerTest
    {
        PlayerStepSound Steps => Player.GetComponent<PlayerStepSound>();
        /// <summary>
        /// Only successful PlaySound posts whose parent object is the player are counted, so sounds
        /// from monsters or props do not add to a step count.
        /// </summary>
        int Played(string name) => EventManager.Instance.Posted.Count(e => e.EventName == name && e.EventAction == EventAction.PlaySound
                                                                          && e.parentGameObject == Player && e.Result == Result.Success);
        /// <summary>
        /// Reads 0 for a monster that has heard nothing, whatever its resting alertness is.
        /// </summary>
        static float Alert(MonsterAI m) => m.Alertness - m.MinAlertness;

        [Fact]
        public void FootstepsSoundTheGroundAndReachTheMonstersInEarshot()
        {
            // Giving the floor the physic material of TerrainPhysicsMaterial0 makes the steps
            // sound as Grass, the event this test counts.
            GameObject.Find("Floor").GetComponent<Collider>().sharedMaterial = Steps.TerrainPhysicsMaterial0.PhysicMaterial;
            MonsterRig.Manager();
            // Both monsters stand behind the player and face away, at 4 m and 9 m. The player then
            // walks off in the other direction.
            var near = MonsterRig.Monster(new Vector3(0f, 0f, -4f), Vector3.back);
            var far = MonsterRig.Monster(new Vector3(0f, 0f, -9f), Vector3.back);
            Run(0.1f);

            ReInput.SetAxis("Vertical", 1f);
            Run(2f);
            // Walk steps come ever closer to every half second, their radius easing in towards 5 from 0;
            // a monster hears one within its 5 m range beyond that radius.
            Assert.InRange(Played("Footsteps/Grass/Walk"), 3, 5);
            Assert.True(Alert(near) > 0.5f);
            Assert.Equal(0f, Alert(far));
            // The near monster's chase position is within 1.5 m of where the player ends.
            Assert.True(Vector3.Distance(near.ChasePosition, Player.transform.position) < 1.5f);
        }

        [Theory]
        [InlineData("Sprint", "Footsteps/Default/Run")]
        [InlineData("Crouch", "Footsteps/Default/Crouch")]
        public void StepsFollowTheWayThePlayerMoves(string button, string step)
        {
            ReInput.SetAxis("Vertical", 1f);
            ReInput.SetButton(button, true);
            Run(2f);
            Assert.True(Played(step) >= 2);
            // Sprint and crouch each replace the walk step entirely, so not a single walk event
            // may appear.
            Assert.Equal(0, Played("Footsteps/Default/Walk"));
        }

        [Fact]
        public void InWaterTheStepsSplash()
        {
            // The 4 × 1 × 4 trigger tagged Water spans z 1 to 5, so 3 s of walking brings the
            // player into it. WaterCount 1 means one water volume is entered.
            Build("Pond", new Vector3(0f, 0f, 3f), new Vector3(4f, 1f, 4f), true).tag = "Water";
            ReInput.SetAxis("Vertical", 1f);
            Run(3f);
            Assert.Equal(1, Steps.WaterCount);
            Assert.True(Played("Footsteps/Water/Walk") >= 1);
        }

        [Fact]
        public void TurningOnTheSpotMakesASoftStep()
        {
            MonsterRig.Manager();
            var monster = MonsterRig.Monster(new Vector3(0f, 0f, -8f), Vector3.back);
            // Only the look axis is held, with no move input, so any walk step comes from the turn
            // alone.
            ReInput.SetAxis("Mouse X", 60f);
            Run(0.5f);
            Assert.True(Played("Footsteps/Default/Walk") >= 1);
            // The soft step is not heard by a monster 8 m behind the player.
            Assert.Equal(0f, Alert(monster));
        }

        [Fact]
        public void JumpingAndLandingAreHeard()
        {
            MonsterRig.Manager();
            var monster = MonsterRig.Monster(new Vector3(0f, 0f, 9f), Vector3.forward);
            Run(0.1f);
            // Press runs one frame each for the press and the release. The 1.5 s run covers the
            // fall, and exactly one jump event and one land event are counted.
            PlayerRig.Press("Jump");
            PlayerRig.Press("Jump", false);
            Run(1.5f);
            Assert.Equal(1, Played("Player/Jump"));
            Assert.Equal(1, Played("Player/Land"));
            Assert.True(Alert(monster) > 0.3f); // the land sound (7 m) reaches it, the jump (5 m) does not
        }

        [Fact]
        public void AMonsterInSightBuildsFearWithAHeartbeatThatItCanHearAndPanting()
        {
            MonsterRig.Manager();
            // The monster is 8 m ahead in plain view, facing away from the player.
            var monster = MonsterRig.Monster(new Vector3(0f, 0f, 8f), Vector3.forward);
            Run(3f);
            // After 3 s exactly one heartbeat instance is playing, at a volume between 0.2 and
            // 0.5, and light panting has started.
            var beats = EventManager.Instance.Playing.Where(p => p.Name == "Player/Heartbeat").ToList();
            Assert.Single(beats);
            Assert.InRange(beats[0].Volume, 0.2f, 0.5f);
            Assert.True(Played("Player/BreathLight") >= 1);
            // At first the heartbeat does not reach the monster.
            Assert.Equal(0f, Alert(monster));

            // After 10 s more, heavy panting is posted and the monster has heard the player.
            Run(10f);
            Assert.True(Played("Player/BreathHeavy") >= 1);
            Assert.True(Alert(monster) > 0f); // from a scare of 8 on, a monster within 4 m + its hearing hears the heart
        }

        [Theory]
        [InlineData(0f, -10f)] // behind the player
        [InlineData(0f, 10f)]  // ahead, behind a wall
        public void NoFearFromAMonsterOutOfSight(float x, float z)
        {
            // The wall spans x -3 to 3 and y 0 to 3 at z = 5, so it stands between the player and
            // the monster 10 m ahead. The monster 10 m behind is simply outside the view.
            Build("Wall", new Vector3(0f, 1.5f, 5f), new Vector3(6f, 3f, 0.3f));
            MonsterRig.Manager();
            MonsterRig.Monster(new Vector3(x, 0f, z), Vector3.forward);
            Run(3f);
            Assert.Equal(0, Played("Player/Heartbeat"));
        }

        [Fact]
        public void LongSprintingTiresThePlayerUntilTheyPant()
        {
            ReInput.SetAxis("Vertical", 1f);
            ReInput.SetButton("Sprint", true);
            // After 14 s of sprinting the tiredness is above 6 and light panting is heard. Twelve
            // seconds more hold it at MaxTiredness.
            Run(14f);
            Assert.True(Cam.Tiredness > 6f);
            Assert.True(Played("Player/BreathLight") >= 1);
            Run(12f);
            Assert.Equal(Cam.MaxTiredness, Cam.Tiredness);
            ReInput.SetButton("Sprint", false);
            ReInput.SetAxis("Vertical", 0f);
            Run(1f);
            // After 1 s at rest the value is compared to zero decimal places, so only its
            // whole-number part must match, which is about 4 below the cap.
            Assert.Equal(Cam.MaxTiredness - 4f + 0.5f * 0.02f, Cam.Tiredness, 0);
        }

        Light Light => Player.GetComponentInChildren<Light>();
        /// <summary>
        /// The cone is the collider on the FlashLightCone child, which the beam test uses to reach
        /// monsters.
        /// </summary>
        Collider Cone => Player.GetComponentInChildren<FlashLightCone>().GetComponent<Collider>();

        void PickUpTheFlashlight()
        {
            // The flashlight lies 1 m ahead at a height of 1 m. ParentObject pointing at itself
            // makes pickup deactivate this object.
            var pickup = Build("FlashlightOnTable", new Vector3(0f, 1f, 1f), Vector3.one * 0.3f, false, 8, typeof(PickupableFlashlight));
            pickup.GetComponent<PickupableFlashlight>().ParentObject = pickup;
            PlayerRig.AimAndInteract(pickup.transform.position);
            Assert.False(pickup.activeSelf);
        }

        /// <summary>
        /// F is held down for one frame and up for one more, so each call is one complete press.
        /// </summary>
        static void PressF()
        {
            Input.SetKey(KeyCode.F, true);
            Engine.Frame();
            Input.SetKey(KeyCode.F, false);
            Engine.Frame();
        }

        [Fact]
        public void TheFlashlightPickedUpLightsAndThenFTogglesItWithItsCone()
        {
            // Before any flashlight has been picked up, F lights nothing.
            PressF();
            Assert.False(Light.enabled);

            PickUpTheFlashlight();
            // After 1.1 s the light and cone are on, and exactly one FlashlightOn event has been
            // posted.
            Run(1.1f);
            Assert.True(Light.enabled);
            Assert.True(Cone.enabled);
            Assert.Single(EventManager.Instance.Posted, e => e.EventName == "FlashlightOn");

            PressF();
            Assert.False(Light.enabled);
            Assert.False(Cone.enabled);
            Assert.Single(EventManager.Instance.Posted, e => e.EventName == "FlashlightOff");

            // While the player carries a candle, F does not turn the flashlight on.
            Cam.HasPickupableCandle = true;
            PressF();
            Assert.False(Light.enabled);
        }

        [Fact]
        public void AMonsterCaughtInTheBeamGivesChase()
        {
            MonsterRig.Manager();
            // The monster is 6 m ahead, facing the player, so the beam falls on it.
            var monster = MonsterRig.Monster(new Vector3(0f, 0f, 6f), Vector3.back);
            PickUpTheFlashlight();
            Run(1.5f);
            Assert.True(Alert(monster) > 0.1f);
            // The monster chases the cone's exact position.
            Assert.Equal(Cone.transform.position, monster.ChasePosition);
        }

        [Fact]
        public void TheFlashlightNodeDisablingItFadesTheLightAndDropsTheCone()
        {
            PickUpTheFlashlight();
            Run(1.1f);
            PlayerRig.RunNode(Node<EnableFlashlight>()); // Enabled: false
            // Half a second after the node, the light is still on but below an intensity of 1.5,
            // so it is fading.
            Run(0.5f);
            Assert.True(Light.enabled);
            Assert.True(Light.intensity < 1.5f);
            // After 3 s more the light and cone are off, and F can no longer relight them.
            Run(3f);
            Assert.False(Light.enabled);
            Assert.False(Cone.enabled);
            PressF();
            Assert.False(Light.enabled);
        }
    }
}
