/*
 * Tests of carrying and moving objects. A Pickupable is lifted with Interact and held half a unit
 * before the eye. A tap drops it, while holding Interact charges a throw. A PickupableDynamic gets
 * a Rigidbody only while it flies. Crates (Movable) and a barrel (MovableBarrel) move only while
 * Interact stays down. Each test acts through Use, AimAt and ReInput buttons, advances time with
 * Engine.Run or Engine.Frame, and then checks the camera's carry state and the object.
 */
using Game.Tests.Characters;
using Rewired;
using UnityEngine;
using Xunit;

namespace Game.Tests.Puzzles2
{
    // Carry and throw (Pickupable, PickupableDynamic), drag a crate (Movable) or roll a barrel (MovableBarrel).
    public class CarryTests : PuzzleTest
    {
        /// <summary>
        /// Reload in the second test calls this again, so the rebuilt vase gets the same event,
        /// sound and "vase" guid as the one it replaces; the optional setter runs last and can
        /// override them.
        /// </summary>
        static Pickupable Vase(System.Action<Pickupable> set = null) => Make<Pickupable>(new Vector3(0f, 1.2f, 1f), p =>
        {
            p.OnPickupEvent = "Lifted";
            p.PickupSoundEvent = Sfx("Sfx/Lift");
            set?.Invoke(p);
        }, 0.1f, guid: "vase");

        /// <summary>
        /// Keeping Interact down across several frames makes the press a held charge rather than
        /// the tap that PlayerRig.Interact gives; the extra frame after release lets the release be
        /// handled before the asserts run.
        /// </summary>
        static void HoldInteract(float seconds)
        {
            ReInput.SetButton("Interact", true);
            Engine.Run(seconds);
            ReInput.SetButton("Interact", false);
            Engine.Frame();
        }

        [Fact]
        public void AnObjectIsPickedUpCarriedBeforeTheViewAndThrownByAHeldCharge()
        {
            Events("Lifted");
            var vase = Vase();
            Use(vase);
            Engine.Run(0.5f);
            Assert.True(Cam.HasPickupable && vase.IsPickuped);
            Assert.True(Ran("Lifted"));
            Assert.Equal(1, Posted("Sfx/Lift"));
            // The carried point is the eye position plus half a unit along the view direction,
            // with a tolerance of 0.05.
            Assert.True(Vector3.Distance(PlayerRig.Eye.position + PlayerRig.Eye.forward * 0.5f, vase.transform.position) < 0.05f);

            // Turning the view sideways must carry the vase along, so it keeps the same place in
            // front of the new view direction.
            PlayerRig.AimAt(new Vector3(0.6f, 1.2f, 1f));
            Engine.Run(0.5f);
            Assert.True(Vector3.Distance(PlayerRig.Eye.position + PlayerRig.Eye.forward * 0.5f, vase.transform.position) < 0.05f);

            // A 0.5 s charge throws the vase: its velocity along the view is over 1 and gravity is
            // back on.
            HoldInteract(0.5f);
            Assert.False(Cam.HasPickupable || vase.IsPickuped);
            Assert.True(Vector3.Dot(vase.RigidBody.velocity, PlayerRig.Eye.forward) > 1f && vase.RigidBody.useGravity);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ATapDropsItAndOneHeldAtASaveIsInHandAgainAfterTheLoad()
        {
            Events("Lifted");
            var vase = Vase();
            Use(vase);
            Engine.Run(0.4f);
            // A single press right after the pickup is a tap, which drops the vase without
            // velocity.
            PlayerRig.Interact();
            Assert.False(Cam.HasPickupable);
            Assert.Equal(Vector3.zero, vase.RigidBody.velocity);

            // With the flag cleared, the second pickup of the same vase leaves it cleared, so
            // Lifted runs only on the first pickup here.
            global::Director.Manuscriptor.SetFlag("Lifted", false);
            Engine.Run(0.5f);
            Use(vase);
            Engine.Frame();
            Assert.True(Cam.HasPickupable);
            Assert.False(Ran("Lifted"));

            // The vase is destroyed while it is carried, and its "vase" Saveable keeps that state,
            // so the rebuilt vase comes back picked up and is the camera's current Pickupable.
            vase = Reload(vase, () => Vase());
            Engine.Frame();
            Assert.True(vase.IsPickuped);
            Assert.Same(vase, Cam.Pickupable);
        }

        [Fact]
        public void AnObjectCarriedByItsPivotTakesThePivotAlongWhenItGoes()
        {
            GameObject pivot = null;
            Pickupable lamp = null;
            Engine.Build(() =>
            {
                pivot = Host.Scenes.Make("LampPivot");
                pivot.transform.position = new Vector3(0f, 1.2f, 1f);
                // The lamp sits at the pivot's local origin; with UpdateParentPosition the carry
                // moves the pivot, so the lamp's local position stays zero.
                lamp = Host.Scenes.Make("Lamp", pivot.transform, typeof(BoxCollider)).AddComponent<Pickupable>();
                lamp.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
                lamp.UpdateParentPosition = true;
            });
            Use(lamp);
            Engine.Run(0.5f);
            Assert.True(Vector3.Distance(PlayerRig.Eye.position + PlayerRig.Eye.forward * 0.5f, pivot.transform.position) < 0.05f);
            Assert.Equal(Vector3.zero, lamp.transform.localPosition);

            // Assert.False(pivot) uses Unity's destroyed-object check: dropping the carried child
            // destroys its pivot as well.
            Object.Destroy(lamp.gameObject);
            Engine.Run(0.1f);
            Assert.False(pivot);
        }

        [Fact]
        public void ADynamicObjectHasABodyOnlyOnceDroppedAndLosesItWhenItSettles()
        {
            // An empty OnPickupEvent means no story event; while held the cup has no Rigidbody and
            // stays within 0.5 of the eye.
            var cup = Make<PickupableDynamic>(new Vector3(0f, 1.2f, 1f), p => p.OnPickupEvent = "", 0.2f, guid: "cup");
            Use(cup);
            Engine.Run(0.5f);
            Assert.True(cup.IsPickuped);
            Assert.Null(cup.GetComponent<Rigidbody>());
            Assert.True(Vector3.Distance(PlayerRig.Eye.position, cup.transform.position) < 0.5f);

            // A one-second charge adds a Rigidbody moving faster than 1; after 6 s the cup has
            // fallen below 0.5 and the body is removed again.
            HoldInteract(1f);
            var body = cup.GetComponent<Rigidbody>();
            Assert.True(body != null && body.velocity.magnitude > 1f);
            Engine.Run(6f);
            Assert.Null(cup.GetComponent<Rigidbody>());
            Assert.True(cup.transform.position.y < 0.5f);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// Gravity is off so the crate stays at the height it was made at; the 0.5 box spans 0.25
        /// around its centre.
        /// </summary>
        static Movable Crate(Vector3 at) => Make<Movable>(at, m =>
        {
            m.GetComponent<Rigidbody>().useGravity = false;
            m.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
            m.DraggingSound = Sfx("Sfx/Drag");
            m.tag = "Movable";
        }, 0);

        [Fact]
        public void ACrateFollowsTheFloorUnderTheCursorWhileInteractIsHeldAndTurnsWithTheView()
        {
            var crate = Crate(new Vector3(0f, 0.25f, 0.9f));
            // With the crate's centre at 0.25, aiming 0.2 higher hits its upper part. While
            // dragged the crate is on layer 17, and after release it goes to layer 9.
            PlayerRig.AimAt(crate.transform.position + Vector3.up * 0.2f);
            ReInput.SetButton("Interact", true);
            Engine.Frame();
            Assert.True(Cam.HasMovable);
            Assert.Equal(17, crate.gameObject.layer);
            // Aiming at the floor point (0.6, 0, 0.6) pulls the crate's x past 0.2 within 0.5 s;
            // its yaw matches the eye's yaw to one decimal place.
            PlayerRig.AimAt(new Vector3(0.6f, 0f, 0.6f));
            Engine.Run(0.5f);
            Assert.True(crate.transform.position.x > 0.2f);
            Assert.Equal(PlayerRig.Eye.eulerAngles.y, crate.transform.eulerAngles.y, 1);
            Assert.Equal(1, Posted("Sfx/Drag"));

            ReInput.SetButton("Interact", false);
            Engine.Frame();
            Assert.False(Cam.HasMovable);
            Assert.Equal(9, crate.gameObject.layer);
            // The drag sound is posted once when the drag starts and stopped once when it ends.
            Assert.Equal(1, Posted("Sfx/Drag", Fabric.EventAction.StopSound));
        }


        [Fact]
        public void ADraggedCrateLandsOnTheFloorAndNotOnATriggerVolumeOverIt()
        {
            // A volume that only the monsters and the boxes feel (layer 16, non-player trigger) lying on the floor.
            Make<BoxCollider>(new Vector3(0f, 0.2f, 1f), b => { b.isTrigger = true; b.size = new Vector3(2f, 0.4f, 2f); }, 0, 16);
            // The crate starts at y 0.25, inside the trigger, which spans 0 to 0.4. After
            // dragging, its y must drop below 0.25, so the trigger's top is not taken as the
            // floor.
            var crate = Crate(new Vector3(0f, 0.25f, 0.9f));
            PlayerRig.AimAt(crate.transform.position + Vector3.up * 0.25f);
            ReInput.SetButton("Interact", true);
            Engine.Run(0.5f);
            Assert.True(crate.transform.position.y < 0.25f);
        }

        [Fact]
        public void ACrateWithAnotherOnTopStaysWhereItIs()
        {
            var bottom = Crate(new Vector3(0f, 0.25f, 0.9f));
            // At 0.74 the top crate nearly meets the bottom one's top face at 0.5 + 0.25. After
            // 0.1 s the bottom crate reports HasBoxOnTop. It is still grabbed, but its position
            // stays exactly where it was.
            var top = Crate(new Vector3(0f, 0.74f, 0.9f));
            Engine.Run(0.1f);
            Assert.True(bottom.HasBoxOnTop);
            PlayerRig.AimAt(bottom.transform.position + Vector3.up * 0.1f);
            ReInput.SetButton("Interact", true);
            Engine.Frame();
            PlayerRig.AimAt(new Vector3(0.6f, 0f, 0.6f));
            Engine.Run(0.5f);
            Assert.True(Cam.HasMovable);
            Assert.Equal(new Vector3(0f, 0.25f, 0.9f), bottom.transform.position);
        }

        [Fact]
        public void ABarrelRollsAgainstTheMouseWhileInteractIsHeld()
        {
            var barrel = Make<MovableBarrel>(new Vector3(0f, 1f, 1f), b =>
            {
                b.GetComponent<Rigidbody>().useGravity = false;
            });
            // Interact is already down when the view turns to the barrel. Mouse X at 1 for 0.2 s
            // gives a negative x velocity, against the mouse.
            ReInput.SetButton("Interact", true);
            PlayerRig.AimAt(barrel.transform.position);
            Engine.Frame();
            ReInput.SetAxis("Mouse X", 1f);
            Engine.Run(0.2f);
            ReInput.SetAxis("Mouse X", 0f);
            Assert.True(Cam.HasMovable);
            Assert.True(barrel.GetComponent<Rigidbody>().velocity.x < 0f);
            ReInput.SetButton("Interact", false);
            Engine.Frame();
            Assert.False(Cam.HasMovable);
            Assert.Equal(9, barrel.gameObject.layer);
        }
    }
}
