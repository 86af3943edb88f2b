/*
 * Builds each house puzzle in code and drives the player through it. Each static builder (Safe,
 * Dial, TrapBox, Crane, Range, Projector) builds one puzzle and returns the pieces a test needs.
 * The tests then move the player rig with Enter, Click, Use, Hold, Walk and Run, and check puzzle
 * state, movement mode, posted sound events and story events. Builders that take a saved flag
 * register their objects with the save system, so a test can Reload them and check what survives.
 * Most tests end by asserting that the engine logged no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using Director.Inventory;
using Fabric;
using Game.House;
using Game.Tests.Characters;
using MireVia;
using SaveGame;
using UnityEngine;
using Xunit;
using State = Characters.Player.MovementState.PlayerMovementState.MovementState;

namespace Game.Tests.Puzzles1;

// The house: the attic safe, the dial-disc lock, the spirit-trap box, the cellar crane and cannon, the light
// projector, the pushable box, interact animations and investigate points.
public class HouseTests : PuzzleTest
{
    /// <summary>
    /// Camera spot shared by the close-up puzzles. The safe and dial builders set their
    /// PlayerTarget to a view from here.
    /// </summary>
    static readonly Vector3 Eye = new Vector3(0f, 1.75f, 0.3f);

    // The safe in front of the player, its four buttons in a row, the first and third the right ones.
    static (AtticSafe safe, GameObject[] buttons) Safe() => Build(() =>
    {
        var safe = Solid("Safe", new Vector3(0f, 1.75f, 1.2f), 0.4f).AddComponent<AtticSafe>();
        safe.PlayerTarget = View(Eye);
        safe.CompleteAnimation = Clip("open");
        safe.Buttons = Make("Buttons", Vector3.zero);
        (safe.OpenSound, safe.ResetSound) = (Sound("Safe/Open"), Sound("Safe/Reset"));
        safe.ButtonClickDistance = 0.02f;
        var buttons = Enumerable.Range(0, 4).Select(i => Solid("Button" + i, new Vector3(-0.15f + 0.1f * i, 1.75f, 1f), 0.06f, safe.Buttons.transform)).ToArray();
        foreach (var b in buttons) b.AddComponent<AtticSafeButton>().AtticSafe = safe;
        // Only buttons 0 and 2 are correct. The tests press them as 2 then 0 and as 0 then 2, and
        // both open the safe, so their order does not matter.
        safe.CorrectButtons = new List<AtticSafeButton> { buttons[0].GetComponent<AtticSafeButton>(), buttons[2].GetComponent<AtticSafeButton>() };
        return (safe, buttons);
    });

    [Fact]
    public void TheRightButtonsOpenTheAtticSafe()
    {
        var (safe, buttons) = Safe();
        Enter(safe.gameObject);
        Assert.Equal(State.Safe, Mode);

        Click(buttons[2]);
        Click(buttons[0], 1f);

        Assert.True(safe.IsDone);
        Assert.False(safe.gameObject.activeSelf);
        Assert.True(safe.CompleteAnimation.isPlaying);
        Assert.Equal(1, Posted("Safe/Open"));
        // The player is back in FPS mode only after a further two seconds, so the mode check has
        // to follow this Run.
        Run(2f);
        Assert.Equal(State.FPS, Mode);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AWrongSetOfButtonsPopsBackUp()
    {
        var (safe, buttons) = Safe();
        // Rest position of the wrong button, taken before any click so it can be compared after
        // the reset.
        var rest = buttons[1].transform.localPosition;
        Enter(safe.gameObject);

        // Button 0 is right and button 1 is wrong. After the wrong press the safe resets, two
        // Safe/Reset posts are expected, and both buttons are back at rest, one checked by
        // position and one by rotation.
        Click(buttons[0]);
        Click(buttons[1], 2f);

        Assert.False(safe.IsDone);
        Assert.Equal(2, Posted("Safe/Reset"));
        Assert.Equal(rest, buttons[1].transform.localPosition);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, buttons[0].transform.localRotation), 1);
        // After the reset, the correct pair still opens the safe, so a wrong press does not lock
        // it.
        Click(buttons[0]);
        Click(buttons[2], 1f);
        Assert.True(safe.IsDone);
    }

    // The dial lock: a panel with three discs; they open it on Pi, Theta and Sigma.
    static (PuzzleDial dial, GameObject[] discs) Dial(bool saved = false) => Build(() =>
    {
        var dial = Solid("DialPanel", new Vector3(0f, 1.75f, 1.2f), 0.4f).AddComponent<PuzzleDial>();
        dial.PlayerTarget = View(Eye);
        dial.CompletionAnimation = Clip("unlock");
        (dial.CompletionEvent, dial.CompleteSound) = ("DialOpened", Sound("Dial/Open"));
        // Disc i must end on settings[i]; how many clicks each disc needs shows up in the tests
        // below.
        var settings = new[] { PuzzleDial.DialSetting.Pi, PuzzleDial.DialSetting.Theta, PuzzleDial.DialSetting.Sigma };
        var discs = Enumerable.Range(0, 3).Select(i => Solid("Disc" + i, new Vector3(-0.1f + 0.1f * i, 1.75f, 1f), 0.06f, dial.transform)).ToArray();
        dial.PuzzleDials = discs.Select((d, i) =>
        {
            var disc = d.AddComponent<PuzzleDialDisc>();
            (disc.PuzzleDial, disc.CorrectSetting, disc.RotationSpeed) = (dial, settings[i], 400f);
            if (saved) Saved(d, "Disc" + i);
            return disc;
        }).ToList();
        if (saved) Saved(dial.gameObject, "Dial");
        return (dial, discs);
    });

    [Fact]
    public void DiscsTurnedToTheirSettingsSolveTheDialLock()
    {
        Story("DialOpened");
        var (dial, discs) = Dial();
        Enter(dial.gameObject);
        Assert.Equal(State.PuzzleDial, Mode);

        // From the start, disc 0 needs one click and disc 1 needs two, as this sequence solves the
        // lock; disc 2 is already on its setting.
        Click(discs[0]);
        Click(discs[1]);
        Assert.False(dial.IsDone);
        Click(discs[1]);

        Assert.True(dial.IsDone);
        Assert.True(Ran("DialOpened"));
        Assert.True(dial.CompletionAnimation.isPlaying);
        Assert.Equal(1, Posted("Dial/Open"));
        // Solving turns off every disc's collider, and after leaving, the panel's own collider as
        // well.
        Assert.All(discs, d => Assert.False(d.GetComponent<Collider>().enabled));
        Assert.Equal(180f, Quaternion.Angle(Quaternion.identity, discs[1].transform.localRotation), 0);
        Leave();
        Assert.Equal(State.FPS, Mode);
        Assert.False(dial.GetComponent<Collider>().enabled);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ADiscWrapsAfterFiveTurnsAndKeepsItsSettingInTheSave()
    {
        // Disc 0 and disc 1 get one and two clicks, as in the solving test; disc 2 gets one click,
        // which moves it off its start setting.
        var (dial, discs) = Dial(saved: true);
        Enter(dial.gameObject);
        Click(discs[2]);
        Click(discs[0]);
        Click(discs[1]);
        Click(discs[1]);
        Assert.False(dial.IsDone);
        Leave();

        (dial, discs) = Reload(dial.gameObject, () => Dial(saved: true));
        Enter(dial.gameObject);
        // Disc 2 has one click from before the save; three more leave it unsolved and the fourth
        // solves the lock. Five clicks in all bring it back to its start setting, so the disc
        // wraps around.
        for (int i = 0; i < 3; i++) Click(discs[2]);
        Assert.False(dial.IsDone);
        Click(discs[2]);
        Assert.True(dial.IsDone);
    }

    // The spirit-trap box with its 3 x 2 grid of tiles (the piece starts on the first), and its lamp.
    static (SpiritTrapBox box, SpiritTrapBoxLight lamp, GameObject[,] tiles) TrapBox(ItemData piece, ItemData lens, bool saved = false) => Build(() =>
    {
        var box = Solid("TrapBox", new Vector3(0f, 1.75f, 1.2f), 0.3f).AddComponent<SpiritTrapBox>();
        box.PlayerTarget = View(Eye);
        box.Tiles = Make("Tiles", Vector3.zero);
        // Tiles are indexed [x, y], with x 0 to 2 across and y 0 to 1 going up, so tiles[2, 1] is
        // the top-right tile.
        var tiles = new GameObject[3, 2];
        for (int y = 0; y < 2; y++)
        for (int x = 0; x < 3; x++)
            (tiles[x, y] = Solid($"Tile{x}{y}", new Vector3(-0.1f + 0.1f * x, 1.6f + 0.08f * y, 1f), 0.06f, box.Tiles.transform))
                .AddComponent<SpiritTrapBoxTile>().SpiritTrapBox = box;
        box.StartTile = tiles[0, 0].GetComponent<SpiritTrapBoxTile>();
        // The correct path is (0,0), (1,0), (1,1): the start tile, then one to the right, then one
        // up.
        box.CorrecTiles = new[] { tiles[0, 0], tiles[1, 0], tiles[1, 1] }.Select(t => t.GetComponent<SpiritTrapBoxTile>()).ToList();
        (box.NumberInX, box.NumberInY, box.PieceSpeed, box.TimeBeforeFinish) = (3, 2, 2f, 0.5f);
        box.Piece = Make("Piece", tiles[0, 0].transform.position);
        // The piece and the trap start hidden. Placing the piece item shows the piece, and the
        // finished box shows the trap.
        box.Piece.SetActive(false);
        box.SpiritTrap = Make("SpiritTrap", Vector3.zero);
        box.SpiritTrap.SetActive(false);
        (box.PieceItem, box.OpenAnimation, box.OnOpenEvent) = (piece, Clip("lid"), "TrapOpened");
        (box.InvestigateEmptyEvent, box.InvestigatePieceEvent, box.InvestigateGridEvent) = ("Empty", "PieceOnly", "GridOnly");
        box.FinishSound = Sound("Trap/Finish");

        var lamp = Solid("TrapLamp", new Vector3(0.6f, 1.5f, 0.8f), 0.2f).AddComponent<SpiritTrapBoxLight>();
        (lamp.SpiritTrapBox, lamp.GridProjectorItem, lamp.LightFadeSpeed, lamp.NeedLensEvent) = (box, lens, 10f, "NeedLens");
        lamp.GridProjectorModel = Model("Lens", lamp.transform.position, lamp.transform);
        lamp.GridProjectorModel.SetActive(false);
        lamp.LightWithGrid = Lamp("GridLight", lamp.transform, 2f);
        lamp.LightWithoutGrid = Lamp("PlainLight", lamp.transform);
        lamp.LensEmissiveMaterial = Glow();
        lamp.Lamp = Make("Wick", lamp.transform.position, lamp.transform).AddComponent<Candle>();
        lamp.Lamp.FlameOld = Lamp("Flame", lamp.Lamp.transform);
        // Only the lamp joins the save, and it registers on Start.
        if (saved)
        {
            Saved(lamp.gameObject, "TrapLamp");
            lamp.GetComponent<Saveable>().RegisterOn = Saveable.RegisterEvent.Start;
        }
        return (box, lamp, tiles);
    });

    (SpiritTrapBox box, SpiritTrapBoxLight lamp, GameObject[,] tiles) ReadyTrapBox()
    {
        var (piece, lens) = (Item("Piece"), Item("GridLens"));
        var trap = TrapBox(piece, lens);
        Hold(piece);
        Use(trap.box.gameObject);
        Use(trap.lamp.gameObject);
        Hold(lens);
        Use(trap.lamp.gameObject);
        Enter(trap.box.gameObject);
        return trap;
    }

    [Fact]
    public void ThePieceMovedOverTheRightTilesOpensTheSpiritTrapBox()
    {
        Story("Empty", "PieceOnly", "NeedLens", "TrapOpened");
        var (piece, lens) = (Item("Piece"), Item("GridLens"));
        var (box, lamp, tiles) = TrapBox(piece, lens);
        // With nothing held, the box runs Empty. Holding the piece places it and takes it out of
        // the bag; with only the piece in place, another use runs PieceOnly.
        Use(box.gameObject);
        Assert.True(Ran("Empty"));
        Hold(piece);
        Use(box.gameObject);
        Assert.True(box.Piece.activeSelf);
        Assert.DoesNotContain(piece, Bag.PickedUpItems);
        Use(box.gameObject);
        Assert.True(Ran("PieceOnly"));

        // The first use lights the plain lamp, at intensity 1 after half a second. A second use
        // without the lens runs NeedLens.
        Use(lamp.gameObject);
        Run(0.5f);
        Assert.Equal(1f, lamp.LightWithoutGrid.intensity, 2);
        Use(lamp.gameObject);
        Assert.True(Ran("NeedLens"));
        Hold(lens);
        Use(lamp.gameObject);
        // With the lens fitted, the grid light and lens model are on and the top-right tile is
        // active.
        Assert.True(lamp.LightWithGrid.gameObject.activeSelf && lamp.GridProjectorModel.activeSelf);
        Assert.True(tiles[2, 1].activeSelf);

        Enter(box.gameObject);
        Assert.Equal(State.SpiritBox, Mode);
        // The piece starts on (0,0), so clicking (1,0) and then (1,1) follows the path and leaves
        // the piece on the last tile.
        Click(tiles[1, 0]);
        Click(tiles[1, 1]);
        Assert.Equal(tiles[1, 1].transform.position, box.Piece.transform.position);
        Assert.Equal(1, Posted("Trap/Finish"));
        Assert.False(box.IsDone);
        // Timeline after the last tile: IsDone after 0.5 s, the trap shown by 0.8 s, and FPS mode
        // by 1.8 s.
        Run(0.5f);
        Assert.True(box.IsDone && Ran("TrapOpened") && box.OpenAnimation.isPlaying);
        Run(0.3f);
        Assert.True(box.SpiritTrap.activeSelf);
        Run(1f);
        Assert.Equal(State.FPS, Mode);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AWrongTileRestartsTheTileSequence()
    {
        var (box, _, tiles) = ReadyTrapBox();
        // This run starts on (0,1), off the path, and the box stays unsolved even though the
        // clicks after it touch path tiles.
        foreach (var (x, y) in new[] { (0, 1), (1, 1), (1, 0), (1, 1) }) Click(tiles[x, y]);
        Run(1f);
        Assert.False(box.IsDone);
        // This run ends with (0,0), (1,0), (1,1), the whole path in order, and solves the box, so
        // a wrong step sends the sequence back to its start.
        foreach (var (x, y) in new[] { (1, 0), (0, 0), (1, 0), (1, 1) }) Click(tiles[x, y]);
        Run(1f);
        Assert.True(box.IsDone);
    }

    [Fact]
    public void TheLampComesBackFromTheSaveLitThroughItsLens()
    {
        var (piece, lens) = (Item("Piece"), Item("GridLens"));
        var (_, lamp, _) = TrapBox(piece, lens, saved: true);
        Use(lamp.gameObject);
        Hold(lens);
        Use(lamp.gameObject);
        Run(0.5f);

        (_, lamp, var tiles) = Reload(lamp.gameObject, () => TrapBox(piece, lens, saved: true));
        Assert.True(lamp.LightWithGrid.gameObject.activeSelf && lamp.GridProjectorModel.activeSelf);
        Assert.True(tiles[2, 1].activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    // The cellar crane over the cannon: its crate starts down in the middle.
    static (CellarCrane crane, GameObject upDown, GameObject sideways, CannonShooter cannon) Crane(bool saved = false) => Build(() =>
    {
        var cannon = Make("CannonLoader", new Vector3(3f, 1f, 3f), Make("Cannon", new Vector3(3f, 1f, 3f)).transform, typeof(BoxCollider)).AddComponent<CannonShooter>();
        var crane = Make("Crane", new Vector3(0f, 3f, 3f)).AddComponent<CellarCrane>();
        // Each name is both a 0.5 s clip on the crane and the value of the matching AnimationName
        // field set below, so the tests check IsPlaying by the same name.
        var names = new[] { "MiddleUp", "MiddleDown", "LowerUp", "LowerDown", "AlreadyUp", "MiddleToUpper", "UpperToMiddle", "MiddleToLower", "LowerToMiddle", "CantMoveSideways" };
        Clips(crane.gameObject, 0.5f, false, names);
        // Type.GetField returns null for a name it can't find, so a renamed field makes this line
        // throw a NullReferenceException.
        foreach (var name in names) typeof(CellarCrane).GetField(name + "AnimationName").SetValue(crane, name);
        (crane.CannonShooter, crane.FirstUseEvent, crane.CraneHead) = (cannon, "CraneUsed", Make("Head", Vector3.zero, crane.transform));
        (crane.CantMoveCrankSound, crane.CrateSidewaysSound) = (Sound("Crane/Stuck"), Sound("Crane/Sideways"));
        var upDown = Solid("UpDownCrank", new Vector3(-0.3f, 1.5f, 0.8f), 0.15f, crane.transform);
        upDown.AddComponent<CellarCraneCrank>().CellarCrane = crane;
        var sideways = Solid("SidewaysCrank", new Vector3(0.3f, 1.5f, 0.8f), 0.15f, crane.transform);
        var crank = sideways.AddComponent<CellarCraneCrank>();
        (crank.CellarCrane, crank.SwitchSideways) = (crane, true);
        if (saved) Saved(crane.gameObject, "Crane");
        return (crane, upDown, sideways, cannon);
    });

    [Fact]
    public void TheCranksMoveTheCrateSidewaysOnlyWhenUpAndTheCrateDownInTheMiddleHidesTheCannon()
    {
        Story("CraneUsed");
        var (crane, upDown, sideways, cannon) = Crane();
        var animation = crane.GetComponent<Animation>();
        // The crate starts down in the middle, so the cannon starts hidden.
        Assert.False(cannon.gameObject.activeSelf);

        // From middle-down, the sideways crank only plays CantMoveSideways and posts Crane/Stuck.
        Use(sideways);
        Assert.True(animation.IsPlaying("CantMoveSideways"));
        Assert.Equal(1, Posted("Crane/Stuck"));
        // Each Run(0.6f) outlasts the 0.5 s clips, so the next crank use never lands
        // mid-animation.
        Run(0.6f);
        Use(upDown);
        Assert.True(animation.IsPlaying("MiddleUp") && Ran("CraneUsed"));
        Assert.True(cannon.gameObject.activeSelf);
        // This use comes while MiddleUp is still playing, and no Crane/Sideways is expected from
        // it.
        Use(sideways);
        Assert.Equal(0, Posted("Crane/Sideways"));
        // With the crate up, sideways uses go middle to upper, then upper back to middle.
        foreach (var clip in new[] { "MiddleToUpper", "UpperToMiddle" })
        {
            Run(0.6f);
            Use(sideways);
            Assert.True(animation.IsPlaying(clip));
        }
        Run(0.6f);
        // Lowering in the middle plays MiddleDown and hides the cannon again.
        Use(upDown);
        Assert.True(animation.IsPlaying("MiddleDown"));
        Assert.False(cannon.gameObject.activeSelf);
    }

    [Fact]
    public void TheCraneComesBackFromTheSaveWhereItWas()
    {
        var (crane, upDown, sideways, cannon) = Crane(saved: true);
        // Up, then sideways, leaves the crate up at the upper position when the save is taken.
        Use(upDown);
        Run(0.6f);
        Use(sideways);
        Run(0.6f);

        (crane, upDown, sideways, _) = Reload(crane.gameObject, () => Crane(saved: true));
        Run(0.5f);
        // GameObject.Find only returns active objects, so this checks the loader is shown after
        // the reload, in line with the crate being up.
        Assert.True(GameObject.Find("CannonLoader") != null);
        Use(sideways);
        // The next sideways use plays UpperToMiddle, so the save kept the upper position.
        Assert.True(crane.GetComponent<Animation>().IsPlaying("UpperToMiddle"));
    }

    // The cannon (its loader reaching to the player) with its bottle stand at the player's right, and a target and
    // a wall down its barrel (+x). A carried bottle floats 0.2 in front of the eye.
    static (CannonShooter cannon, GameObject bottle, GameObject target) Range(ItemData spring, bool saved = false) => Build(() =>
    {
        var mount = Make("Cannon", new Vector3(0f, 1.5f, 0.55f));
        var loader = Make("CannonLoader", mount.transform.position, mount.transform, typeof(BoxCollider));
        loader.layer = 8;
        var box = loader.GetComponent<BoxCollider>();
        (box.isTrigger, box.size) = (true, new Vector3(1f, 0.6f, 0.8f));
        Make("SteeringHandle", new Vector3(-0.6f, 1.8f, 0.55f), mount.transform);
        var cannon = loader.AddComponent<CannonShooter>();
        cannon.StandTransform = Make("Stand", Vector3.zero).transform;
        cannon.Animation = Clips(Make("Barrel", mount.transform.position, mount.transform), 0.5f, false, "Break", "Fire", "Reset");
        (cannon.BrokenAnimationName, cannon.ShootAnimationName, cannon.ResetAnimationName) = ("Break", "Fire", "Reset");
        (cannon.RepairedSpring, cannon.BreakingSpring, cannon.SpringNotBreak) = (Make("NewSpring", Vector3.zero), Make("BreakingSpring", Vector3.zero), Make("OldSpring", Vector3.zero));
        cannon.RepairedSpring.SetActive(false);
        cannon.ObjectRotationAngles = new Vector3(0f, 0f, -90f);
        (cannon.IsBrokenEvent, cannon.BreaksDownEvent, cannon.FixedEvent, cannon.SpringItem) = ("CannonBroken", "CannonBreaks", "CannonFixed", spring);
        (cannon.ShootSound, cannon.BreakSound, cannon.LoadBottleSound) = (Sound("Cannon/Shoot"), Sound("Cannon/Break"), Sound("Cannon/Load"));

        var stand = Make("BottleStand", new Vector3(0.8f, 1.2f, 0.1f)).AddComponent<BottleDispenser>();
        var bottle = Make("Bottle", stand.transform.position, stand.transform, typeof(BoxCollider));
        bottle.tag = "Pickupable";
        bottle.GetComponent<BoxCollider>().size = Vector3.one * 0.1f;
        bottle.AddComponent<PickupableDynamic>().RigidbodyMass = 1f;
        var glass = bottle.AddComponent<BreakableBottle>();
        (glass.Dispenser, glass.BreakingGlassSound, glass.Particle) = (stand, Sound("Bottle/Break"), Make("Shards", Vector3.zero));
        glass.Particle.SetActive(false);

        // The target is at x 1.5 and the wall at x 2.4, along the barrel's +x. A shot that reaches
        // the target plays Wobble on it.
        var target = Make("Target", new Vector3(1.5f, 1.6f, 0.55f), null, typeof(BoxCollider), typeof(Rigidbody));
        (target.GetComponent<BoxCollider>().isTrigger, target.GetComponent<BoxCollider>().size) = (true, new Vector3(0.6f, 0.4f, 0.6f));
        var hit = target.AddComponent<ShootTrigger>();
        (hit.Animation, hit.Rigidbody, hit.FirstAnimation, hit.SecondAnimation) = (Clips(target, 0.3f, false, "Wobble", "Topple"), target.GetComponent<Rigidbody>(), "Wobble", "Topple");
        Make("Wall", new Vector3(2.4f, 1.5f, 0.55f), null, typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(0.4f, 3f, 3f);
        if (saved) Saved(loader, "Cannon");
        return (cannon, bottle, target);
    });

    // Walks to the bottle, takes it and carries it back into the cannon's loader.
    void LoadBottle(CannonShooter cannon, GameObject bottle)
    {
        // Stops 0.4 short of the bottle along x, at floor height, before taking it.
        Walk(new Vector3(bottle.transform.position.x - 0.4f, 0f, bottle.transform.position.z));
        Use(bottle);
        Assert.True(Cam.HasPickupable);
        Walk(Vector3.zero);
        PlayerRig.AimAt(cannon.transform.position);
        // One second for the carried bottle to reach the loader; afterwards the bottle is parented
        // to the cannon and no longer carried.
        Run(1f);
    }

    /// <summary>
    /// Uses the cannon, waits a second for Shoot mode, then interacts to fire. The flight of the
    /// bottle is left to the caller's Run.
    /// </summary>
    void Fire(CannonShooter cannon)
    {
        Use(cannon.gameObject);
        Run(1f);
        Assert.Equal(State.Shoot, Mode);
        PlayerRig.Interact();
    }

    void LeaveCannon()
    {
        // Pressing and releasing Back, then 1.5 s, takes the player off the cannon before the next
        // walk.
        PlayerRig.Press("Back");
        PlayerRig.Press("Back", false);
        Run(1.5f);
    }

    [Fact]
    public void TheCannonBreaksOnItsFirstShotIsMendedWithTheSpringAndItsBottlesBreakAndReturn()
    {
        Story("CannonBreaks", "CannonBroken", "CannonFixed");
        var spring = Item("Spring");
        var (cannon, bottle, target) = Range(spring);
        // Where the bottle starts on its stand; a broken bottle is expected back at this exact
        // position.
        var stand = bottle.transform.position;

        LoadBottle(cannon, bottle);
        Assert.False(Cam.HasPickupable);
        Assert.Same(cannon.transform, bottle.transform.parent);
        Assert.Equal(1, Posted("Cannon/Load"));
        // The first shot breaks the cannon. The bottle drops below y 0.2 without breaking, and the
        // target is not hit.
        Fire(cannon);
        Assert.True(Ran("CannonBreaks") && cannon.Animation.IsPlaying("Break"));
        Assert.Equal(1, Posted("Cannon/Break"));
        Run(1.5f);
        Assert.Equal(0, Posted("Bottle/Break"));
        Assert.True(bottle.transform.position.y < 0.2f);
        Assert.False(target.GetComponent<Animation>().isPlaying);
        LeaveCannon();

        LoadBottle(cannon, bottle);
        Fire(cannon);
        // A shot while broken runs CannonBroken.
        Assert.True(Ran("CannonBroken"));
        LeaveCannon();
        Walk(Vector3.zero);
        Hold(spring);
        Use(cannon.gameObject);
        // Holding the spring mends the cannon, showing the new spring and hiding the old one.
        Assert.True(Ran("CannonFixed") && cannon.RepairedSpring.activeSelf && !cannon.SpringNotBreak.activeSelf);

        Fire(cannon);
        // Of the three firings so far, two have posted Cannon/Shoot.
        Assert.Equal(2, Posted("Cannon/Shoot"));
        Run(0.2f);
        Assert.True(target.GetComponent<Animation>().IsPlaying("Wobble"));
        Run(1f);
        Assert.Equal(1, Posted("Bottle/Break"));
        // After hitting, the bottle breaks once and is returned to the stand.
        Assert.Equal(stand, bottle.transform.position);
        LeaveCannon();

        LoadBottle(cannon, bottle);
        Fire(cannon);
        Run(1.5f);
        // A second hit leaves the target inactive.
        Assert.False(target.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheCannonSavedJustAfterAShotFiresAgainAfterLoading()
    {
        Story("CannonBroken");
        var spring = Item("Spring");
        var (cannon, bottle, _) = Range(spring, saved: true);
        LoadBottle(cannon, bottle);
        Fire(cannon);
        PlayerRig.Press("Back");
        PlayerRig.Press("Back", false);
        // The save is taken about 0.3 s after the first shot, while the player is still leaving
        // the cannon.
        Run(0.3f);

        (cannon, bottle, _) = Reload(cannon.transform.parent.gameObject, () => Range(spring, saved: true));
        LoadBottle(cannon, bottle);
        Fire(cannon);
        // The next shot after loading runs CannonBroken, so the break survived the save.
        Assert.True(Ran("CannonBroken"));
    }

    // The light projector with three slides, its crank, the lens holder and the picture disc holder.
    static (LightProjector projector, GameObject crank, GameObject lens, GameObject disc, Light[] slides) Projector(ItemData lensItem, ItemData discItem) => Build(() =>
    {
        var projector = Model("Projector", new Vector3(0f, 1f, 3f)).AddComponent<LightProjector>();
        projector.Pictures = Make("Slides", projector.transform.position, projector.transform);
        // Three slides under Pictures. The test expects slide 1 to be lit first and slide 2 after
        // one turn of the disc.
        var slides = Enumerable.Range(0, 3).Select(i => Lamp("Slide" + i, projector.Pictures.transform)).ToArray();
        (projector.EmptyPicture, projector.BlurredPicture, projector.OnlyGridPicture) = (Lamp("Empty", projector.transform), Lamp("Blurred", projector.transform), Lamp("Grid", projector.transform));
        (projector.BoxEmissiveMaterial, projector.LensEmissiveMaterial) = (Glow(), Glow());
        (projector.LightStartupFadeSpeed, projector.LightFadeSpeed, projector.LightEndFadeSpeed) = (4f, 8f, 8f);
        (projector.RunningSound, projector.PictureSwitchSound) = (Sound("Projector/Running"), Sound("Projector/Switch"));

        var crank = Solid("ProjectorCrank", new Vector3(-0.3f, 1.5f, 0.8f), 0.15f).AddComponent<LightProjectorCrank>();
        (crank.LightProjector, crank.TurnOnAnimation, crank.StartEvent) = (projector, Clip("crank"), "ProjectorOn");
        var lens = Solid("LensHolder", new Vector3(0f, 1.5f, 0.8f), 0.15f).AddComponent<LightProjectorCylinder>();
        var disc = Solid("DiscHolder", new Vector3(0.3f, 1.5f, 0.8f), 0.15f).AddComponent<LightProjectorPictures>();
        (lens.LightProjector, lens.LightProjectorPictures, lens.GridCylinderItem) = (projector, disc, lensItem);
        lens.GridCylinderModel = Model("LensModel", lens.transform.position, lens.transform);
        lens.GridCylinderModel.SetActive(false);
        (disc.LightProjector, disc.LightProjectorCylinder, disc.PictureDiscItem) = (projector, lens, discItem);
        (disc.RotationSpeed, disc.RotationSpeedChange) = (200f, 400f);
        disc.PictureDiscModel = Make("PictureDisc", disc.transform.position, disc.transform);
        disc.PictureDiscModel.SetActive(false);
        return (projector, crank.gameObject, lens.gameObject, disc.gameObject, slides);
    });

    [Fact]
    public void TheProjectorShowsTheSlidesOfItsTurnedDiscThroughItsLens()
    {
        Story("ProjectorOn");
        var (lensItem, discItem) = (Item("GridCylinder"), Item("PictureDisc"));
        var (projector, crank, lens, disc, slides) = Projector(lensItem, discItem);
        // Fitting the lens and then the disc takes both items out of the bag.
        Hold(lensItem);
        Use(lens);
        Hold(discItem);
        Use(disc);
        Assert.True(projector.HasLens && projector.HasPictures);
        Assert.Empty(Bag.PickedUpItems);
        Run(1f);

        // Cranking turns the projector on and runs ProjectorOn. After 1.2 s the running sound has
        // been posted and slide 1 is lit at intensity 2.
        Use(crank);
        Assert.True(projector.IsOn && Ran("ProjectorOn"));
        Run(1.2f);
        Assert.Equal(1, Posted("Projector/Running"));
        Assert.True(slides[1].enabled);
        Assert.Equal(2f, slides[1].intensity);

        // Using the disc while the projector runs switches from slide 1 to slide 2 within 1.5 s
        // and turns the disc model 90 degrees.
        Use(disc);
        Run(1.5f);
        Assert.False(slides[1].enabled);
        Assert.True(slides[2].enabled && slides[2].intensity == 2f);
        Assert.Equal(90f, Quaternion.Angle(Quaternion.identity, disc.GetComponent<LightProjectorPictures>().PictureDiscModel.transform.localRotation), 1);

        // Taking the lens out puts it back in the bag, turns the projector off and stops the
        // running sound. A second later no picture or slide is lit.
        Use(lens);
        Assert.Contains(lensItem, Bag.PickedUpItems);
        Assert.False(projector.HasLens || projector.IsOn);
        Assert.Equal(1, Posted("Projector/Running", EventAction.StopSound));
        Run(1f);
        Assert.False(projector.BlurredPicture.enabled || slides.Any(s => s.enabled));

        Hold(lensItem);
        Use(lens);
        Use(crank);
        Run(1.2f);
        Use(disc);
        Use(lens); // taken out while the slides still switch
        Run(1f);
        // Pulling the lens mid-switch also has to end the switch, with no slide left lit.
        Assert.False(projector.IsSwitching || slides.Any(s => s.enabled));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void HoldingInteractPushesTheBoxUntilItsClipEnds()
    {
        var box = Build(() =>
        {
            var crate = Solid("Crate", new Vector3(0f, 1.2f, 1f), 0.4f);
            Clips(crate, 1f, true, "Push");
            crate.AddComponent<PushableBox>().BoxSound = Sound("Box/Scrape");
            return crate;
        });
        // The Push clip is 1 s long; the test reads its state time to see how far the box has
        // moved.
        var state = box.GetComponent<Animation>()["Push"];
        PlayerRig.AimAt(box.transform.position);
        PlayerRig.Press("Interact");
        // Holding Interact for 0.5 s moves the clip to 0.5. Releasing pauses the clip and the
        // scrape sound, and 0.5 s more without input leaves the time where it was.
        Run(0.5f);
        PlayerRig.Press("Interact", false);
        Assert.Equal(0.5f, state.time, 1);
        Assert.Equal(1, Posted("Box/Scrape", EventAction.PauseSound));
        Run(0.5f);
        Assert.Equal(0.5f, state.time, 1);

        PlayerRig.Press("Interact");
        // Holding again unpauses the sound. After 0.8 s more the clip, now past its 1 s end, has
        // stopped, and a further release and interact post no second unpause.
        Run(0.8f);
        Assert.Equal(1, Posted("Box/Scrape", EventAction.UnpauseSound));
        PlayerRig.Press("Interact", false);
        PlayerRig.Interact();
        Assert.Equal(1, Posted("Box/Scrape", EventAction.UnpauseSound));
        Assert.False(box.GetComponent<Animation>().isPlaying);
    }

    [Theory]
    [InlineData(false, 3)]
    [InlineData(true, 1)]
    public void AClickPlaysTheAnimationAgainUnlessItIsOneTimeWhichTheSaveKeeps(bool oneTime, int plays)
    {
        GameObject Lever() => Build(() =>
        {
            var lever = Solid("Lever", new Vector3(0f, 1.5f, 1f), 0.2f);
            var animation = lever.AddComponent<InteractAnimation>();
            (animation.Animation, animation.AnimationSound, animation.IsOneTime) = (Clips(lever, 0.5f, false, "pull"), Sound("Lever/Pull"), oneTime);
            Saved(lever, "Lever");
            return lever;
        });
        var lever = Lever();
        Use(lever);
        Assert.True(lever.GetComponent<Animation>().isPlaying);
        Run(1f);
        Use(lever);
        Run(1f);
        lever = Reload(lever, Lever);
        Use(lever);
        Assert.Equal(plays, Posted("Lever/Pull"));
    }

    [Fact]
    public void InvestigatingAPointRunsItsEventAndTakesTheCloseUpView()
    {
        Story("LookedIn");
        var drawer = Build(() =>
        {
            var point = Solid("Drawer", new Vector3(0f, 1.2f, 1f), 0.3f).AddComponent<InvestigatePoint>();
            (point.PlayerTransform, point.InvestigateEvent) = (View(Eye), "LookedIn");
            return point.gameObject;
        });
        // Using the point runs its event and switches the player to Investigate mode.
        Use(drawer);
        Assert.True(Ran("LookedIn"));
        Assert.Equal(State.Investigate, Mode);
    }
}
