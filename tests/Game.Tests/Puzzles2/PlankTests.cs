/*
 * Builds a plank pile tied with a rope and a gap with two plank slots, then plays the puzzle
 * through the player rig. The player investigates the pile, cuts the rope with the knife, picks up
 * each plank and walks it into the gap's trigger. The second test also drops a carried plank with
 * Back. It then destroys and rebuilds the finished gap to check that the save brings the bridge
 * back without firing its event again. Pile must run before Gap, because Gap reads _pile.
 */
using System.Collections.Generic;
using Director.Inventory;
using Game.Tests.Characters;
using Game.TheFire;
using MireVia;
using UnityEngine;
using Xunit;

namespace Game.Tests.Puzzles2
{
    // The plank puzzle. The pile is tied with a rope; its planks are carried to the gap and laid slot by slot.
    public class PlankTests : PuzzleTest
    {
        static readonly Vector3 PileAt = new Vector3(0f, 1.2f, 1f), GapAt = new Vector3(10f, 0.5f, 0f);
        readonly ItemData _knife = Item("Knife");
        PlankPile _pile;
        /// <summary>
        /// These are in the pile's order; index 0 is the first plank picked up, as the assertions
        /// expect.
        /// </summary>
        readonly List<PickupablePlank> _planks = new List<PickupablePlank>();

        PlankPile Pile() => _pile = Make<PlankPile>(PileAt, p =>
        {
            p.Knife = _knife; p.InvestigateEvent = "Tied"; p.CutRopeSound = Sfx("Sfx/Cut");
            p.Rope = Child(p, "Rope");
            for (int i = 0; i < 3; i++)
            {
                var holder = Host.Scenes.Make("Plank" + i);
                // Holders sit 1 unit apart, starting 0.5 to the right of the pile: x = 0.5, 1.5
                // and 2.5.
                holder.transform.position = PileAt + new Vector3(0.5f + i, 0f, 0f);
                var plank = Child(holder.transform, "Board", default, typeof(BoxCollider), typeof(Rigidbody)).AddComponent<PickupablePlank>();
                plank.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.05f, 0.3f);
                plank.ParentObject = holder;
                plank.Rigidbody = plank.GetComponent<Rigidbody>();
                // This offset matches the carry check in the first test: 0.3 below the eye and 0.8
                // in front of it.
                plank.PositionOffset = new Vector3(0f, -0.3f, 0.8f);
                _planks.Add(plank);
            }
            // The pile gets its own copy of the list, so the test's list stays as it was built.
            p.Planks = new List<PickupablePlank>(_planks);
        }, 0.5f, guid: "pile");

        PlankPlaceArea Gap() => Make<PlankPlaceArea>(GapAt, a =>
        {
            a.GetComponent<BoxCollider>().isTrigger = true;
            a.EndEvent = "Bridge";
            a.PrePlacedPlank = Child(a, "Bridge");
            a.PrePlacedPlank.SetActive(false);
            a.PlacedPlanks = new List<GameObject> { Child(a, "Slot0", Vector3.left * 0.3f), Child(a, "Slot1", Vector3.right * 0.3f) };
            // The gap reads _pile here, so it is null unless Pile() was called first.
            a.PlankPiles = new List<PlankPile> { _pile };
        }, 2f, 0, "gap");

        /// <summary>
        /// Takes the next plank from the origin and walks it to the gap: 0.6 s for the pick-up and
        /// 3 s for it to be laid.
        /// </summary>
        void CarryNextPlank()
        {
            Walk(Vector3.zero);
            PlayerRig.AimAt(PileAt);
            PlayerRig.Interact();
            Engine.Run(0.6f);
            Walk(GapAt - Vector3.up * 0.5f);
            Engine.Run(3f);
        }

        [Fact]
        public void TheKnifeCutsTheRopeThePlanksAreLaidSlotBySlotAndTheLastEndsThePuzzle()
        {
            Events("Tied", "Bridge");
            var pile = Pile();
            var gap = Gap();
            Engine.Frame();
            // The first use only runs the investigate event, and the second, still without the
            // knife, gives no plank.
            Use(pile);
            Engine.Frame();
            Assert.True(Ran("Tied"));
            Use(pile);
            Assert.False(Cam.HasPickupablePlank);

            Hold(_knife);
            Use(pile);
            // Using the knife hides the rope, takes the knife out of the inventory and posts the
            // cut sound once.
            Assert.False(pile.Rope.activeSelf);
            Assert.DoesNotContain(_knife, Inventory.PickedUpItems);
            Assert.Equal(1, Posted("Sfx/Cut"));

            Use(pile);
            Assert.True(Cam.HasPickupablePlank);
            Assert.Same(_planks[0], Cam.PickupablePlank);
            Engine.Run(1f);
            var eye = PlayerRig.Eye;
            Near(eye.position + eye.up * -0.3f + eye.forward * 0.8f, _planks[0].ParentObject.transform.position);

            Walk(GapAt - Vector3.up * 0.5f);
            Engine.Run(3f);
            Assert.False(Cam.HasPickupablePlank);
            // The first plank goes to Slot0 (within 0.1) and its board is hidden. The bridge is
            // not finished yet.
            Near(gap.PlacedPlanks[0].transform.position, _planks[0].ParentObject.transform.position, 0.1f);
            Assert.False(_planks[0].gameObject.activeSelf);
            Assert.False(Ran("Bridge"));

            CarryNextPlank();
            Near(gap.PlacedPlanks[1].transform.position, _planks[1].ParentObject.transform.position, 0.1f);
            // The second plank fills the last slot, which fires Bridge, marks the pile done and
            // switches the gap off.
            Assert.True(Ran("Bridge"));
            Assert.True(pile.PuzzleIsDone);
            Assert.False(gap.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void BackDropsTheCarriedPlankAndAFinishedBridgeComesBackFromASaveWithoutItsEvent()
        {
            Events("Bridge");
            Pile();
            var gap = Gap();
            Hold(_knife);
            Use(_pile);
            Use(_pile);
            Engine.Run(0.6f);
            // Pressing and releasing Back drops the plank, and the test checks that its rigidbody
            // falls under gravity again.
            PlayerRig.Press("Back");
            PlayerRig.Press("Back", false);
            Assert.False(Cam.HasPickupablePlank);
            Assert.True(_planks[0].Rigidbody.useGravity);

            CarryNextPlank();
            CarryNextPlank();
            Assert.True(Ran("Bridge"));
            // Clearing the flag means a false Ran("Bridge") below shows the rebuilt gap did not
            // fire its event again.
            global::Director.Manuscriptor.SetFlag("Bridge", false);
            Object.Destroy(gap.gameObject);
            // This frame lets the destroy happen, so the gap's state goes to the save before the
            // gap is rebuilt.
            Engine.Frame();
            gap = Gap();
            Engine.Frame();
            // The rebuilt gap comes back finished: it shows the pre-placed plank and stays
            // inactive.
            Assert.True(gap.PrePlacedPlank.activeSelf);
            Assert.False(gap.gameObject.activeSelf);
            Assert.False(Ran("Bridge"));
        }
    }
}
