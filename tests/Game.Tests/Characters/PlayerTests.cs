/*
 * Each test starts from the PlayerTest player in FPS at the origin. It checks PlayerCamera's
 * movement state and FPS sub-state, the rigidbody's velocity, the capsule's height, the lens field
 * of view, and the eye pitch and waist yaw. These values come from Rewired axes and buttons,
 * OptionsManager values, or manuscript nodes run through RunNode. Looking is split: pitch turns
 * the camera and yaw turns the Waist child. Save and load go through PlayerMovement's ISaveble,
 * with Engine.Reset and a fresh World between them.
 */
using Characters.Player;
using Director.Manuscript.Actions;
using Game.Options;
using Rewired;
using SaveGame;
using UnityEngine;
using Xunit;
using Fps = Characters.Player.MovementState.PlayerFPSMovement.FPSMovementState;
using State = Characters.Player.MovementState.PlayerMovementState.MovementState;

namespace Game.Tests.Characters
{
    // The player's start-up, state machine, moving, looking, input pause, teleport, save and carried objects.
    public class PlayerTests : PlayerTest
    {
        /// <summary>
        /// The Camera component on the eye, used for the field-of-view checks.
        /// </summary>
        Camera Lens => Eye.GetComponent<Camera>();

        [Fact]
        public void StartsInFpsAndAManuscriptNodeSwitchesItsState()
        {
            // PlayerMovement's _playerCamera is the very PlayerCamera.Instance the other tests
            // read.
            Assert.Same(Player.GetComponent<PlayerMovement>()._playerCamera, Cam);
            Assert.Equal(State.FPS, Cam.CurrentMovementState);
            Assert.Equal(1.8f, Cam.StandingHeight);
            Assert.True(Cam.IsGrounded);

            // Entering Cutscene through the node turns off both the capsule and gravity, and FPS
            // turns both back on.
            SetState(State.Cutscene);
            Assert.Equal(State.Cutscene, Cam.CurrentMovementState);
            Assert.False(Capsule.enabled);
            Assert.False(Body.useGravity);

            SetState(State.FPS);
            Assert.True(Capsule.enabled && Body.useGravity);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ARequestedStateStartsOnlyAtTheEndOfTheFrameWithItsParameter()
        {
            // SetMovementState only records NextMovementState. CurrentMovementState stays FPS
            // until a frame has run.
            Cam.SetMovementState(State.Cutscene, true);
            Assert.Equal(State.Cutscene, Cam.NextMovementState);
            Assert.Equal(State.FPS, Cam.CurrentMovementState);
            Engine.Frame();
            Assert.Equal(State.Cutscene, Cam.CurrentMovementState);
            // This differs from the node-driven Cutscene in the previous test, which turned the
            // capsule off.
            Assert.True(Capsule.enabled); // the boxed true kept collision on
        }

        [Fact]
        public void WalksSprintsAndCrouchesFromTheInput()
        {
            ReInput.SetAxis("Vertical", 1f);
            Run(1f);
            Assert.Equal(Fps.Running, Cam.CurrentState);
            // After 1 s of forward input the player is Running at 1.5 m/s along z and stays on the
            // floor.
            Assert.Equal(1.5f, Body.velocity.z, 1);
            Assert.Equal(0f, Player.transform.position.y, 2);

            ReInput.SetButton("Sprint", true);
            Run(1f);
            Assert.Equal(Fps.Sprinting, Cam.CurrentState);
            // Sprinting gives 2.8 m/s, a 70° field of view and a 1.7 m capsule, and tiredness
            // starts to build.
            Assert.Equal(2.8f, Body.velocity.z, 1);
            Assert.Equal(70f, Lens.fieldOfView, 1);
            Assert.Equal(1.7f, Capsule.height, 2);
            Assert.True(Cam.Tiredness > 0.4f);
            ReInput.SetButton("Sprint", false);

            ReInput.SetButton("Crouch", true);
            Run(1f);
            Assert.Equal(Fps.Crouching, Cam.CurrentState);
            Assert.Equal(0.8f, Body.velocity.z, 1);
            Assert.Equal(1f, Capsule.height, 2);
            // Worked number: 1 - 0.05 - 0.9 gives an eye local y of 0.05. The crouch also clears
            // tiredness and brings the field of view back to 60.
            Assert.Equal(1f - 0.05f - 0.9f, Eye.localPosition.y, 2);
            Assert.Equal(0f, Cam.Tiredness);
            Assert.Equal(60f, Lens.fieldOfView);
        }

        [Fact]
        public void JumpsAndComesDown()
        {
            PlayerRig.Press("Jump");
            PlayerRig.Press("Jump", false);
            Run(0.2f);
            // After 0.2 s the player is more than 0.3 m up and not grounded. After 1 s more they
            // are back on the floor and in Running.
            Assert.True(Player.transform.position.y > 0.3f);
            Assert.False(Cam.IsGrounded);
            Run(1f);
            Assert.True(Cam.IsGrounded);
            Assert.Equal(Fps.Running, Cam.CurrentState);
            Assert.InRange(Player.transform.position.y, 0f, 0.1f);

            // Once the mug is carried, Jump leaves the player within 0.1 m of the floor.
            PlayerRig.AimAndInteract(Mug().transform.position); // holding something, no jump
            Assert.True(Cam.HasPickupable);
            PlayerRig.Press("Jump");
            PlayerRig.Press("Jump", false);
            Run(0.2f);
            Assert.InRange(Player.transform.position.y, 0f, 0.1f);
        }

        [Fact]
        public void ZonesRestrictSprintAndForceCrouch()
        {
            // The corridor is a 4 × 2 × 4 trigger around the origin (z -2 to 2) that halves
            // movement and disables sprint. The tunnel trigger spans z 3 to 5.
            var restrict = Build("Corridor", Vector3.up, new Vector3(4f, 2f, 4f), true, 0, typeof(RestrictMovementZone)).GetComponent<RestrictMovementZone>();
            restrict.MovementMultiplier = 0.5f;
            restrict.DisableSprint = true;
            Build("Tunnel", new Vector3(0f, 1f, 4f), new Vector3(4f, 2f, 2f), true, 0, typeof(ForceCrouchZone));

            ReInput.SetAxis("Vertical", 1f);
            ReInput.SetButton("Sprint", true);
            Run(1f);
            Assert.Equal(Fps.Running, Cam.CurrentState);
            // Sprint is held but ignored: the state is Running, at 0.75 m/s, which is half of the
            // 1.5 m/s run speed.
            Assert.Equal(0.75f, Body.velocity.z, 1);
            Run(3f);
            // After 3 s more the player is inside the tunnel's z range and forced to crouch.
            Assert.InRange(Player.transform.position.z, 3f, 5f);
            Assert.Equal(Fps.Crouching, Cam.CurrentState);
        }

        [Fact]
        public void StaysCrouchedWhileACeilingBlocksStandingUp()
        {
            // The slab spans y 1.5 to 1.7. This is below the 1.8 m standing height but above the 1
            // m crouching capsule.
            Build("LowCeiling", new Vector3(0f, 1.6f, 0f), new Vector3(4f, 0.2f, 4f));
            ReInput.SetButton("Crouch", true);
            Run(1f);
            ReInput.SetButton("Crouch", false);
            // After Crouch is released, the player stays Crouching and the capsule stays under 1.1
            // m.
            Run(1f);
            Assert.Equal(Fps.Crouching, Cam.CurrentState);
            Assert.True(Capsule.height < 1.1f);
        }

        [Theory]
        [InlineData(1f, false)]
        [InlineData(2f, true)]
        public void MouseTurnsTheViewByTheOptionsSensitivityAndInvert(float sensitivity, bool invert)
        {
            OptionsManager.MouseSensitity.Value = sensitivity;
            OptionsManager.InvertMouse.Value = invert;
            ReInput.SetAxis("Mouse X", 0.5f);
            ReInput.SetAxis("Mouse Y", 0.1f);
            // Worked numbers: 0.5 axis × 160 °/s × 0.5 s gives 40° of yaw, and 0.1 × 160 × 0.5
            // gives 8° of pitch, each times the sensitivity. The extra frame with both axes at 0
            // stops any further turn.
            Run(0.5f);
            ReInput.SetAxis("Mouse X", 0f);
            ReInput.SetAxis("Mouse Y", 0f);
            Engine.Frame();
            // 160 degrees a second per unit of axis, times the sensitivity; pitch on the camera, yaw on the waist.
            Assert.Equal(40f * sensitivity, Waist.eulerAngles.y, 0);
            // Without invert, the pitch comes out negative. DeltaAngle turns the 0–360 local x
            // into that signed value.
            Assert.Equal(8f * sensitivity * (invert ? 1 : -1), Mathf.DeltaAngle(0f, Eye.localEulerAngles.x), 0);
        }

        [Fact]
        public void WithMouseSmoothingAFlickIsSpreadOverTheSmoothingTime()
        {
            // With 0.2 s of smoothing, a one-frame flick of 3 has not turned the waist by the end
            // of its own frame.
            OptionsManager.SmoothMouseOverTime.Value = 0.2f;
            ReInput.SetAxis("Mouse X", 3f);
            Engine.Frame();
            ReInput.SetAxis("Mouse X", 0f);
            Assert.Equal(0f, Waist.eulerAngles.y);
            Run(0.1f);
            var turned = Waist.eulerAngles.y;
            Assert.True(turned > 1f);
            // The waist keeps turning through the next 0.2 s, and after that it no longer moves.
            Run(0.2f);
            Assert.True(Waist.eulerAngles.y > turned);
            turned = Waist.eulerAngles.y;
            Run(0.2f);
            Assert.Equal(turned, Waist.eulerAngles.y);
        }

        [Fact]
        public void PitchStopsAt85Degrees()
        {
            // A held value of -5 for a second would pitch far past the stop, so the local x must
            // rest at 85.
            ReInput.SetAxis("Mouse Y", -5f);
            Run(1f);
            Assert.Equal(85f, Eye.localEulerAngles.x, 1);
        }

        [Fact]
        public void ControllerLookIsCubedAndTakesOverFromTheMouse()
        {
            // With a gamepad connected, the controller axis drives the look, even though Mouse X
            // is held at 1, which alone would give 160°.
            ReInput.ConnectJoystick("Gamepad");
            ReInput.SetAxis("Mouse X", 1f);
            ReInput.SetAxis("Controller X", 0.5f);
            Run(1f);
            // 0.5 cubed: an eighth of a full stick's 160 degrees a second, eased in over 8 frames.
            Assert.InRange(Waist.eulerAngles.y, 18f, 20f);
        }

        [Fact]
        public void PauseInputNodeHoldsMoveAndLookForItsTime()
        {
            var pause = Node<PauseInputNode>();
            pause.Seconds = 1f;
            // RunNode finishes the node first; the pause then holds move and look input for its 1
            // s.
            PlayerRig.RunNode(pause);
            ReInput.SetAxis("Vertical", 1f);
            ReInput.SetAxis("Mouse X", 1f);
            Run(0.8f);
            // For the first 0.8 s, neither the position nor the yaw changes.
            Assert.Equal(0f, Player.transform.position.z, 2);
            Assert.Equal(0f, Waist.eulerAngles.y, 2);
            Run(0.5f);
            // By 1.3 s the pause has ended, and the held axes move and turn the player.
            Assert.True(Player.transform.position.z > 0.1f);
            Assert.True(Waist.eulerAngles.y > 10f);
        }

        [Fact]
        public void TeleportNodeMovesThePlayerAndTurnsItsView()
        {
            // The spawn's rotation has a 10° pitch and a 90° yaw. Teleporting splits it: the yaw
            // goes to the waist and the pitch to the eye.
            Build("BedroomSpawn", new Vector3(5f, 0f, 7f)).transform.rotation = Quaternion.Euler(10f, 90f, 0f);
            var teleport = Node<TeleportPlayerNode>();
            teleport.DesitnationName = "BedroomSpawn";
            PlayerRig.RunNode(teleport);
            Assert.Equal(new Vector3(5f, 0f, 7f), Player.transform.position);
            Assert.Equal(90f, Waist.eulerAngles.y, 1);
            Assert.Equal(10f, Eye.localEulerAngles.x, 1);
        }

        [Fact]
        public void SaveAndLoadRestoreThePlayersPlaceAndView()
        {
            var saved = new SaveData();
            Player.transform.position = new Vector3(3f, 0f, -2f);
            // SetRotation gives a -20° pitch and a 45° yaw, and Save writes them and the position
            // into the SaveData.
            Player.SendMessage("SetRotation", Quaternion.Euler(-20f, 45f, 0f));
            ((ISaveble)Player.GetComponent<PlayerMovement>()).Save(saved);

            // Engine.Reset and a new World give a fresh player. Load followed by one frame
            // restores the saved place and view.
            Engine.Reset();
            var player = PlayerRig.World();
            ((ISaveble)player.GetComponent<PlayerMovement>()).Load(saved);
            Engine.Frame();
            Assert.Equal(new Vector3(3f, 0f, -2f), player.transform.position);
            Assert.Equal(45f, player.transform.Find("Waist").eulerAngles.y, 1);
            // The -20° pitch reads as 340 in local Euler x, so DeltaAngle turns it back into the
            // signed value.
            Assert.Equal(-20f, Mathf.DeltaAngle(0f, Eye.localEulerAngles.x), 1);
            ((ISaveble)player.GetComponent<PlayerMovement>()).Load(new SaveData()); // no keys: stays
            Assert.Equal(new Vector3(3f, 0f, -2f), player.transform.position);
        }

        static GameObject Mug()
        {
            // The mug is a 0.2 m rigid box 1 m ahead at a height of 1.2 m. Pickupable is added
            // after Build, so its sound events can be set on the live component.
            var mug = Build("Mug", new Vector3(0f, 1.2f, 1f), Vector3.one * 0.2f, false, 0, typeof(Rigidbody), typeof(Saveable));
            var pickupable = mug.AddComponent<Pickupable>();
            pickupable.OnPickupEvent = "";
            pickupable.PickupSoundEvent = pickupable.CollisionSoundEvent = new Sound.SoundEvent();
            return mug;
        }

        [Fact]
        public void ACarriedObjectTurnsWithTheMouseWhileBackIsHeldAndTheDropNodeDropsIt()
        {
            var mug = Mug();
            PlayerRig.AimAndInteract(mug.transform.position);
            Assert.True(Cam.HasPickupable);
            Run(0.5f);
            // After 0.5 s the mug hangs 0.5 m in front of the eye, within 1 cm.
            Assert.True(Vector3.Distance(Eye.position + Eye.forward * 0.5f, mug.transform.position) < 0.01f);

            // While Back is held, Mouse X turns the mug by more than 10° and leaves the waist yaw
            // at 0.
            PlayerRig.Press("Back");
            ReInput.SetAxis("Mouse X", 20f);
            var before = mug.transform.rotation;
            Run(0.5f);
            Assert.True(Cam.IsRotatingPickupable);
            Assert.True(Quaternion.Angle(before, mug.transform.rotation) > 10f);
            Assert.Equal(0f, Waist.eulerAngles.y, 2);
            // Releasing Back ends the rotate mode within a frame.
            PlayerRig.Press("Back", false);
            Engine.Frame();
            Assert.False(Cam.IsRotatingPickupable);

            // DropPickupablesNode releases the mug, and its rigidbody falls under gravity again.
            PlayerRig.RunNode(Node<DropPickupablesNode>());
            Assert.False(Cam.HasPickupable);
            Assert.True(mug.GetComponent<Rigidbody>().useGravity);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
