/*
 * Checks the general-purpose interactables: clickable spots, item uses, pickups, notes and the
 * two-clip switch. It also checks the trigger zones that change how the player moves and count
 * lightable areas. Tests click the object and step frames, then check inventory, event runs, UI
 * screens and camera state. The saving objects are rebuilt through Reload, with the same guid, to
 * show that the restored state replaces the setup.
 */
using Director.Inventory;
using Game.Tests.Characters;
using MireVia;
using UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Puzzles2
{
    // The generic interactables and the zones.
    public class InteractableTests : PuzzleTest
    {
        /// <summary>
        /// Spot position 1 unit ahead of the player at hand height, in reach from the origin.
        /// </summary>
        static readonly Vector3 Front = new Vector3(0f, 1.3f, 1f);

        /// <summary>
        /// Every spot is built with the guid "spot", so a rebuilt one picks up the saved state of
        /// the first.
        /// </summary>
        ClickableEvent Spot(System.Action<ClickableEvent> set = null) => Make<ClickableEvent>(Front, c =>
        {
            c.InvestigateEventName = "Look";
            set?.Invoke(c);
        }, guid: "spot");

        [Fact]
        public void AClickableSpotRunsItsEventOnceAndStillKnowsAfterASave()
        {
            Events("Look");
            var spot = Spot();
            Use(spot);
            Engine.Frame();
            Assert.True(Ran("Look"));

            // Clearing the Look flag means any later Ran("Look") is true only if the event fires
            // again.
            global::Director.Manuscriptor.SetFlag("Look", false);
            Use(spot);
            // The spot is clicked once more before the reload and once after; neither click runs
            // Look again.
            spot = Reload(spot, () => Spot());
            Use(spot);
            Engine.Frame();
            Assert.False(Ran("Look"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ARepeatableClickWaitsOutItsCooldownAndADisablingOneGoesAway()
        {
            Events("Knock", "Look");
            // Clearing the investigate name leaves only the interact event, which may repeat at
            // most once per second.
            var spot = Spot(c => { c.InvestigateEventName = ""; c.InteractEventName = "Knock"; c.MinIntervalBetweenClicks = 1f; });
            Use(spot);
            Engine.Frame();
            // The flag is cleared after the first run, so the next check only sees clicks that get
            // past the cooldown.
            global::Director.Manuscriptor.SetFlag("Knock", false);
            Use(spot);
            Engine.Frame();
            Assert.False(Ran("Knock"));
            // After a second has passed, the cooldown allows the click and Knock runs again.
            Engine.Run(1f);
            Use(spot);
            Engine.Frame();
            Assert.True(Ran("Knock"));

            // A spot set to disable after use switches its object off on the first click.
            var once = Make<ClickableEvent>(Front + Vector3.right * 0.5f, c => { c.InvestigateEventName = "Look"; c.DisableAfterUse = true; });
            Use(once);
            Assert.False(once.gameObject.activeSelf);
        }

        [Fact]
        public void TheRightItemGivesTheRewardSwapsTheModelsAndIsTakenOnce()
        {
            Events("Fixed");
            ItemData crank = Item("Crank"), handle = Item("Handle"), stone = Item("Stone");
            GameObject shown = null, hidden = null;
            // Local builder so the reload keeps the same item wiring, models and guid "winch".
            ItemInteraction Build() => Make<ItemInteraction>(Front, i =>
            {
                i.ItemToUse = crank; i.ItemToRecieve = handle; i.CorrectItemEvent = "Fixed"; i.UnlockSound = Sfx("Sfx/Click");
                i.ModelToActivate = shown = Child(i, "Fixed");
                i.ModelToDeactivate = hidden = Child(i, "Broken");
            }, guid: "winch");
            var winch = Build();
            Engine.Frame();
            // The fixed model starts hidden.
            Assert.False(shown.activeSelf);

            Hold(stone);
            // The wrong item is refused and stays in the inventory.
            Use(winch);
            Assert.Contains(stone, Inventory.PickedUpItems);
            // Clearing the crosshair's held item drops the stone before the crank is held.
            Cam.Crosshair.PickedUpItem = null;
            Hold(crank);
            Use(winch);
            Engine.Frame();
            // The crank is taken and the handle given, leaving exactly stone then handle.
            Assert.Equal(new[] { stone, handle }, Inventory.PickedUpItems);
            Assert.True(Ran("Fixed") && shown.activeSelf && !hidden.activeSelf);
            Assert.Equal(1, Posted("Sfx/Click"));

            // Once rebuilt from the save, the winch no longer takes the crank, which stays in the
            // inventory.
            winch = Reload(winch, Build);
            Hold(crank);
            Use(winch);
            Assert.Contains(crank, Inventory.PickedUpItems);
        }

        [Fact]
        public void AnItemIsPickedUpIntoTheInventoryAndASingleOneOnlyOnce()
        {
            Events("Found");
            var shell = Item("Shell");
            // Built with layer 0, yet the first shell ends up on layer 8, the layer used for
            // clickables here.
            PickupItem Shell(Vector3 at) => Make<PickupItem>(at, p => { p.Item = shell; p.OnPickupEvent = "Found"; p.CanHaveMultiple = false; }, layer: 0);
            var first = Shell(Front);
            var second = Shell(Front + Vector3.right * 0.5f);
            Assert.Equal(8, first.gameObject.layer);
            Engine.Frame();

            Use(first);
            Engine.Frame();
            Assert.False(first.gameObject.activeSelf);
            Assert.True(Ran("Found"));
            // A single-only shell that is already owned cannot be picked up again, so the second
            // one stays in the scene.
            Use(second);
            Assert.True(second.gameObject.activeSelf);
            Assert.Equal(new[] { shell }, Inventory.PickedUpItems);
        }

        [Fact]
        public void ANoteIsReadOnceAndGoesAwayWhileAFixedOneCanBeReread()
        {
            var diary = Note("Diary");
            var plaque = Note("Plaque");
            var reader = GameObject.Find("/UI").GetComponent<GUIWindowHandler>().ReadNoteScreen;
            var loose = Make<LoreItem>(Front, l => l.Note = diary);
            var fixedNote = Make<LoreFixedItem>(Front + Vector3.right * 0.5f, l => l.Note = plaque);

            // A loose note opens the reader and removes itself.
            Use(loose);
            Assert.True(reader.gameObject.activeSelf);
            Assert.False(loose.gameObject.activeSelf);
            reader.gameObject.SetActive(false);
            Engine.Frame();
            // A second loose copy of an already-read note is gone after one frame; the test checks
            // this through the UnityEngine.Object bool operator.
            var again = Make<LoreItem>(Front, l => l.Note = diary);
            Engine.Frame();
            Assert.False(again);

            // A fixed note can be reread, opening the reader on each of two clicks.
            for (int i = 0; i < 2; i++)
            {
                Use(fixedNote);
                Assert.True(reader.gameObject.activeSelf);
                reader.gameObject.SetActive(false);
                Engine.Frame();
            }
            Assert.True(GameObject.Find("/UI").GetComponent<GUIWindowHandler>().NoteScreen.HasFoundNote(plaque));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ASwitchPlaysItsTwoClipsInTurnAndRemembersTheNextAfterASave()
        {
            // Local builder so the reload rebuilds the switch with the same clips, sounds and guid
            // "switch".
            SwitchableAnimation Build() => Make<SwitchableAnimation>(Front, s =>
            {
                s.Animation = s.gameObject.AddComponent<Animation>();
                s.Animation.AddClip(new AnimationClip { length = 0.5f }, "Up");
                s.Animation.AddClip(new AnimationClip { length = 0.5f }, "Down");
                s.FirstAnimationName = "Up"; s.SecondAnimationName = "Down";
                s.FirstSound = Sfx("Sfx/Up"); s.SecondSound = Sfx("Sfx/Down");
            }, guid: "switch");
            var lever = Build();
            Use(lever);
            Assert.True(lever.Animation.IsPlaying("Up"));
            // A click during the 0.5-second Up clip does not start Down.
            Use(lever);
            Assert.False(lever.Animation.IsPlaying("Down"));
            Engine.Run(0.6f);
            Use(lever);
            Assert.True(lever.Animation.IsPlaying("Down"));
            Assert.Equal(1, Posted("Sfx/Down"));

            // A fourth click plays Up again, so after the reload the next clip expected is Down.
            Engine.Run(0.6f);
            Use(lever);
            lever = Reload(lever, Build);
            Use(lever);
            Assert.True(lever.Animation.IsPlaying("Down"));
        }

        /// <summary>
        /// Builds a trigger zone 3 units wide at the given point. It reuses a BoxCollider that one
        /// of the given component types already brought, and otherwise adds one.
        /// </summary>
        static GameObject Zone(Vector3 at, params System.Type[] types)
        {
            GameObject zone = null;
            Engine.Build(() =>
            {
                zone = Host.Scenes.Make("Zone", null, types);
                zone.transform.position = at;
                var box = zone.GetComponent<BoxCollider>() ?? zone.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = Vector3.one * 3f;
            });
            return zone;
        }

        [Fact]
        public void ZonesSlowTheWalkerForceACrouchAndCountLightableAreas()
        {
            var handler = GameObject.Find("/UI").GetComponent<GUIWindowHandler>();
            WireInventoryScreen();
            // The lock-code window is opened first so the test can see the slow zone close it.
            var window = handler.EnterLockCodeWindow.gameObject;
            window.SetActive(true);
            // The zones are spaced 10 units apart along x so the player is only ever inside one of
            // them.
            var slow = Zone(new Vector3(10f, 1f, 0f), typeof(RestrictMovementZone));
            var restrict = slow.GetComponent<RestrictMovementZone>();
            restrict.MovementMultiplier = 0.5f; restrict.DisableSprint = restrict.DisableNotebook = true;
            Zone(new Vector3(20f, 1f, 0f), typeof(ForceCrouchZone));
            Zone(new Vector3(30f, 1f, 0f), typeof(LightableArea));
            // A lightable area whose trigger is a child volume that tells its parent.
            var parent = Zone(new Vector3(30f, 1f, 10f), typeof(LightableArea));
            // The parent's own trigger is turned off, so only its child volume can report the
            // player to it.
            parent.GetComponent<BoxCollider>().enabled = false;
            Engine.Build(() => Host.Scenes.Make("Volume", parent.transform, typeof(BoxCollider), typeof(TriggerEnterExitParrentNotifier))
                .GetComponent<BoxCollider>().isTrigger = true);
            parent.transform.GetChild(0).GetComponent<BoxCollider>().size = Vector3.one * 3f;

            Walk(new Vector3(10f, 0f, 0f));
            // Inside the slow zone, walking speed is halved and sprint and the notebook are off.
            Assert.Equal(0.5f, Cam.PlayerFPSMovement.MovementMultiplier);
            Assert.True(Cam.PlayerFPSMovement.DisableSprint && Cam.DisableNotebook);
            Assert.False(window.activeSelf);
            // Deactivating the zone with the player inside restores the multiplier to 1.
            slow.SetActive(false);
            Assert.Equal(1f, Cam.PlayerFPSMovement.MovementMultiplier);

            Walk(new Vector3(20f, 0f, 0f));
            Assert.True(Cam.PlayerFPSMovement.ForceCrouch);
            // Leaving the crouch zone for the lightable area clears the forced crouch.
            Walk(new Vector3(30f, 0f, 0f));
            Assert.False(Cam.PlayerFPSMovement.ForceCrouch);
            Assert.Equal(1, Cam.NumberOfLightableArea);
            // Moving from the first lightable area to the child-volume one leaves the count at 1,
            // not 2.
            Walk(new Vector3(30f, 0f, 10f));
            Assert.Equal(1, Cam.NumberOfLightableArea);
            // Deactivating the parent while the player is inside it brings the count down to 0.
            parent.SetActive(false);
            Assert.Equal(0, Cam.NumberOfLightableArea);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
