/*
 * Builds three lake puzzles in code and tests them. The first is a lantern beam bounced through
 * mirrors hung in stone holes, the second is bone charms hung in holes and spun in a set order,
 * and the third is a box whose discs are turned by dragging the mouse. Each static builder makes
 * one puzzle and returns its pieces. The tests drive the player with Hold, Use, Send and Run, and
 * check story events and posted sounds; for saved builds they also check the state after Reload.
 */
using System.Linq;
using Director.Inventory;
using Fabric;
using Game.Lake;
using Game.Tests.Characters;
using UnityEngine;
using Xunit;
using Charm = Game.Lake.LakeCharmStonePuzzle.BoneCharmType;
using State = Characters.Player.MovementState.PlayerMovementState.MovementState;

namespace Game.Tests.Puzzles1;

// The lake: the moonbeam mirrors, the bone charms and the rotating box.
public class LakeTests : PuzzleTest
{
    // Five stone holes in an arc around the lantern; the lantern aims at hole 0 or 2, hole 1 at hole 3 or 2.
    static (LakeLantern lantern, LakeLensStoneHole[] holes) Lake(ItemData lanternItem, ItemData mirror) => Build(() =>
    {
        var puzzle = Make("LensPuzzle", Vector3.zero).AddComponent<LakeLensStonePuzzle>();
        var holes = Enumerable.Range(0, 5).Select(i =>
        {
            // x runs from -0.9 to 0.9 in steps of 0.45. z is 0.9 for holes 0 and 4, 1.5 for hole 2
            // and 1.3 for holes 1 and 3, so the holes curve around the lantern at z 1.
            var hole = Solid("Hole" + i, new Vector3(-0.9f + 0.45f * i, 1.5f, i % 4 == 0 ? 0.9f : i == 2 ? 1.5f : 1.3f), 0.2f).AddComponent<LakeLensStoneHole>();
            hole.LensItem = mirror;
            hole.HangingLens = Make("Mirror", hole.transform.position, Make("Pivot", hole.transform.position, hole.transform).transform);
            hole.HangingLens.SetActive(false);
            hole.BouncingLight = Lamp("Beam", hole.transform);
            Make("Ray", hole.transform.position, hole.BouncingLight.transform);
            return hole;
        }).ToArray();
        // The holes each hole can aim at: 0 to 1, 1 to 3 or 2, 2 to 3, 3 to 4, and 4 to 0. With
        // LensesInOrder as 0 to 4 below, the solving chain runs 0, 1, 2, 3, 4.
        foreach (var (i, targets) in new[] { (0, new[] { 1 }), (1, new[] { 3, 2 }), (2, new[] { 3 }), (3, new[] { 4 }), (4, new[] { 0 }) })
            holes[i].OtherLenses = targets.Select(t => holes[t]).ToList();
        var lantern = Solid("Lantern", new Vector3(0f, 1.2f, 1f), 0.3f).AddComponent<LakeLantern>();
        (lantern.LanternItem, lantern.LakeLensPuzzle, lantern.OnLanternPlaceEvent) = (lanternItem, puzzle, "LanternPlaced");
        lantern.LanternLodGroup = Make("LanternLod", lantern.transform.position, lantern.transform);
        lantern.LanternModel = Model("LanternModel", lantern.transform.position, lantern.LanternLodGroup.transform, 2);
        lantern.LanternTop = Model("LanternTop", lantern.transform.position, lantern.LanternLodGroup.transform, 2);
        (lantern.LensLight, lantern.CookieLight) = (Lamp("MoonLight", lantern.transform, 2f), Lamp("Cookie", lantern.transform));
        Make("Ray", lantern.transform.position, lantern.LensLight.transform);
        (lantern.BowlAnimation, lantern.BowlSound, lantern.EmissiveMaterial) = (Clip("bowl"), Sound("Lake/Bowl"), Glow());
        // The lantern can aim only at hole 0 or hole 2.
        lantern.Lenses = new[] { holes[0], holes[2] }.ToList();
        (puzzle.LensesInOrder, puzzle.LakeLantern, puzzle.SecretBox, puzzle.CompleteEvent) = (holes.ToList(), lantern, Make("SecretBox", new Vector3(0f, 0f, 3f)), "LakeSolved");
        return (lantern, holes);
    });

    [Fact]
    public void TheMoonbeamSentThroughEveryMirrorInOrderSolvesTheLake()
    {
        Story("LanternPlaced", "LakeSolved");
        var (lanternItem, mirror) = (Item("MoonLantern"), Item("Mirror"));
        var (lantern, holes) = Lake(lanternItem, mirror);
        Send("/LensPuzzle", "ActivateLensPuzzle");
        // Using the empty lantern only plays the bowl animation. With the lantern item held, the
        // lantern model appears and LanternPlaced runs.
        Use(lantern.gameObject);
        Assert.True(lantern.BowlAnimation.isPlaying);
        Hold(lanternItem);
        Use(lantern.gameObject);
        Assert.True(lantern.LanternLodGroup.activeSelf && Ran("LanternPlaced"));
        Assert.Equal(1, Posted("Lake/Bowl"));
        // Mirrors go into every hole except 3, so the chain stays broken until hole 3 gets one
        // below.
        foreach (var i in new[] { 0, 1, 2, 4 })
        {
            Hold(mirror);
            Use(holes[i].gameObject);
        }
        // Using a hung mirror moves it to its next target; hole 1, with targets 3 then 2, ends up
        // aimed at 2.
        Use(holes[1].gameObject);
        Run(2f);
        Assert.Same(holes[2], holes[1].LakeLensTarget);

        // The first use lights the lantern aimed at hole 2, and the beam's child ray is scaled in
        // z to the distance from lantern to hole.
        Use(lantern.gameObject);
        Run(2f);
        Assert.True(lantern.IsOn && lantern.LensLight.intensity == 2f);
        Assert.Same(holes[2], lantern.TargetLens);
        Assert.Equal(Vector3.Distance(lantern.transform.position, holes[2].transform.position), lantern.LensLight.transform.GetChild(0).localScale.z, 3);
        // A second use re-aims the lantern at hole 0 and lights hole 0's bounce, but the lake is
        // not solved because hole 3 is still empty.
        Use(lantern.gameObject);
        Run(2f);
        Assert.Same(holes[0], lantern.TargetLens);
        Assert.True(holes[0].BouncingLight.gameObject.activeSelf);
        Assert.False(Ran("LakeSolved"));

        Hold(mirror);
        Use(holes[3].gameObject);
        // The mirror in hole 3 completes the chain. The lake is solved at once and the lantern is
        // disabled.
        Assert.True(Ran("LakeSolved"));
        Assert.False(lantern.enabled);
        Run(3f);
        // Three seconds after solving, hole 4's mirror pivot faces a point 0.2 below the secret
        // box.
        var toBox = GameObject.Find("SecretBox").transform.position - Vector3.up * 0.2f - holes[4].HangingLens.transform.position;
        Assert.Equal(0f, Vector3.Angle(toBox, holes[4].HangingLens.transform.parent.forward), 0);
        // Using a hole after the solve leaves its mirror hung.
        Use(holes[3].gameObject);
        Assert.True(holes[3].HangingLens.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheBeamOnTheFirstStoneOfALiveLakeWithNoMirrorsDoesNotSolveIt()
    {
        Story("LakeSolved");
        var lanternItem = Item("MoonLantern");
        var (lantern, holes) = Lake(lanternItem, Item("Mirror"));
        // No mirrors are hung and no activation message is sent; placing, lighting and re-aiming
        // at hole 0 must not solve the lake.
        Hold(lanternItem);
        Use(lantern.gameObject);
        Use(lantern.gameObject);
        Run(2f);
        Use(lantern.gameObject);
        Run(2f);
        Assert.Same(holes[0], lantern.TargetLens);
        Assert.False(Ran("LakeSolved"));
        Assert.Empty(Engine.Exceptions);
    }

    // Five holes in a row, each wanting its own charm (A to E), to be spun in the order C, A, E, B, D.
    static (LakeCharmStonePuzzle puzzle, LakeCharmStoneHole[] holes) Charms(ItemData[] charms, bool saved = false) => Build(() =>
    {
        var puzzle = Make("CharmPuzzle", Vector3.zero).AddComponent<LakeCharmStonePuzzle>();
        // Hole i wants charm (Charm)i, and the spin order C, A, E, B, D means spinning holes 2, 0,
        // 4, 1, 3.
        puzzle.CharmsInOrder = new[] { Charm.C, Charm.A, Charm.E, Charm.B, Charm.D }.ToList();
        (puzzle.RotateEvent, puzzle.EndEvent, puzzle.CompletionSound) = ("CharmsSpin", "CharmsBurned", Sound("Lake/Burned"));
        var holes = Enumerable.Range(0, 5).Select(i =>
        {
            var hole = Solid("CharmHole" + i, new Vector3(-0.6f + 0.3f * i, 1.6f, 1f), 0.2f, puzzle.transform).AddComponent<LakeCharmStoneHole>();
            (hole.LakeStonePuzzle, hole.CorrectCharmType) = (puzzle, (Charm)i);
            // Every hole gets all eight charm items and a hidden model for each, through the
            // BoneCharmA to BoneCharmH fields, so any charm, right or wrong, can be hung and
            // shown.
            for (int c = 0; c < 8; c++)
            {
                typeof(LakeCharmStoneHole).GetField("BoneCharm" + (char)('A' + c)).SetValue(hole, charms[c]);
                var model = Make("Charm" + (char)('A' + c), hole.transform.position, hole.transform);
                model.SetActive(false);
                typeof(LakeCharmStoneHole).GetField("BoneCharm" + (char)('A' + c) + "Model").SetValue(hole, model);
            }
            (hole.LoopParticleSystem, hole.ExplodeParticleSystem) = (Make("Loop", Vector3.zero, hole.transform, typeof(ParticleSystem)), Make("Burst", Vector3.zero, hole.transform));
            hole.ParticleLight = Lamp("Glow", hole.transform).gameObject;
            hole.ParticleLight.AddComponent<LightFader>();
            if (saved) Saved(hole.gameObject, "CharmHole" + i);
            // Holes 0 to 4 are also stored on the puzzle's LakeCharmStoneHoleA to
            // LakeCharmStoneHoleE fields.
            typeof(LakeCharmStonePuzzle).GetField("LakeCharmStoneHole" + (char)('A' + i)).SetValue(puzzle, hole);
            return hole;
        }).ToArray();
        return (puzzle, holes);
    });

    static ItemData[] CharmItems() => Enumerable.Range(0, 8).Select(c => Item("BoneCharm" + (char)('A' + c))).ToArray();

    /// <summary>
    /// Uses each hole in the given order, 0.2 s apart.
    /// </summary>
    void Spin(LakeCharmStoneHole[] holes, params int[] order)
    {
        foreach (var i in order)
        {
            Use(holes[i].gameObject);
            Run(0.2f);
        }
    }

    [Fact]
    public void TheRightCharmsHungAndSpunInOrderBurnAway()
    {
        Story("CharmsSpin", "CharmsBurned");
        var charms = CharmItems();
        var (puzzle, holes) = Charms(charms);
        Send("/CharmPuzzle", "ActivateCharmPuzzle");
        // Charm F (index 5) is wrong for hole 0. It still shows when hung, and a second use takes
        // it back into the bag.
        Hold(charms[5]);
        Use(holes[0].gameObject);
        Assert.True(holes[0].BoneCharmFModel.activeSelf);
        Use(holes[0].gameObject);
        Assert.False(holes[0].BoneCharmFModel.activeSelf);
        Assert.Contains(charms[5], Bag.PickedUpItems);
        for (int i = 0; i < 5; i++)
        {
            Hold(charms[i]);
            Use(holes[i].gameObject);
        }
        // Hanging all five right charms runs CharmsSpin. After 3.5 s the glow and loop effects are
        // on for spinning.
        Assert.True(Ran("CharmsSpin"));
        Run(3.5f);
        Assert.True(holes[0].ParticleLight.activeSelf && holes[0].LoopParticleSystem.activeSelf);

        // Holes 2, 0, 4, 1, 3 are spun, in charm order C, A, E, B, D. The charms burn, the holes'
        // colliders go off, and the glow fades two seconds later.
        Spin(holes, 2, 0, 4, 1, 3);
        Run(6f);
        Assert.True(Ran("CharmsBurned"));
        Assert.Equal(1, Posted("Lake/Burned"));
        Assert.All(holes, h => Assert.False(h.BoneCharmAModel.activeSelf || h.BoneCharmEModel.activeSelf || h.GetComponent<Collider>().enabled));
        Run(2f);
        Assert.False(holes[0].ParticleLight.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AWrongSpinRestartsTheOrder()
    {
        Story("CharmsBurned");
        var (puzzle, holes) = Charms(CharmItems());
        // EnterRotatingState goes straight to spinning without hanging any charms.
        Send("/CharmPuzzle", "EnterRotatingState");
        Run(3.5f);
        // The order 2, 1, 0, 4, 3 goes wrong at its second spin, so nothing burns even after 9 s.
        Spin(holes, 2, 1, 0, 4, 3);
        Run(9f);
        Assert.False(Ran("CharmsBurned"));
        Spin(holes, 2, 0);
        // The puzzle is activated and put back into rotation before the right order burns the
        // charms.
        Send("/CharmPuzzle", "ActivateCharmPuzzle");
        Send("/CharmPuzzle", "EnterRotatingState");
        Run(3.5f);
        Spin(holes, 2, 0, 4, 1, 3);
        Run(6f);
        Assert.True(Ran("CharmsBurned"));
    }

    [Fact]
    public void AWrongCharmComesBackFromTheSaveAsItselfAndIsTakenBackAsItself()
    {
        var charms = CharmItems();
        var (puzzle, holes) = Charms(charms, saved: true);
        Send("/CharmPuzzle", "ActivateCharmPuzzle");
        Hold(charms[5]);
        Use(holes[0].gameObject);

        (puzzle, holes) = Reload(puzzle.gameObject, () => Charms(charms, saved: true));
        Assert.True(holes[0].BoneCharmFModel.activeSelf);
        Assert.False(holes[0].BoneCharmAModel.activeSelf);
        Use(holes[0].gameObject);
        Assert.Contains(charms[5], Bag.PickedUpItems);
        Assert.False(holes[0].BoneCharmFModel.activeSelf);
    }

    // The box with two discs on its face, right at 40 and -30 degrees about their z axes.
    static (RotatingBox box, GameObject[] discs) Box(bool saved = false) => Build(() =>
    {
        var box = Solid("RotatingBox", new Vector3(0f, 1.5f, 1.2f), 0.4f).AddComponent<RotatingBox>();
        (box.PlayerTarget, box.OpenAnimation, box.LeaveWhenDone) = (View(new Vector3(0f, 1.75f, 0.3f)), Clip("lid"), true);
        (box.RotateDiscSound, box.SolvedSound, box.OpenSound) = (Sound("Box/Disc"), Sound("Box/Solved"), Sound("Box/Open"));
        var discs = new[] { 40f, -30f }.Select((angle, i) =>
        {
            var disc = Solid("Disc" + i, new Vector3(-0.1f + 0.2f * i, 1.75f, 1f), 0.08f, box.transform).AddComponent<RotatingBoxDisc>();
            (disc.RotationMultiplier, disc.CorrectRotation) = (Vector3.forward, new Vector3(0f, 0f, angle));
            return disc;
        }).ToList();
        box.RotatingDiscs = discs;
        if (saved) Saved(box.gameObject, "RotatingBox");
        return (box, discs.Select(d => d.gameObject).ToArray());
    });

    // Holds Interact on the disc and moves the mouse sideways until it stands at the angle, then lets go.
    void Turn(GameObject disc, float angle)
    {
        Point(disc);
        PlayerRig.Press("Interact");
        var view = PlayerRig.Eye.rotation;
        // The mouse input has the opposite sign to the gap, so a positive gap sends -0.05 each
        // frame. Mathf.DeltaAngle keeps the gap within -180 to 180, and the loop stops within 1
        // degree of the angle.
        for (float gap; Mathf.Abs(gap = Mathf.DeltaAngle(disc.transform.localEulerAngles.z, angle)) > 1f;)
        {
            Rewired.ReInput.SetAxis("Mouse X", gap > 0f ? -0.05f : 0.05f);
            Engine.Frame();
        }
        Rewired.ReInput.SetAxis("Mouse X", 0f);
        Run(0.2f);
        // The view must not move while Interact is held on a disc, so the mouse only turns the
        // disc.
        Assert.Equal(view, PlayerRig.Eye.rotation);
        PlayerRig.Press("Interact", false);
        Engine.Frame();
    }

    [Fact]
    public void DiscsTurnedToTheirAnglesOpenTheRotatingBox()
    {
        var (box, discs) = Box(saved: true);
        Enter(box.gameObject);
        Assert.Equal(State.RotatingBox, Mode);
        Turn(discs[1], -30f);
        // Disc 1 is right at -30. Disc 0 stopped near 55 leaves the box unsolved, and the two
        // turns so far have paused the disc sound at least twice.
        Turn(discs[0], 55f);
        Assert.False(box.IsDone);
        Assert.True(Posted("Box/Disc", EventAction.PauseSound) >= 2);
        // Disc 0 near 45 solves the box, so the check allows a few degrees off 40 but not 15.
        Turn(discs[0], 45f);

        Assert.True(box.IsDone);
        Assert.Equal(1, Posted("Box/Solved"));
        Assert.False(discs[0].GetComponent<Collider>().enabled);
        // Within 1.1 s of solving the open animation plays, and with LeaveWhenDone set the player
        // is back in FPS after 1.5 s more.
        Run(1.1f);
        Assert.True(box.OpenAnimation.isPlaying);
        Assert.Equal(1, Posted("Box/Open"));
        Run(1.5f);
        Assert.Equal(State.FPS, Mode);

        (box, discs) = Reload(box.gameObject, () => Box(saved: true));
        Assert.True(box.IsDone && box.OpenAnimation.isPlaying);
        Assert.False(discs[0].GetComponent<Collider>().enabled);
        Assert.Empty(Engine.Exceptions);
    }
}
