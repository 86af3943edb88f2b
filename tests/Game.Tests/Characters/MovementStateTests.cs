using System.Linq;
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
    public class MovementStateTests : EngineTest
    {
        readonly GameObject _player;
        public MovementStateTests() => _player = PlayerRig.World();

        static PlayerCamera Cam => PlayerCamera.Instance;
        Rigidbody Body => _player.GetComponent<Rigidbody>();
        CapsuleCollider Capsule => _player.GetComponent<CapsuleCollider>();
        Transform Waist => _player.transform.Find("Waist");
        static int Posted(string name) => EventManager.Instance.Posted.Count(e => e.EventName == name && e.EventAction == EventAction.PlaySound);

        static GameObject Build(string name, Vector3 at, params System.Type[] components)
        {
            GameObject g = null;
            Engine.Build(() =>
            {
                g = Host.Scenes.Make(name, null, components);
                g.transform.position = at;
            });
            return g;
        }

        static T Node<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();

        // A fallen tree to walk over: the trigger at its foot (its right axis along the trunk) and the trunk that shakes.
        GameObject Tree()
        {
            GameObject trigger = null;
            Engine.Build(() =>
            {
                var trunk = Host.Scenes.Make("TreeWalkOver", null, typeof(Animation));
                trunk.GetComponent<Animation>().AddClip(new AnimationClip { length = 0.5f }, "TreeShaking");
                trigger = Host.Scenes.Make("BalanceTrigger", null, typeof(BoxCollider), typeof(PlayerBalanceTrigger));
                trigger.transform.SetPositionAndRotation(new Vector3(0f, 1f, 0f), Quaternion.Euler(0f, -90f, 0f));
                var box = trigger.GetComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(10f, 2f, 1f);
            });
            return trigger;
        }

        [Fact]
        public void TheBalanceTriggerPutsThePlayerOnTheTreeWhichStepsAlongItAndBreaks()
        {
            Tree();
            Run(0.7f);
            Assert.Equal(State.Balancing, Cam.CurrentMovementState);
            Assert.True(Cam.Rotater.Limit);
            Assert.True(Vector3.Angle(Vector3.forward, Cam.Rotater.LimitForward) < 0.01f);

            ReInput.SetAxis("Vertical", 1f);
            ReInput.SetAxis("Horizontal", 1f);
            Run(2f);
            Assert.True(_player.transform.position.z > 0.3f);
            Assert.Equal(0f, _player.transform.position.x, 3);
            Assert.True(Posted("Player/TreeStep") >= 2);
            Assert.True(GameObject.Find("TreeWalkOver").GetComponent<Animation>().IsPlaying("TreeShaking"));

            var breakTree = Node<SendMessageNode>();
            breakTree.SendMessageNodes.Add(new SendMessageInfo { ObjectName = "/Player", Method = "BreakTree" });
            PlayerRig.RunNode(breakTree);
            var z = _player.transform.position.z;
            Run(0.7f);
            Assert.InRange(_player.transform.position.z - z, 0f, 0.1f); // only the last push dies down
            z = _player.transform.position.z;
            Run(1.5f);
            Assert.True(_player.transform.position.z > z + 0.3f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AfterTheConeEasesTheViewBackTheMouseStillTurnsIt()
        {
            PlayerRig.AimAt(PlayerRig.Eye.position + Quaternion.Euler(-10f, 70f, 0f) * Vector3.forward);
            Tree();
            Run(1.5f);
            Assert.Equal(State.Balancing, Cam.CurrentMovementState);
            Assert.True(Vector3.Angle(Cam.Rotater.Forward, Vector3.forward) < 60f);

            var yaw = Waist.eulerAngles.y;
            ReInput.SetAxis("Mouse X", -0.2f);
            Run(0.5f);
            Assert.True(Mathf.DeltaAngle(Waist.eulerAngles.y, yaw) > 5f);
            Assert.True(PlayerRig.Eye.localEulerAngles.x > 300f); // still looking up, not snapped down
        }

        [Fact]
        public void TheCrawlNodeLowersThePlayerWhoThenCrawlsOnlyForward()
        {
            var crawl = Node<SetPlayerMovementStateNode>();
            crawl.MovementState = State.Crawl;
            PlayerRig.RunNode(crawl);
            Run(0.5f);
            Assert.Equal(State.Crawl, Cam.CurrentMovementState);
            Assert.Equal(0.5f, Capsule.height, 2);
            Assert.Equal(20f, Cam.CurrentForwardRotation, 1);

            ReInput.SetAxis("Vertical", -1f);
            Run(0.5f);
            Assert.Equal(0f, _player.transform.position.z, 2);

            ReInput.SetAxis("Vertical", 1f);
            Run(2f);
            Assert.True(_player.transform.position.z > 0.3f);
            Assert.True(Posted("Player/CrawlStep") >= 2);

            ReInput.SetAxis("Vertical", 0f);
            var fps = Node<SetPlayerMovementStateNode>();
            fps.MovementState = State.FPS;
            PlayerRig.RunNode(fps);
            Run(2f);
            Assert.Equal(1.8f, Capsule.height, 2);
            Assert.Equal(0f, Cam.CurrentForwardRotation);
            Assert.False(Cam.Rotater.Limit);
        }

        [Fact]
        public void UsingALadderClimbsItWithStepsAndLeavingItsVolumeEndsTheClimb()
        {
            var ladder = Build("Ladder", new Vector3(0f, 2f, 0.8f), typeof(BoxCollider), typeof(Ladder));
            ladder.layer = 8;
            ladder.transform.rotation = Quaternion.Euler(0f, -90f, 0f); // its right axis faces the wall
            var box = ladder.GetComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(1.2f, 4f, 1f);
            ladder.GetComponent<Ladder>().DistanceToLadder = 0.5f;

            PlayerRig.AimAndInteract(ladder.transform.position + Vector3.down * 0.5f);
            Run(1f);
            Assert.Equal(State.Ladder, Cam.CurrentMovementState);
            Assert.False(Body.useGravity);
            Assert.Equal(0.3f, _player.transform.position.z, 2);

            ReInput.SetAxis("Vertical", 1f);
            Run(1f);
            Assert.Equal(2f, _player.transform.position.y, 1);
            Assert.True(Posted("Player/LadderWood") >= 4);

            Run(3f);
            Assert.Equal(State.FPS, Cam.CurrentMovementState);
            Assert.True(Body.useGravity);
        }

        [Fact]
        public void TheCannonTakesThePlayerToItsHandleAndBackLowersThemAgain()
        {
            CannonShooter shooter = null;
            Engine.Build(() =>
            {
                var mount = Host.Scenes.Make("Cannon");
                mount.transform.position = new Vector3(0f, 1f, 2f);
                var loader = Host.Scenes.Make("CannonLoader", mount.transform, typeof(BoxCollider));
                loader.layer = 8;
                loader.transform.localPosition = new Vector3(0f, 0f, -0.8f);
                shooter = loader.AddComponent<CannonShooter>();
                shooter.StandTransform = Host.Scenes.Make("Stand", mount.transform).transform;
                shooter.StandTransform.localPosition = new Vector3(0f, -1f, -1.5f);
                Host.Scenes.Make("SteeringHandle", mount.transform).transform.localPosition = new Vector3(0f, 0.35f, -1f);
            });
            PlayerRig.AimAndInteract(shooter.transform.position);
            Run(2f);
            Assert.Equal(State.Shoot, Cam.CurrentMovementState);
            Assert.True(shooter.InShootMode);
            Assert.Equal(0f, _player.transform.position.y, 1);

            ReInput.SetAxis("Mouse X", 30f);
            Run(1f);
            Assert.Equal(40f, shooter.transform.parent.localEulerAngles.y, 1); // clamped at MaxRotationSidewaysAngle
            ReInput.SetAxis("Mouse X", 0f);

            PlayerRig.Press("Back");
            Run(1f);
            Assert.Equal(State.FPS, Cam.CurrentMovementState);
            Assert.False(shooter.InShootMode);
            Assert.True(Capsule.enabled);
        }

        // A drawer to look into: using it moves the player to its view point (Investigate, a puzzle close-up view).
        static InvestigatePoint Drawer(Vector3 at, Vector3 viewPoint, Quaternion viewRotation)
        {
            var drawer = Build("Drawer", at, typeof(BoxCollider), typeof(InvestigatePoint));
            drawer.layer = 8;
            drawer.GetComponent<BoxCollider>().size = Vector3.one * 0.3f;
            var point = drawer.GetComponent<InvestigatePoint>();
            point.InvestigateEvent = "";
            point.PlayerTransform = Build("DrawerView", viewPoint).transform;
            point.PlayerTransform.rotation = viewRotation;
            return point;
        }

        [Fact]
        public void APuzzleViewGlidesInFreesTheCursorPassesClicksOnAndBackGlidesOut()
        {
            var drawer = Drawer(new Vector3(0f, 1f, 1.2f), new Vector3(0f, 0f, 0.4f), Quaternion.Euler(40f, 0f, 0f));
            var flashlight = Build("FlashlightInDrawer", new Vector3(0f, 1.75f - 0.6f, 0.4f + 0.6f / Mathf.Tan(40f * Mathf.Deg2Rad)), typeof(BoxCollider), typeof(PickupableFlashlight));
            flashlight.layer = 8;
            flashlight.GetComponent<BoxCollider>().size = Vector3.one * 0.1f;
            flashlight.GetComponent<PickupableFlashlight>().ParentObject = flashlight;

            PlayerRig.AimAndInteract(drawer.transform.position);
            Assert.Equal(State.Investigate, Cam.CurrentMovementState);
            Assert.False(drawer.gameObject.activeSelf);
            Assert.True(Body.isKinematic);
            Assert.True(Cam.Crosshair.CanMoveMouseFreely && Cam.Crosshair.ShowPuzzleCursor);
            Run(0.1f);
            Assert.True(_player.transform.position.z is > 0.05f and < 0.35f);
            Run(1f);
            Assert.Equal(0.4f, _player.transform.position.z, 3);
            Assert.Equal(40f, PlayerRig.Eye.eulerAngles.x, 1);

            PlayerRig.Interact();
            Assert.False(flashlight.activeSelf);

            PlayerRig.Press("Back");
            PlayerRig.Press("Back", false);
            Assert.Equal(State.Investigate, Cam.CurrentMovementState);
            Run(1f);
            Assert.Equal(State.FPS, Cam.CurrentMovementState);
            Assert.Equal(0f, _player.transform.position.z, 3);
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
            Assert.Equal(90f, Waist.eulerAngles.y, 1);

            PlayerRig.Press("Back");
            PlayerRig.Press("Back", false);
            Engine.Frame();
            Assert.Equal(State.Investigate, Cam.CurrentMovementState);
            Assert.InRange(Waist.eulerAngles.y, 10f, 85f);
            Run(0.5f);
            Assert.Equal(State.FPS, Cam.CurrentMovementState);
            Assert.Equal(0f, Mathf.DeltaAngle(0f, Waist.eulerAngles.y), 1);
        }
    }
}
