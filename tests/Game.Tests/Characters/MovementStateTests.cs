/*
 * Each test builds the scene pieces that one special movement state needs with PlayerTest's Build,
 * enters the state the way play enters it (a trigger volume, Interact on an object, a manuscript
 * node through SetState or RunNode, or a key), then holds Rewired axes and buttons, runs simulated
 * time and checks PlayerCamera's state, the player's transform, capsule and rigidbody, and the
 * sound events in Fabric's EventManager. Every test starts from the fresh player that PlayerTest's
 * constructor places at the origin with a waist yaw of 0, so positions and angles below are read
 * from there. Several tests then leave the state and check that the FPS settings come back.
 */
using System.Linq;
using System.Reflection;
using Characters.Player;
using Director.Manuscript.Actions;
using Fabric;
using Game.CampFire;
using Game.House;
using Game.Well;
using Rewired;
using UnityEngine;
using Xunit;
using State = Characters.Player.MovementState.PlayerMovementState.MovementState;

namespace Game.Tests.Characters
{
    // The special movement states, each started the way the game starts it.
    public class MovementStateTests : PlayerTest
    {
        /// <summary>
        /// Counts PlaySound posts with exactly this event name among everything EventManager
        /// recorded during the test, whatever object posted them. The step tests only assert lower
        /// bounds on the count.
        /// </summary>
        static int Posted(string name) => EventManager.Instance.Posted.Count(e => e.EventName == name && e.EventAction == EventAction.PlaySound);

        // A fallen tree to walk over: the trigger at its foot (its right axis along the trunk) and the trunk that shakes.
        static void Tree()
        {
            // The trunk has no collider because no box size is passed. It is later found by its
            // name, and its 0.5 s TreeShaking clip is what IsPlaying checks.
            Build("TreeWalkOver", Vector3.zero, null, false, 0, typeof(Animation)).GetComponent<Animation>().AddClip(new AnimationClip { length = 0.5f }, "TreeShaking");
            // The box is centred 1 m up and is 2 m tall, so it spans y 0 to 2 around the origin.
            // The player is therefore already inside the trigger when the first frame runs.
            var trigger = Build("BalanceTrigger", Vector3.up, new Vector3(10f, 2f, 1f), true, 0, typeof(PlayerBalanceTrigger));
            // Turning -90° about y points the trigger's local right axis, and with it the 10 m
            // length, along world +z. That is why the test expects LimitForward to be
            // Vector3.forward and the walk to advance along z.
            trigger.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
        }

        [Fact]
        public void TheBalanceTriggerPutsThePlayerOnTheTreeWhichStepsAlongItAndBreaks()
        {
            Tree();
            // After 0.7 s inside the trigger the player is Balancing, and the rotater limits the
            // view around the trunk axis, within 0.01°.
            Run(0.7f);
            Assert.Equal(State.Balancing, Cam.CurrentMovementState);
            Assert.True(Cam.Rotater.Limit);
            Assert.True(Vector3.Angle(Vector3.forward, Cam.Rotater.LimitForward) < 0.01f);

            // Both axes are held. The x position staying at 0 to three places shows that sideways
            // input does not take the player off the trunk line, while forward input moves them
            // along it.
            ReInput.SetAxis("Vertical", 1f);
            ReInput.SetAxis("Horizontal", 1f);
            Run(2f);
            Assert.True(Player.transform.position.z > 0.3f);
            Assert.Equal(0f, Player.transform.position.x, 3);
            Assert.True(Posted("Player/TreeStep") >= 2);
            Assert.True(GameObject.Find("TreeWalkOver").GetComponent<Animation>().IsPlaying("TreeShaking"));

            // RunNode runs the SendMessageNode the way the story runner does, so BreakTree reaches
            // the object at "/Player" through the game's own message path.
            var breakTree = Node<SendMessageNode>();
            breakTree.SendMessageNodes.Add(new SendMessageInfo { ObjectName = "/Player", Method = "BreakTree" });
            PlayerRig.RunNode(breakTree);
            // The z snapshot makes each of the next two windows measure only the movement that
            // happens after the break.
            var z = Player.transform.position.z;
            Run(0.7f);
            Assert.InRange(Player.transform.position.z - z, 0f, 0.1f); // only the last push dies down
            z = Player.transform.position.z;
            // Vertical is still held, so after the break plays out, 1.5 s must again carry the
            // player more than 0.3 m along the trunk.
            Run(1.5f);
            Assert.True(Player.transform.position.z > z + 0.3f);
            // No exception may have been collected by Engine anywhere in the balance, step or
            // break sequence.
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AfterTheConeEasesTheViewBackTheMouseStillTurnsIt()
        {
            // Before the player steps into the tree trigger, the view is aimed 70° to the right of
            // the trunk axis and 10° upward (a negative Euler x in Unity).
            PlayerRig.AimAt(Eye.position + Quaternion.Euler(-10f, 70f, 0f) * Vector3.forward);
            Tree();
            Run(1.5f);
            Assert.Equal(State.Balancing, Cam.CurrentMovementState);
            // After 1.5 s in Balancing, the view must be pulled back to within 60° of +z, so the
            // 70° start lies outside the allowed cone.
            Assert.True(Vector3.Angle(Cam.Rotater.Forward, Vector3.forward) < 60f);

            var yaw = Waist.eulerAngles.y;
            // A Mouse X of -0.2 turns left. DeltaAngle(current, old) returns old minus current, so
            // a value above 5 means the waist yaw dropped by more than 5°.
            ReInput.SetAxis("Mouse X", -0.2f);
            Run(0.5f);
            Assert.True(Mathf.DeltaAngle(Waist.eulerAngles.y, yaw) > 5f);
            // Euler angles come back in the range 0–360, so the -10° upward pitch reads about 350.
            // Any value over 300 is still above the horizon.
            Assert.True(Eye.localEulerAngles.x > 300f); // still looking up, not snapped down
        }

        [Fact]
        public void TheCrawlNodeLowersThePlayerWhoThenCrawlsOnlyForward()
        {
            // SetState runs SetPlayerMovementStateNode through RunNode with Crawl and no parent
            // transform.
            SetState(State.Crawl);
            Run(0.5f);
            Assert.Equal(State.Crawl, Cam.CurrentMovementState);
            Assert.Equal(0.5f, Capsule.height, 2);
            Assert.Equal(20f, Cam.CurrentForwardRotation, 1);

            // Half a second of backward input leaves z at 0 to two places.
            ReInput.SetAxis("Vertical", -1f);
            Run(0.5f);
            Assert.Equal(0f, Player.transform.position.z, 2);

            ReInput.SetAxis("Vertical", 1f);
            Run(2f);
            Assert.True(Player.transform.position.z > 0.3f);
            Assert.True(Posted("Player/CrawlStep") >= 2);

            // Vertical is released before the switch so that FPS has nothing to walk with. After 2
            // s the capsule is back at 1.8 m (the standing height PlayerTests asserts), the
            // forward rotation is 0 and the rotater limit is off.
            ReInput.SetAxis("Vertical", 0f);
            SetState(State.FPS);
            Run(2f);
            Assert.Equal(1.8f, Capsule.height, 2);
            Assert.Equal(0f, Cam.CurrentForwardRotation);
            Assert.False(Cam.Rotater.Limit);
        }

        [Fact]
        public void UsingALadderClimbsItWithStepsAndLeavingItsVolumeEndsTheClimb()
        {
            // The ladder volume is a 1.2 × 4 × 1 trigger centred 2 m up and 0.8 m ahead, so it
            // spans y 0 to 4. This span is what the climb later leaves.
            var ladder = Build("Ladder", new Vector3(0f, 2f, 0.8f), new Vector3(1.2f, 4f, 1f), true, 8, typeof(Ladder));
            ladder.transform.rotation = Quaternion.Euler(0f, -90f, 0f); // its right axis faces the wall
            // Worked number: the ladder's right axis points along +z, so a distance of 0.5 places
            // the player at 0.8 - 0.5 = 0.3 on z. The assertion after the Interact checks exactly
            // this.
            ladder.GetComponent<Ladder>().DistanceToLadder = 0.5f;

            // The aim point is half a metre below the ladder's centre, at (0, 1.5, 0.8).
            PlayerRig.AimAndInteract(ladder.transform.position + Vector3.down * 0.5f);
            Run(1f);
            Assert.Equal(State.Ladder, Cam.CurrentMovementState);
            Assert.False(Body.useGravity);
            Assert.Equal(0.3f, Player.transform.position.z, 2);

            ReInput.SetAxis("Vertical", 1f);
            Run(1f);
            // One second of up input reaches y ≈ 2 (one decimal), and at least four
            // Player/LadderWood steps are posted on the way.
            Assert.Equal(2f, Player.transform.position.y, 1);
            Assert.True(Posted("Player/LadderWood") >= 4);

            // The input is still held, so 3 s more carry the player past the volume's 4 m top.
            // Leaving the trigger returns FPS and turns gravity back on.
            Run(3f);
            Assert.Equal(State.FPS, Cam.CurrentMovementState);
            Assert.True(Body.useGravity);
        }

        [Fact]
        public void TheCannonTakesThePlayerToItsHandleAndBackLowersThemAgain()
        {
            // The cannon turns on its mount; the player stands at the handle to aim it.
            var mount = Build("Cannon", new Vector3(0f, 1f, 2f)).transform;
            // The loader at (0, 1, 1.2) is the interactable object carrying the CannonShooter. Its
            // Stand transform at (0, 0, 0.5) is where the player is placed to shoot.
            var shooter = Build("CannonLoader", new Vector3(0f, 1f, 1.2f), Vector3.one, false, 8, typeof(CannonShooter)).GetComponent<CannonShooter>();
            shooter.StandTransform = Build("Stand", new Vector3(0f, 0f, 0.5f)).transform;
            // The handle and the loader both become children of the mount. The sideways turn is
            // therefore read as the loader's parent's local yaw.
            Build("SteeringHandle", new Vector3(0f, 1.35f, 1f)).transform.parent = mount;
            shooter.transform.parent = mount;
            PlayerRig.AimAndInteract(shooter.transform.position);
            Run(2f);
            Assert.Equal(State.Shoot, Cam.CurrentMovementState);
            Assert.True(shooter.InShootMode);
            // The player stands at the stand's height, y ≈ 0, while shoot mode is on.
            Assert.Equal(0f, Player.transform.position.y, 1);

            // A Mouse X of 30 held for a second would turn far past the mount's range. The axis is
            // set back to 0 afterwards so that it does not act after the return to FPS.
            ReInput.SetAxis("Mouse X", 30f);
            Run(1f);
            Assert.Equal(40f, shooter.transform.parent.localEulerAngles.y, 1); // clamped at MaxRotationSidewaysAngle
            ReInput.SetAxis("Mouse X", 0f);

            // Back leaves shoot mode. FPS resumes with the capsule collider enabled.
            PlayerRig.Press("Back");
            Run(1f);
            Assert.Equal(State.FPS, Cam.CurrentMovementState);
            Assert.False(shooter.InShootMode);
            Assert.True(Capsule.enabled);
        }

        // A drawer to look into: using it moves the player to its view point (Investigate, a puzzle close-up view).
        static InvestigatePoint Drawer(Vector3 at, Vector3 viewPoint, Quaternion viewRotation)
        {
            // The drawer is a solid 0.3 m box on layer 8 carrying InvestigatePoint. The returned
            // component lets tests reach both its GameObject and its view transform.
            var drawer = Build("Drawer", at, Vector3.one * 0.3f, false, 8, typeof(InvestigatePoint));
            var point = drawer.GetComponent<InvestigatePoint>();
            point.InvestigateEvent = "";
            // The DrawerView transform supplies the position and rotation that the player glides
            // to.
            point.PlayerTransform = Build("DrawerView", viewPoint).transform;
            point.PlayerTransform.rotation = viewRotation;
            return point;
        }

        [Fact]
        public void APuzzleViewGlidesInFreesTheCursorPassesClicksOnAndBackGlidesOut()
        {
            // The view point is 0.4 m ahead at floor level and pitched 40° down.
            var drawer = Drawer(new Vector3(0f, 1f, 1.2f), new Vector3(0f, 0f, 0.4f), Quaternion.Euler(40f, 0f, 0f));
            // Worked number: taking the eye 1.75 m above the view point, as the formula does, y =
            // 1.15 and z = 0.4 + 0.6 / tan 40° ≈ 1.115. This puts the flashlight on the 40° sight
            // line, 0.6 m lower than the eye.
            var at = new Vector3(0f, 1.75f - 0.6f, 0.4f + 0.6f / Mathf.Tan(40f * Mathf.Deg2Rad)); // 0.6 m below the view's line
            var flashlight = Build("FlashlightInDrawer", at, Vector3.one * 0.1f, false, 8, typeof(PickupableFlashlight));
            // ParentObject is the flashlight itself, so picking it up deactivates this very
            // object, which is what the later assertion checks.
            flashlight.GetComponent<PickupableFlashlight>().ParentObject = flashlight;

            // Interact's two frames are enough to switch state: the drawer is hidden, the body
            // turns kinematic, and the cursor is freed with the puzzle cursor shown.
            PlayerRig.AimAndInteract(drawer.transform.position);
            Assert.Equal(State.Investigate, Cam.CurrentMovementState);
            Assert.False(drawer.gameObject.activeSelf);
            Assert.True(Body.isKinematic);
            Assert.True(Cam.Crosshair.CanMoveMouseFreely && Cam.Crosshair.ShowPuzzleCursor);
            Run(0.1f);
            // After 0.1 s the player is only partway along the 0 → 0.4 glide, so the move is eased
            // rather than a jump.
            Assert.True(Player.transform.position.z is > 0.05f and < 0.35f);
            Run(1f);
            // The glide ends at the view point within a millimetre, with the eye at the view's 40°
            // pitch.
            Assert.Equal(0.4f, Player.transform.position.z, 3);
            Assert.Equal(40f, Eye.eulerAngles.x, 1);

            // In this view, Interact picks up the flashlight that lies on the sight line.
            PlayerRig.Interact();
            Assert.False(flashlight.activeSelf);

            // Back is pressed and released, but the state stays Investigate while the player
            // glides out.
            PlayerRig.Press("Back");
            PlayerRig.Press("Back", false);
            Assert.Equal(State.Investigate, Cam.CurrentMovementState);
            Run(1f);
            // One second later FPS is back at the origin. The drawer is shown again, the body is
            // no longer kinematic and the cursor is locked again.
            Assert.Equal(State.FPS, Cam.CurrentMovementState);
            Assert.Equal(0f, Player.transform.position.z, 3);
            Assert.True(drawer.gameObject.activeSelf);
            Assert.False(Body.isKinematic);
            Assert.False(Cam.Crosshair.CanMoveMouseFreely);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void LeavingAPuzzleViewTurnsTheViewBackBeforeFpsResumes()
        {
            // The view point is where the player stands, turned a quarter to the right.
            var drawer = Drawer(new Vector3(0f, 1.75f, 1.2f), Vector3.zero, Quaternion.Euler(0f, 90f, 0f));
            PlayerRig.AimAndInteract(drawer.transform.position);
            Run(1f);
            // The view point has a yaw of 90°, and after 1 s in the view the waist has taken it.
            Assert.Equal(90f, Waist.eulerAngles.y, 1);

            PlayerRig.Press("Back");
            PlayerRig.Press("Back", false);
            // One frame after Back, the state is still Investigate and the yaw lies between 10°
            // and 85°: the turn back has begun but has not finished.
            Engine.Frame();
            Assert.Equal(State.Investigate, Cam.CurrentMovementState);
            Assert.InRange(Waist.eulerAngles.y, 10f, 85f);
            Run(0.5f);
            Assert.Equal(State.FPS, Cam.CurrentMovementState);
            // DeltaAngle folds a yaw of 360 into 0, so the check holds on whichever side the turn
            // ends.
            Assert.Equal(0f, Mathf.DeltaAngle(0f, Waist.eulerAngles.y), 1);
        }

        [Fact]
        public void TheFollowNodeHandsTheCameraToAnObjectAndFpsTakesItBack()
        {
            // The cutscene camera stands at (4, 3, 2) with a 30° pitch and a 200° yaw, far from
            // the player's own eye.
            var rig = Build("CutsceneCamera", new Vector3(4f, 3f, 2f));
            rig.transform.rotation = Quaternion.Euler(30f, 200f, 0f);
            // The second argument becomes the node's ParentTransform, the name of the object the
            // camera follows.
            SetState(State.Follow, "CutsceneCamera");
            Engine.Frame();
            // One frame later the eye sits exactly on the rig, matches its rotation within 0.1°,
            // and the aim icon is hidden.
            Assert.Equal(rig.transform.position, Eye.position);
            Assert.True(Quaternion.Angle(rig.transform.rotation, Eye.rotation) < 0.1f);
            Assert.False(Cam.Crosshair.AimIcon.activeSelf);

            // Right after the node's own frames, FPS has reset the eye to its local rest pose.
            SetState(State.FPS);
            Assert.Equal(new Vector3(0f, 0.85f, 0f), Eye.localPosition);
            Assert.Equal(Quaternion.identity, Eye.localRotation);
        }

        [Fact]
        public void InTheMenuStateInputMovesNothing()
        {
            // Move and look axes are both held for a full second. The player must stay within 1 cm
            // of the origin with a yaw of exactly 0.
            SetState(State.InMenu);
            ReInput.SetAxis("Vertical", 1f);
            ReInput.SetAxis("Mouse X", 1f);
            Run(1f);
            Assert.Equal(State.InMenu, Cam.CurrentMovementState);
            Assert.True(Player.transform.position.magnitude < 0.01f);
            Assert.Equal(0f, Waist.eulerAngles.y);
        }

        /// <summary>
        /// Sets Build.Developer's private static _hasFetchedCommandLine to true and _hasCommandLine
        /// to dev through reflection. Because the fields are static, the values outlast the test,
        /// which is why the F11 test restores false in finally.
        /// </summary>
        static void LaunchedWithDev(bool dev)
        {
            var developer = typeof(Build.Developer);
            developer.GetField("_hasFetchedCommandLine", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            developer.GetField("_hasCommandLine", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, dev);
        }

        /// <summary>
        /// Holds the key for one frame and releases it without running another frame. Callers run
        /// that frame themselves.
        /// </summary>
        static void PressKey(KeyCode key)
        {
            Input.SetKey(key, true);
            Engine.Frame();
            Input.SetKey(key, false);
        }

        [Fact]
        public void F11GivesDevelopersAFreeCameraThatUsesThingsFromAfar()
        {
            // Without the developer flag, F11 leaves the player in FPS.
            LaunchedWithDev(false);
            PressKey(KeyCode.F11);
            Engine.Frame();
            Assert.Equal(State.FPS, Cam.CurrentMovementState);

            // The flashlight is 30 m ahead at eye height. The wall is a plain box on layer 8 with
            // no interactable component.
            var far = Build("FarFlashlight", new Vector3(0f, 1.75f, 30f), Vector3.one, false, 8, typeof(PickupableFlashlight));
            far.GetComponent<PickupableFlashlight>().ParentObject = far;
            var wall = Build("PlainWall", new Vector3(3f, 1.75f, 10f), Vector3.one, false, 8);
            // The finally block resets the static flag even when an assertion fails, so later
            // tests do not start as a developer.
            try
            {
                LaunchedWithDev(true);
                PressKey(KeyCode.F11);
                Engine.Frame();
                Assert.Equal(State.Screenshot, Cam.CurrentMovementState);
                // Forward input moves the eye itself more than 0.3 m along its local z, while the
                // player's body stays within 1 cm of the origin.
                ReInput.SetAxis("Vertical", 1f);
                Run(0.5f);
                ReInput.SetAxis("Vertical", 0f);
                Assert.True(Eye.localPosition.z > 0.3f);
                Assert.True(Player.transform.position.magnitude < 0.01f);

                // Interact reaches the flashlight 30 m away.
                PlayerRig.Interact();
                Assert.False(far.activeSelf);
                // Interacting with a box that has no interactable component must not record any
                // exception.
                PlayerRig.AimAt(wall.transform.position);
                PlayerRig.Interact();
                Assert.Empty(Engine.Exceptions);

                // A second F11 returns to FPS and puts the eye back at its local rest position.
                PressKey(KeyCode.F11);
                Engine.Frame();
                Assert.Equal(State.FPS, Cam.CurrentMovementState);
                Assert.Equal(new Vector3(0f, 0.85f, 0f), Eye.localPosition);
            }
            finally { LaunchedWithDev(false); }
        }
    }
}
