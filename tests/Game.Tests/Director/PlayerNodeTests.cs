// The nodes that act on the player, and the click that runs an event, in a new game started from the menu: the
// host's game scene with its player (Waist, Camera, flashlight, crosshair) and UI.
using Characters.Player;
using Characters.Player.MovementState;
using Director;
using Director.Manuscript;
using Director.Manuscript.Actions;
using Fabric;
using Host;
using Sound;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Director
{
    /// <summary>
    /// Each test starts a new game through the front end with its own chapter and adds its own
    /// objects. It then runs events, moves time with Run and reads the player, the PlayerCamera and
    /// the story flags.
    /// </summary>
    public class PlayerNodeTests : StoryTest
    {
        /// <summary>A new game from the menu with this chapter (the host's game scene and player), then these objects.</summary>
        static void NewGame(ManuscriptData chapter, System.Action build)
        {
            // The test objects are built only after the game scene and player exist. The frame
            // that follows lets them start.
            FrontEnd.FrontEndTest.NewGame(chapter);
            Engine.Build(build);
            Engine.Frame();
        }

        [Fact]
        public void PlayerNodesTeleportPlaceAndControlThePlayer()
        {
            // Teleports to /Spot at (5, 0, 5). Teleported is still unset at 0.1 s and set by 0.3
            // s, and the player ends within 0.01 of the spot.
            var teleport = Node<TeleportPlayerNode>(n => n.DesitnationName = "/Spot");
            // Walks to /Mark with SetCutsceneState. The movement state is Cutscene during the walk
            // and FPS once Placed is set, and the Waist's yaw ends at Mark's 90 degrees.
            var place = Node<SetPlayerTransformNode>(n => { n.TargetName = "/Mark"; n.MovementSpeed = 10; n.RotationSpeed = 720; n.SetCutsceneState = true; });
            var stray = Node<SetPlayerTransformNode>(n => { n.TargetName = "/Nowhere"; n.MovementSpeed = 10; });
            // Every Control node runs in one frame. PauseInput lasts 0.5 s, so the 0.6 s run
            // afterwards must release it.
            var chapter = Scenes.Chapter("Chapter1")
                .Connect(On("Jump"), teleport).Connect(teleport, SetFlag("Teleported"))
                .Connect(On("Walk"), place).Connect(place, SetFlag("Placed"), 1)
                .Connect(On("Stray"), stray).Connect(stray, SetFlag("Strayed"), 1)
                .Connect(On("Control"), Node<PauseInputNode>(n => n.Seconds = 0.5f))
                .Connect(On("Control"), Node<ShowCrosshairNode>(n => n.Hide = true))
                .Connect(On("Control"), Node<EnableFlashlight>(n => n.Enabled = true))
                .Connect(On("Control"), Node<SetEnableNotebookNode>(n => n.Enable = true))
                .Connect(On("Control"), Node<DropPickupablesNode>())
                .Connect(On("Control"), Node<SoundEventNode>(n => n.SoundEvent = new SoundEvent { EventName = "Sfx/Thunder" }))
                .Connect(On("Lantern"), Node<ChangeLanternNode>(n => n.ChangeTo = ChangeLanternMode.Pickup))
                .Connect(On("Drop"), Node<ChangeLanternNode>(n => n.ChangeTo = ChangeLanternMode.Drop))
                .Connect(On("Cut"), Node<SetPlayerMovementStateNode>(n => n.MovementState = PlayerMovementState.MovementState.Cutscene));
            GameObject box = null;
            NewGame(chapter, () =>
            {
                Scenes.Make("Spot").transform.position = new Vector3(5, 0, 5);
                var mark = Scenes.Make("Mark");
                mark.transform.position = new Vector3(1, 0, 0);
                mark.transform.rotation = Quaternion.Euler(0, 90, 0);
                // The lantern is its own ParentObject, with a flame light and a mesh renderer as
                // children.
                var lantern = Scenes.Make("Lantern").AddComponent<MireVia.PickupableCandle>();
                lantern.ParentObject = lantern.gameObject;
                lantern.FlameOld = Scenes.Make("Flame", lantern.transform, typeof(Light)).GetComponent<Light>();
                lantern.Renderer = Scenes.Make("Mesh", lantern.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
                // The box is handed to the camera as the held item below. DropPickupablesNode must
                // clear HasPickupable and turn on the box's gravity.
                box = Scenes.Make("Box", null, typeof(Rigidbody));
                box.AddComponent<Pickupable>();
            });
            var player = GameObject.Find("/Player");
            var camera = PlayerCamera.Instance;

            Manuscriptor.RunEvent("Jump");
            Run(0.1f);
            Assert.False(Manuscriptor.GetFlag("Teleported"));
            Run(0.2f);
            Assert.True(Manuscriptor.GetFlag("Teleported"));
            Assert.True(Vector3.Distance(new Vector3(5, 0, 5), player.transform.position) < 0.01f);

            Manuscriptor.RunEvent("Walk");
            Run(0.1f);
            Assert.Equal(PlayerMovementState.MovementState.Cutscene, camera.CurrentMovementState);
            Run(1f);
            Assert.True(Manuscriptor.GetFlag("Placed"));
            Assert.True(Vector2.Distance(new Vector2(1, 0), new Vector2(player.transform.position.x, player.transform.position.z)) <= 0.1f);
            // The Waist's yaw matches Mark's 90 degrees to zero decimal places.
            Assert.Equal(90, GameObject.Find("Waist").transform.eulerAngles.y, 0);
            Assert.Equal(PlayerMovementState.MovementState.FPS, camera.CurrentMovementState);

            // A target missing from the scene leaves the player in place and the node finishes.
            Manuscriptor.RunEvent("Stray");
            Run(0.2f);
            Assert.True(Manuscriptor.GetFlag("Strayed"));
            Assert.True(Vector2.Distance(new Vector2(1, 0), new Vector2(player.transform.position.x, player.transform.position.z)) <= 0.1f);

            // Set before Control, so the asserts show that the nodes changed these values.
            camera.DisableNotebook = camera.HasPickupable = true;
            camera.Pickupable = box.GetComponent<Pickupable>();
            Manuscriptor.RunEvent("Control");
            Engine.Frame();
            Assert.True(camera.PauseInput);
            Assert.True(PlayerCrosshair.HideCrosshair);
            Assert.True(player.GetComponentInChildren<FlashLight>().EnableFlashlight);
            Assert.False(camera.DisableNotebook);
            Assert.False(camera.HasPickupable);
            Assert.True(box.GetComponent<Rigidbody>().useGravity);
            // The thunder sound plays on the camera's object.
            Assert.Contains(EventManager.Instance.Playing, p => p.Name == "Sfx/Thunder" && p.GameObject == camera.Camera);
            Run(0.6f);
            Assert.False(camera.PauseInput);

            Manuscriptor.RunEvent("Lantern");
            Run(0.1f);
            Assert.True(camera.HasPickupableCandle);
            // Once dropped, the lantern keeps its place when the player moves 3 units along x, so
            // it is no longer carried.
            var held = GameObject.Find("/Lantern").transform;
            Manuscriptor.RunEvent("Drop");
            Run(0.1f);
            var left = held.position;
            player.transform.position += new Vector3(3, 0, 0);
            Run(0.1f);
            Assert.Equal(left, held.position);

            Manuscriptor.RunEvent("Cut");
            Run(0.1f);
            Assert.Equal(PlayerMovementState.MovementState.Cutscene, camera.CurrentMovementState);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>The player aims at an object that runs an event on click and presses Interact with an empty hand;
        /// set to trigger once, a second click does nothing.</summary>
        [Fact]
        public void ClickingAnObjectWithAnEmptyHandRunsItsEvent()
        {
            // RunOnce with flag Rung and a RingCount flag share the Ring entry. RingCount shows
            // the click ran the event.
            var chapter = Scenes.Chapter("Chapter1").Connect(On("Ring"), Node<RunOnce>(n => n.Flag = "Rung")).Connect(On("Ring"), SetFlag("RingCount"));
            ManuscriptEventOnMouseClicked bell = null;
            NewGame(chapter, () =>
            {
                var target = Scenes.Make("Bell", null, typeof(BoxCollider));
                target.layer = 8;
                // The target is placed one unit along the world forward axis from Camera, on layer
                // 8.
                target.transform.position = GameObject.Find("Camera").transform.position + Vector3.forward;
                bell = target.AddComponent<ManuscriptEventOnMouseClicked>();
                bell.TriggerEvent = "Ring";
                bell.TriggerOnce = true;
            });
            // Interactable with a null argument before the click, and no longer after it because
            // TriggerOnce is set.
            Assert.True(bell.CanInteract(null));
            // Interact is held for one frame and released on the next.
            Rewired.ReInput.SetButton("Interact", true);
            Engine.Frame();
            Rewired.ReInput.SetButton("Interact", false);
            Engine.Frame();
            Assert.True(Manuscriptor.GetFlag("RingCount"));
            Assert.False(bell.CanInteract(null));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
