/*
 * Checks the door family: hinged doors, including locked, two-way and blockable ones, then
 * animation-driven doors, cabinet doors, a one-side unlocker, drawers and the chest. Each test
 * clicks through the open and close cycle and, where the object saves, reloads it to check that
 * the restored state wins over the setup values. Saved, Clips and Door hold the shared setup. Door
 * builds a standard 1×2 door at Front and applies each test's changes before the Saveable is
 * attached, so the save component sees the final setup.
 */
using System.Collections.Generic;
using Game.Tests.Characters;
using MireVia;
using SaveGame;
using UnityEngine;
using Xunit;

namespace Game.Tests.Puzzles2
{
    // Doors, cabinets, drawers and the chest.
    public class DoorTests : PuzzleTest
    {
        /// <summary>
        /// Door position 1.2 units in front of the player, at hand height, so clicks from the
        /// origin reach it.
        /// </summary>
        static readonly Vector3 Front = new Vector3(0f, 1.3f, 1.2f);
        /// <summary>
        /// Door rotations about y: closed is identity, open is +90 degrees and swung to the other
        /// side is -90 degrees.
        /// </summary>
        static readonly Quaternion Closed = Quaternion.identity, Open = Quaternion.Euler(0f, 90f, 0f), OpenBack = Quaternion.Euler(0f, -90f, 0f);

        /// <summary>
        /// Attaches a Saveable with the given guid. By default it registers on Start; passing false
        /// leaves the component's own registration setting.
        /// </summary>
        static void Saved(Component c, string guid, bool atStart = true)
        {
            var saveable = c.gameObject.AddComponent<Saveable>();
            saveable.Guid = guid;
            if (atStart) saveable.RegisterOn = Saveable.RegisterEvent.Start;
        }

        /// <summary>
        /// Adds legacy clips of 0.3 seconds under each given name and returns the Animation, so
        /// tests can check that a named clip is playing.
        /// </summary>
        static Animation Clips(Component c, params string[] names)
        {
            var animation = c.gameObject.AddComponent<Animation>();
            foreach (var name in names) animation.AddClip(new AnimationClip { length = 0.3f, legacy = true }, name);
            return animation;
        }

        /// <summary>
        /// The guid defaults to "door"; a reload rebuilds the door with the same guid so its saved
        /// state is found again.
        /// </summary>
        static Door Door(System.Action<Door> set = null, string guid = "door") => Make<Door>(Front, d =>
        {
            d.GetComponent<BoxCollider>().size = new Vector3(1f, 2f, 0.1f);
            d.EventOnInteract = "Creak";
            d.OpenSound = Sfx("Sfx/DoorOpen");
            Clips(d, "Locked");
            // Test changes run before Saved, so locked or two-way settings are in place when the
            // Saveable is added.
            set?.Invoke(d);
            Saved(d, guid);
        });

        [Fact]
        public void ADoorSwingsOpenAndShutAndTurnsItsColliderBackOnOnceThePlayerIsClear()
        {
            Events("Creak");
            var door = Door();
            var box = door.GetComponent<BoxCollider>();
            Engine.Frame();
            // Opening fires the Creak event and turns the door's collider off while it swings.
            Use(door);
            Assert.True(Ran("Creak"));
            Assert.False(box.enabled);
            // The player walks into the doorway at z 1.2, where the door stands. The collider
            // stays off for as long as the player overlaps it, even after the swing ends.
            Walk(new Vector3(0f, 0f, 1.2f));
            Engine.Run(1f);
            Near(Open, door.transform.localRotation);
            Assert.False(box.enabled);
            // Stepping back to the origin clears the door space and the collider comes back on.
            Walk(Vector3.zero);
            Assert.True(box.enabled);
            // The open sound is expected exactly once for the one opening.
            Assert.Equal(1, Posted("Sfx/DoorOpen"));

            // The second click aims 0.4 units further in, at the opened door, and swings it shut.
            PlayerRig.AimAndInteract(Front + Vector3.forward * 0.4f);
            Engine.Run(1f);
            Near(Closed, door.transform.localRotation);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ALockedDoorRattlesUntilItsKeyUnlocksItAndItRemembersBothAfterASave()
        {
            var key = Item("DoorKey");
            GameObject padlock = null;
            // One setup is shared by the first build and the reload. It marks the door locked,
            // wires the key, rattle and unlock sounds, and keeps the padlock child so the test can
            // check it is hidden.
            System.Action<Door> locked = d => { d.Locked = true; d.DoorKey = key; d.LockedAnimationName = "Locked"; d.LockedSound = Sfx("Sfx/Rattle"); d.UnlockSound = Sfx("Sfx/Unlock"); padlock = d.Padlock = Child(d, "Padlock"); };
            var door = Door(locked);
            Engine.Frame();
            // Without the key, a click plays the Locked clip and one rattle and the door stays
            // closed.
            Use(door);
            Engine.Frame();
            Assert.True(door.GetComponent<Animation>().IsPlaying("Locked"));
            Assert.Equal(1, Posted("Sfx/Rattle"));
            Near(Closed, door.transform.localRotation);

            // Holding the key while clicking unlocks the door, hides the padlock and opens it in
            // the same second.
            Hold(key);
            Use(door);
            Engine.Run(1f);
            Assert.False(door.Locked || padlock.activeSelf);
            Near(Open, door.transform.localRotation);

            // The rebuilt door is set up as locked again. The saved state must override this,
            // leaving it unlocked and open.
            door = Reload(door, () => Door(locked));
            Engine.Frame();
            Assert.False(door.Locked || padlock.activeSelf);
            Near(Open, door.transform.localRotation);
        }

        [Fact]
        public void ATwoWayDoorSwingsAwayFromThePlayerAndIgnoresClicksMidSwing()
        {
            // Collision stays on during the swing, so only the swing direction decides the result.
            var door = Door(d => { d.IsTwoWay = true; d.DisableCollisionWhenAnimating = false; });
            Engine.Frame();
            // The player walks past the door to z 2.4, clicks it from the far side, then walks
            // back. The swing therefore starts away from the player's position at the far side.
            Walk(new Vector3(0f, 0f, 2.4f));
            PlayerRig.AimAndInteract(Front);
            Walk(Vector3.zero);
            // This click comes while the door is still swinging and is ignored, so the door ends
            // at -90 degrees, not closed.
            Use(door);
            Engine.Run(1f);
            Near(OpenBack, door.transform.localRotation);

            // The reload leaves DisableCollisionWhenAnimating at its default and still restores
            // the door swung to -90 degrees.
            door = Reload(door, () => Door(d => d.IsTwoWay = true));
            Engine.Frame();
            Near(OpenBack, door.transform.localRotation);
        }

        [Fact]
        public void AnAnimatedDoorPlaysItsOpenAndCloseClipsInTurn()
        {
            Events("Creak");
            // An animation door plays named clips and does not rotate itself, so the test only
            // watches which clip is playing.
            var door = Make<AnimationDoor>(Front, d =>
            {
                d.Animation = Clips(d, "Open", "Close");
                d.OpenAnimationName = "Open"; d.CloseAnimationName = "Close"; d.EventOnInteract = "Creak";
            });
            Use(door);
            Assert.True(door.Animation.IsPlaying("Open") && Ran("Creak"));
            // A click during the 0.3-second Open clip does not start Close.
            Use(door);
            Assert.False(door.Animation.IsPlaying("Close"));
            // After 0.5 seconds the Open clip has ended and the next click plays Close.
            Engine.Run(0.5f);
            Use(door);
            Assert.True(door.Animation.IsPlaying("Close"));
        }

        [Fact]
        public void ABlockableDoorSwingsBackWhenACrateStopsItAndStaysWhileTheCrateTouches()
        {
            var door = Make<BlockableDoor>(Front, d =>
            {
                // The door's rigidbody is kinematic, so it turns only by its own rotation and
                // contacts cannot push it.
                d.GetComponent<Rigidbody>().isKinematic = true;
                d.GetComponent<BoxCollider>().size = new Vector3(1f, 2f, 0.1f);
            });
            // A gravity-free crate tagged Movable sits 0.6 to the side and 0.5 behind the door, in
            // the path of its swing.
            var crate = Make<Rigidbody>(Front + new Vector3(0.6f, -0.8f, 0.5f), r => r.useGravity = false, 0.4f, 0);
            crate.tag = "Movable";
            Engine.Frame();
            Use(door);
            Engine.Run(2f);
            // The opening swing hits the crate and the door swings back to closed within two
            // seconds.
            Near(Closed, door.transform.rotation);

            // While the crate still touches the door, another click leaves it closed.
            Use(door);
            Engine.Run(2f);
            Near(Closed, door.transform.rotation);
            // Moving the crate 2 units to the right clears the swing path. After 0.1 seconds for
            // the contact to end, the door opens fully.
            crate.transform.position += Vector3.right * 2f;
            Engine.Run(0.1f);
            Use(door);
            Engine.Run(2f);
            Near(Open, door.transform.rotation);
        }

        [Fact]
        public void ACabinetDoorMovesItsCollidersOffThePlayerWhileItSwingsNearAndIsSavedOpen()
        {
            GameObject panel = null;
            // Local builder, so a reload can rebuild the cabinet with the same panel, near trigger
            // and save guid; panel is reassigned on each build.
            CabinetDoor Cabinet() => Make<CabinetDoor>(Front, c =>
            {
                panel = Child(c, "Panel", default, typeof(BoxCollider));
                panel.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.02f);
                // The near trigger sits 1 below and 1 behind the door, which is toward the player,
                // and is 1.5 units on a side.
                var trigger = Child(c, "Near", new Vector3(0f, -1f, -1f), typeof(BoxCollider));
                trigger.GetComponent<BoxCollider>().isTrigger = true;
                trigger.GetComponent<BoxCollider>().size = Vector3.one * 1.5f;
                c.DoorTrigger = trigger.AddComponent<CabinetDoorTrigger>();
                // The panel is the collider the trigger moves off the player.
                c.DoorTrigger.Colliders = new List<GameObject> { panel };
                // The trigger starts inactive; the assertions expect it inactive again once the
                // player has left.
                trigger.SetActive(false);
                Saved(c, "cabinet");
            });
            var cabinet = Cabinet();
            Engine.Frame();
            Use(cabinet);
            Engine.Frame();
            // One frame after the click, the panel is on layer 15.
            Assert.Equal(15, panel.layer);
            Engine.Run(2f);
            // The cabinet opens to 80 degrees, not 90.
            Near(Quaternion.Euler(0f, 80f, 0f), cabinet.transform.localRotation);
            Use(cabinet);
            Engine.Run(0.3f);
            // 0.3 seconds into closing, an "Open" line is sent to the cabinet door. The cabinet
            // ends at 80 degrees open again.
            Say("/CabinetDoor", "Open");
            Engine.Run(2f);
            Near(Quaternion.Euler(0f, 80f, 0f), cabinet.transform.localRotation);
            // The cabinet accepts interaction again after that swing.
            Assert.True(cabinet.CanInteract(null));
            // Walking 5 units away puts the panel back on layer 0 and deactivates the trigger.
            Walk(new Vector3(5f, 0f, 0f));
            Assert.Equal(0, panel.layer);
            Assert.False(cabinet.DoorTrigger.gameObject.activeSelf);

            // The reload restores the 80-degree open rotation from the save.
            cabinet = Reload(cabinet, Cabinet);
            Engine.Frame();
            Near(Quaternion.Euler(0f, 80f, 0f), cabinet.transform.localRotation);
        }

        [Fact]
        public void AOneSideUnlockerTurnsItsKeyThenUnlocksAndOpensItsDoorForGood()
        {
            // The door is built without Locked set. The check after one frame expects it locked
            // once the unlocker exists.
            var door = Door(guid: "door");
            OneSideDoorUnlocker Unlocker() => Make<OneSideDoorUnlocker>(Front + new Vector3(0.4f, 0f, -0.1f), u =>
            {
                // The unlocker sits just beside the door, and its key child turns 90 degrees about
                // z.
                u.DoorToUnlock = door; u.Key = Child(u, "Key"); u.RotationAmount = new Vector3(0f, 0f, 90f);
                // Registration is left at the component's default, not forced to Start.
                Saved(u, "unlocker", false);
            }, 0.1f);
            var unlocker = Unlocker();
            Engine.Frame();
            Assert.True(door.Locked);

            Use(unlocker);
            // Half a second in, the key is still turning and the door is still locked.
            Engine.Run(0.5f);
            Assert.True(door.Locked);
            // By 2.5 seconds the door is unlocked and open and the unlocker has switched itself
            // off.
            Engine.Run(2f);
            Assert.False(door.Locked);
            Near(Open, door.transform.localRotation);
            Assert.False(unlocker.gameObject.activeSelf);

            // The old unlocker is destroyed before the reload so that only the rebuilt one exists;
            // the door still comes back unlocked.
            Object.Destroy(unlocker.gameObject);
            door = Reload(door, () => Door(guid: "door"));
            Unlocker();
            Engine.Frame();
            Assert.False(door.Locked);
        }

        [Fact]
        public void ADrawerSlidesWithWhatLiesInItAndLetsGoOfWhatIsTakenOut()
        {
            Drawer drawer = null;
            GameObject slide = null;
            // The dresser is built by hand because the drawer is a handle child that moves a
            // separate slide. The slide carries a trigger that collects what lies inside it.
            Engine.Build(() =>
            {
                var chest = Host.Scenes.Make("Dresser");
                chest.transform.position = Front;
                slide = Child(chest.transform, "Slide", new Vector3(0f, -0.4f, 0f));
                drawer = Child(chest.transform, "Handle", new Vector3(0f, -0.2f, -0.2f), typeof(BoxCollider)).AddComponent<Drawer>();
                drawer.gameObject.layer = 8;
                drawer.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
                drawer.DrawerObject = slide;
                // Opening moves the slide from local (0, -0.4, 0) to (0, -0.4, -0.4), 0.4 toward
                // the player.
                drawer.OpenLocalPosition = new Vector3(0f, -0.4f, -0.4f);
                var inside = Child(slide.transform, "Inside", Vector3.zero, typeof(BoxCollider), typeof(DrawerInside), typeof(Rigidbody));
                // A kinematic rigidbody on the inside trigger makes its trigger contacts register
                // while the slide moves.
                inside.GetComponent<Rigidbody>().isKinematic = true;
                inside.GetComponent<BoxCollider>().isTrigger = true;
                // The trigger is 0.6 wide and 0.2 high, matching the slide's height, so the items
                // placed on it are inside.
                inside.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.2f, 0.6f);
            });
            var ring = Make<PickupableDynamic>(Front + new Vector3(0.1f, -0.4f, 0f), null, 0.05f);
            // One dynamic and one kinematic item lie in the drawer, 0.1 either side of centre, so
            // both kinds are covered.
            var coin = Make<Pickupable>(Front + new Vector3(-0.1f, -0.4f, 0f), p => p.GetComponent<Rigidbody>().isKinematic = true, 0.05f);
            ring.tag = coin.tag = "Pickupable";
            Engine.Run(0.1f);

            Use(drawer);
            Engine.Run(2.5f);
            Near(new Vector3(0f, -0.4f, -0.4f), slide.transform.localPosition);
            // Both items travel with the slide, ending 0.4 toward the player.
            Near(Front + new Vector3(0.1f, -0.4f, -0.4f), ring.transform.position);
            Near(Front + new Vector3(-0.1f, -0.4f, -0.4f), coin.transform.position);

            // Lifting both items 1 unit takes them above the 0.2-high trigger, so closing the
            // drawer leaves them behind.
            ring.transform.position += Vector3.up;
            coin.transform.position += Vector3.up;
            Engine.Run(0.1f);
            Use(drawer);
            Engine.Run(2.5f);
            // After closing they stay at y 0.6 relative to Front (-0.4 + 1) and keep the opened z
            // of -0.4.
            Near(Front + new Vector3(0.1f, 0.6f, -0.4f), ring.transform.position);
            Near(Front + new Vector3(-0.1f, 0.6f, -0.4f), coin.transform.position);

            // Switching the drawer off and on 0.5 seconds into a slide, then clicking again, still
            // ends fully open with no exceptions.
            Use(drawer);
            Engine.Run(0.5f);
            drawer.gameObject.SetActive(false);
            drawer.gameObject.SetActive(true);
            Use(drawer);
            Engine.Run(2.5f);
            Near(new Vector3(0f, -0.4f, -0.4f), slide.transform.localPosition);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AChestLidOpensAndShutsButNotForAPlayerStandingAboveIt()
        {
            Events("Chest");
            // Local builder so the reloads rebuild the same chest, lid, side checker and guid;
            // open sets IsOpenAtStart.
            ChestOpener Chest(bool open = false) => Make<ChestOpener>(new Vector3(0f, 0.8f, 1f), c =>
            {
                c.ChestLid = Child(c, "Lid");
                c.IsOpenAtStart = open;
                // The lid opens to 100 degrees about z at 200 degrees a second, so opening takes
                // half a second.
                c.OpenRotation = 100f; c.RotationSpeed = 200f; c.EventOnInteract = "Chest";
                c.OpeningSound = Sfx("Sfx/ChestOpen");
                // The side checker sits under and in front of the lid and reports contacts to the
                // chest.
                var side = Child(c, "Side", new Vector3(0f, -0.3f, -0.4f), typeof(BoxCollider), typeof(ChestCollisionChecker));
                side.GetComponent<ChestCollisionChecker>().ChestOpener = c;
                Saved(c, "chest", false);
            }, 0.5f);
            var chest = Chest();
            Use(chest);
            Engine.Run(1f);
            Assert.True(Ran("Chest"));
            // After one second the lid is at 100 degrees, checked to one decimal, with one opening
            // sound.
            Assert.Equal(100f, chest.ChestLid.transform.localEulerAngles.z, 1);
            Assert.Equal(1, Posted("Sfx/ChestOpen"));
            // A rebuilt chest starts closed in setup but is restored open from the save.
            chest = Reload(chest, () => Chest());
            Engine.Frame();
            Assert.Equal(100f, chest.ChestLid.transform.localEulerAngles.z, 1);

            // With the player standing above the chest at (0, 0.9, 0.5), the chest refuses
            // interaction.
            Walk(new Vector3(0f, 0.9f, 0.5f));
            Engine.Run(0.1f);
            Assert.False(chest.CanInteract(null));
            Walk(Vector3.zero);
            Engine.Run(0.1f);
            Use(chest);
            Engine.Run(1f);
            // Back at the origin, the click closes the lid to 0 degrees.
            Assert.Equal(0f, chest.ChestLid.transform.localEulerAngles.z, 1);
            // Rebuilt as open-at-start, the saved closed state still wins and the lid stays at 0.
            chest = Reload(chest, () => Chest(open: true));
            Engine.Frame();
            Assert.Equal(0f, chest.ChestLid.transform.localEulerAngles.z, 1);
        }
    }
}
