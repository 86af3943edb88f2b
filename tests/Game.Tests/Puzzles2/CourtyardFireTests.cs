/*
 * Checks the courtyard lever elevator, the typewriter conversation, the mystic fire, the speaking
 * fire's fade-in and the triangle totem, each in its own scene built through the shared test base.
 * The elevator test is the longest. It builds the rig with Elevator, steps the levers with Pull
 * and compares handle rotations through Handle. Then it destroys and rebuilds the rig to see the
 * saved lever and big-lever states come back.
 */
using System.Collections.Generic;
using Game.Courtyard;
using Game.Tests.Characters;
using Game.TheFire;
using UI;
using UnityEngine;
using Xunit;
using Lever = Game.Courtyard.ElevatorSwitch.LeverSetting;

namespace Game.Tests.Puzzles2
{
    // The courtyard's lever elevator and the typewriter talk; the mystic fire, the speaking fire's
    // start and the triangle totem.
    public class CourtyardFireTests : PuzzleTest
    {
        /// <summary>
        /// Raised elevator position, 2 units above the origin; it is handed to the big switch as
        /// ElevatorUpPosition and used again in the arrival checks.
        /// </summary>
        static readonly Vector3 Up = new Vector3(0f, 2f, 0f);
        ElevatorBigSwitch _big;
        /// <summary>
        /// The two small wall levers, indexed in the same order as CorrectSettings; they are filled
        /// in when Elevator builds the scene.
        /// </summary>
        readonly ElevatorSwitch[] _levers = new ElevatorSwitch[2];
        GameObject _elevator;

        // The platform the player stands on, with its big lever; the two small levers on the wall beside it.
        void Elevator()
        {
            // Builds the whole rig in one Engine.Build so every part exists before any component
            // runs; calling it again after the old objects are destroyed recreates the rig with
            // the same save guids.
            Engine.Build(() =>
            {
                var switches = Host.Scenes.Make("Switches");
                for (int i = 0; i < 2; i++)
                {
                    // Levers sit 0.3 apart along x, at x -0.6 and -0.3, inside reach of the player
                    // at the origin.
                    var s = Host.Scenes.Make("Lever" + i, switches.transform, typeof(BoxCollider));
                    s.transform.position = new Vector3(-0.6f + 0.3f * i, 1.3f, 0.9f);
                    s.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
                    // Layer 8 is the same layer the big lever and other clickables here are put
                    // on.
                    s.layer = 8;
                    Host.Scenes.Make("Handle", s.transform);
                    _levers[i] = s.AddComponent<ElevatorSwitch>();
                    // Lever 0 starts Up and lever 1 starts Down, the reverse of the correct Down,
                    // Up order, so the big lever fails until both have been stepped.
                    _levers[i].StartSetting = i == 0 ? Lever.Up : Lever.Down;
                    // Each lever gets its own guid so its setting can be restored when the rig is
                    // rebuilt.
                    s.AddComponent<SaveGame.Saveable>().Guid = "lever" + i;
                }
                // The elevator's trigger box is 2 units on a side, centred 1 unit up, so a player
                // standing on the platform at the origin is inside it.
                _elevator = Host.Scenes.Make("Elevator", null, typeof(BoxCollider));
                _elevator.GetComponent<BoxCollider>().isTrigger = true;
                _elevator.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
                _elevator.GetComponent<BoxCollider>().center = Vector3.up;
                var floor = Host.Scenes.Make("Platform", _elevator.transform, typeof(BoxCollider));
                floor.GetComponent<BoxCollider>().size = new Vector3(2f, 0.1f, 2f);
                // Lowering the thin floor by half its 0.1 thickness puts its top surface at the
                // elevator's origin.
                floor.transform.localPosition = Vector3.down * 0.05f;
                var big = Host.Scenes.Make("BigLever", _elevator.transform, typeof(BoxCollider));
                big.transform.localPosition = new Vector3(0.5f, 1.3f, 0.8f);
                big.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
                big.layer = 8;
                Host.Scenes.Make("Handle", big.transform);
                _big = big.AddComponent<ElevatorBigSwitch>();
                _big.Switches = switches; _big.Elevator = _elevator;
                // The handle is -45 degrees about x when up and +45 degrees when down; the tests
                // compare handles against these angles.
                _big.LeverUpAngles = new Vector3(-45f, 0f, 0f); _big.LeverDownAngles = new Vector3(45f, 0f, 0f);
                _big.RotationSpeed = 360f; _big.ElevatorSpeed = 4f;
                // The order matches _levers: lever 0 must be Down and lever 1 Up for the big lever
                // to move the elevator.
                _big.CorrectSettings = new List<Lever> { Lever.Down, Lever.Up };
                _big.ElevatorUpPosition = Up;
                _big.RotatingWheels = new List<GameObject> { Host.Scenes.Make("Wheel") };
                _big.Blocker = Host.Scenes.Make("Blocker");
                _big.WrongPullSound = Sfx("Sfx/Clunk");
                big.AddComponent<SaveGame.Saveable>().Guid = "bigLever";
                // The elevator is told which collider belongs to its big lever.
                _elevator.AddComponent<Elevator>().BigSwitchCollider = big.GetComponent<BoxCollider>();
            });
            // Lets the scene settle for 0.2 seconds before the test looks at the player's parent.
            Engine.Run(0.2f);
        }

        /// <summary>
        /// One click followed by a full second, long enough here for a lever's handle turn or the
        /// elevator's travel to finish.
        /// </summary>
        void Pull(Component lever)
        {
            Use(lever);
            Engine.Run(1f);
        }

        /// <summary>
        /// The handle is the lever's first child, so its local rotation shows the lever's visible
        /// state.
        /// </summary>
        static Quaternion Handle(Component lever) => lever.transform.GetChild(0).localRotation;

        [Fact]
        public void TheLeversSetRightLetTheBigLeverRaiseTheElevatorWithThePlayerAndLowerItAgain()
        {
            Elevator();
            // The player starts inside the elevator trigger and is expected to be parented to it.
            Assert.Same(_elevator.transform, Player.transform.parent);
            // With the wrong settings the big lever plays one clunk, its handle returns to
            // identity and the elevator stays at the origin.
            Pull(_big);
            Near(Quaternion.identity, Handle(_big));
            Assert.Equal(1, Posted("Sfx/Clunk"));
            Near(Vector3.zero, _elevator.transform.position);

            // Lever 0 goes Up, then Middle, then Down over two pulls; lever 1 goes Down, then
            // Middle, then Up. That gives the required Down, Up.
            Pull(_levers[0]);
            Pull(_levers[0]);
            Pull(_levers[1]);
            Assert.Equal(Lever.Middle, _levers[1].CurrentSetting);
            Pull(_levers[1]);
            Assert.Equal(new[] { Lever.Down, Lever.Up }, new[] { _levers[0].CurrentSetting, _levers[1].CurrentSetting });
            Near(Quaternion.Euler(_big.LeverDownAngles), Handle(_levers[0]));

            // This time the big lever is clicked without the full wait, so the blocker can be
            // checked 0.3 seconds into the ride.
            Use(_big);
            Engine.Run(0.3f);
            Assert.True(_big.Blocker.activeSelf);
            Engine.Run(1f);
            Near(Up, _elevator.transform.position);
            // The player rides up as a child of the elevator, so its height passes 1.9 once the
            // elevator reaches y 2.
            Assert.True(Player.transform.position.y > 1.9f);
            Assert.False(_big.Blocker.activeSelf);
            // Clicking lever 1 while the elevator is up leaves it at Up.
            Pull(_levers[1]);
            Assert.Equal(Lever.Up, _levers[1].CurrentSetting);

            // The second big-lever pull sends the elevator back down; the extra 0.5 seconds gives
            // the descent 1.5 seconds in total.
            Pull(_big);
            Engine.Run(0.5f);
            Near(Vector3.zero, _elevator.transform.position);
            Near(Quaternion.Euler(_big.LeverDownAngles), Handle(_big));
            // Walking 3 units away leaves the trigger and the player is unparented.
            Walk(new Vector3(3f, 0f, 0f));
            Assert.Null(Player.transform.parent);

            // Destroying the elevator and the lever parent, then letting a frame pass, clears the
            // old rig before Elevator builds a new one with the same guids.
            Object.Destroy(_elevator);
            Object.Destroy(_levers[0].transform.parent.gameObject);
            Engine.Frame();
            Elevator();
            // The restored big lever shows its down angle and lever 1 shows Up, not the starting
            // values set in Elevator.
            Near(Quaternion.Euler(_big.LeverDownAngles), Handle(_big));
            Assert.Equal(Lever.Up, _levers[1].CurrentSetting);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheTypewriterOpensItsConversationAndRunsItsEvent()
        {
            // Registers the event the typewriter names.
            Events("Typey");
            WireInventoryScreen();
            // The typewriter is set to raise the Typey conversation event.
            var typey = Make<TypeyInteraction>(new Vector3(0f, 1.2f, 1f), t => t.TypeyConversationEvent = "Typey");
            Engine.Frame();
            Use(typey);
            Engine.Frame();
            // One click and one frame open the typewriter conversation screen under the UI root.
            Assert.True(GameObject.Find("/UI").GetComponent<GUIWindowHandler>().TypeyConversationScreen.gameObject.activeSelf);
            // The event has also run and the notebook is turned off while the conversation is up.
            Assert.True(Ran("Typey") && Cam.DisableNotebook);
        }

        [Fact]
        public void ClicksStokeTheMysticFireNoFasterThanItsCooldownAndItDiesDownFasterAfterEach()
        {
            // The dying-fire clip is 1 second long, so its playhead reads directly as a fraction
            // of the burn-down.
            var fire = Make<MysticFire>(new Vector3(0f, 0.6f, 1f), f =>
            {
                f.gameObject.AddComponent<Animation>().AddClip(new AnimationClip { length = 1f }, "DyingFire");
                f.SpawnParticlePrefab = Host.Scenes.Make("Sparks");
            }, 0.5f);
            var clip = fire.GetComponent<Animation>()["DyingFire"];
            Engine.Run(1f);
            // Untouched, the clip reaches 0.95 after one second of running.
            Assert.Equal(0.95f, clip.time, 3);

            // Two clicks in the same frame: the cooldown lets only the first through. The final
            // spark count of 2 after three clicks shows this.
            Use(fire);
            Use(fire);
            Engine.Frame();
            // One accepted stoke sets the playhead to 1 - 0.1475 = 0.8525.
            Assert.Equal(1f - 0.1475f, clip.time, 2);
            Engine.Run(1f);
            // After another second it has moved on by 0.025 to 0.8775, so the fire keeps dying
            // down.
            Assert.Equal(1f - (0.1475f - 0.025f), clip.time, 2);
            Use(fire);
            Engine.Run(1f);
            // The third click, a second later, is accepted. After one more second the playhead is
            // 1 - (0.1225 + 0.097 - 0.03) = 0.8105.
            Assert.Equal(1f - (0.1225f + 0.097f - 0.03f), clip.time, 2);
            // Each accepted click spawns one copy of the spark prefab, found by its "(Clone)"
            // name.
            Assert.Equal(2, System.Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name == "Sparks(Clone)").Length);
        }

        [Fact]
        public void TheSpeakingFireFadesInOnEnableAndThenFlickers()
        {
            // The starter is built inactive with its flames, light and wide light as children, so
            // the fade only starts when the test enables it.
            var starter = Make<SpeakyFireStarter>(new Vector3(3f, 0f, 3f), s =>
            {
                s.FireParticle = Child(s, "Flames");
                s.FireLight = Child(s, "Light", default, typeof(Light)).GetComponent<Light>();
                s.FireWideLight = Child(s, "WideLight", default, typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<SoftPointLight>();
                s.FireWideLight.PointLightMesh = new Mesh();
                s.FireWideLight.ProxyShader = Shader.Find("Hidden/PointLightProxy");
                // The wide light starts at zero intensity and fades toward its target of 1.
                s.FireWideLight.Intensity = 0f;
                s.TargetParticleScale = Vector3.one; s.TargetIntensity = 2f; s.TargetWideIntensity = 1f;
                s.gameObject.SetActive(false);
            }, 0);
            starter.gameObject.SetActive(true);
            Engine.Run(1f);
            // One second after enabling, the flame scale magnitude and light intensity are both
            // about 0.5, checked to one decimal.
            Assert.Equal(0.5f, starter.FireParticle.transform.localScale.magnitude, 1);
            Assert.Equal(0.5f, starter.FireLight.intensity, 1);
            Engine.Run(4f);
            // After five seconds in total the flames reach full scale exactly.
            Assert.Equal(Vector3.one, starter.FireParticle.transform.localScale);
            // The light intensities are checked as ranges around their targets of 2 and 1 because
            // the fire now flickers.
            Assert.InRange(starter.FireLight.intensity, 1.9f, 2.1f);
            Assert.InRange(starter.FireWideLight.Intensity, 0.9f, 1.1f);
        }

        [Fact]
        public void TheTriangleTotemIsUsedOnceAndClearsTheFog()
        {
            // The fog is a particle system 5 units away, out of the player's reach.
            var fog = Make<ParticleSystem>(new Vector3(5f, 0f, 0f), null, 0, 0);
            var totem = Make<TriangleTotem>(new Vector3(0f, 1.2f, 1f), t =>
            {
                t.Animation = t.gameObject.AddComponent<Animation>();
                // The totem's legacy clip lasts 3 seconds.
                t.Animation.clip = new AnimationClip { length = 3f, legacy = true };
                t.FogToRemove = new List<GameObject> { fog.gameObject };
            });
            Use(totem);
            // Using the totem starts its animation and stops the fog's particles at once, but the
            // fog object stays active.
            Assert.True(totem.Animation.isPlaying && !fog.isPlaying && fog.gameObject.activeSelf);
            Engine.Run(2.1f);
            // About 2.1 seconds in, the fog object is switched off.
            Assert.False(fog.gameObject.activeSelf);
            Engine.Run(1f);
            // After the clip has ended, a second use does not play the animation again.
            Use(totem);
            Assert.False(totem.Animation.isPlaying);
        }
    }
}
