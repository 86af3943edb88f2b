/*
 * Each campfire puzzle is built inside Build from solid objects, view targets, clips and sounds,
 * then driven through the player rig and the Enter, Click, Use, Walk and Run helpers. The tests
 * check the movement mode, posted sound events, story events run and the states of the objects
 * involved. MusicBox and Locker return tuples of the puzzle and the parts a test must click. The
 * gates, flashlight and tree areas are built inline in their tests. Events a test expects are
 * first declared with Story, so Ran can report them.
 */
using System.Linq;
using Characters.Player;
using Director.Manuscript.Actions;
using Fabric;
using Game.CampFire;
using Game.Tests.Characters;
using MireVia;
using Rewired;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = Characters.Player.MovementState.PlayerMovementState.MovementState;

namespace Game.Tests.Puzzles1;

// The campfire: the music box, the locker dial, the code gate, the old gate, the flashlight and the fallen tree.
public class CampFireTests : PuzzleTest
{
    /// <summary>
    /// The view point set as PlayerTarget for the music box and the dial while the player is in
    /// their puzzle mode.
    /// </summary>
    static readonly Vector3 Eye = new Vector3(0f, 1.75f, 0.3f);

    // A music box with four keys and its crank; its tunes are keys 0, 2 and keys 1, 3, 0.
    static (MusicBox box, GameObject[] keys, GameObject crank) MusicBox() => Build(() =>
    {
        var box = Solid("MusicBox", new Vector3(0f, 1.5f, 1.2f), 0.4f).AddComponent<MusicBox>();
        (box.PlayerTarget, box.ButtonsParent, box.CrankModel) = (View(Eye), Make("Keys", Vector3.zero), Make("CrankModel", Vector3.zero));
        // The keys are laid along x at -0.15 + 0.1 × i, so key 0 is at -0.15 and key 3 at 0.15, a
        // hand's reach in front of Eye.
        var keys = Enumerable.Range(0, 4).Select(i => Solid("Key" + i, new Vector3(-0.15f + 0.1f * i, 1.75f, 1f), 0.06f, box.ButtonsParent.transform)).ToArray();
        // Each key's tone is named "Tone" plus its index, so posted events can be matched back to
        // keys.
        var buttons = keys.Select((k, i) => { var b = k.AddComponent<MusicBoxButton>(); b.ToneSound = Sound("Tone" + i); return b; }).ToArray();
        var crank = Solid("Crank", new Vector3(0.3f, 1.75f, 1f), 0.06f);
        box.Crank = crank.AddComponent<MusicBoxCrank>();
        // The index tunes become button arrays: tune 0 is keys 0 and 2, tune 1 is keys 1, 3 and 0.
        box.CorrectButtons = new[] { new[] { 0, 2 }, new[] { 1, 3, 0 } }.Select(t => new MusicBox.MusicBoxButtonArrays { array = t.Select(i => buttons[i]).ToArray() }).ToArray();
        // There is one marker per tune. Each turns 90 degrees about z when its tune is repeated.
        box.DoneButtons = new[] { Make("Marker0", Vector3.zero), Make("Marker1", Vector3.zero) }.ToList();
        (box.DoneButtonRotationAngles, box.DoneButtonRotationSpeed, box.OpenAnimation, box.OpenSound) = (new Vector3(0f, 0f, 90f), 900f, Clip("open"), Sound("MusicBox/Open"));
        (box.ButtonClickDistance, box.ButtonClickRotationSpeed, box.WaitBeforeReset, box.PauseBetweenPlay) = (0.02f, 900f, 0.1f, 0.1f);
        return (box, keys, crank);
    });

    /// <summary>
    /// The angle in degrees between the object's local rotation and none, so a marker turned by 90
    /// degrees reads 90.
    /// </summary>
    static float Turned(GameObject g) => Quaternion.Angle(Quaternion.identity, g.transform.localRotation);

    [Fact]
    public void RepeatingEachTuneTheCrankPlaysOpensTheMusicBox()
    {
        var (box, keys, crank) = MusicBox();
        Enter(box.gameObject);
        Assert.Equal(State.MusicBox, Mode);
        // Clicking the crank plays the current tune, posting Tone0 then Tone2. The 1.5 s gives the
        // tune time to finish.
        Click(crank, 1.5f);
        Assert.Equal(new[] { "Tone0", "Tone2" }, EventManager.Instance.Posted.Select(e => e.EventName).Where(n => n.StartsWith("Tone")));
        Click(keys[0]);
        Click(keys[2]);
        Assert.Equal(90f, Turned(box.DoneButtons[0]), 0);

        // The sequence 1, 2, 3, 0 leaves the tune at its second key, so the box stays unsolved.
        // The clean 1, 3, 0 then solves it.
        foreach (var k in new[] { 1, 2, 3, 0 }) Click(keys[k]);
        Assert.False(box.IsDone);
        foreach (var k in new[] { 1, 3, 0 }) Click(keys[k]);
        Assert.True(box.IsDone);
        Assert.True(box.OpenAnimation.isPlaying);
        Assert.Equal(1, Posted("MusicBox/Open"));
        Assert.Equal(90f, Turned(box.DoneButtons[1]), 0);
        // Leaving returns the player to FPS. The solved box's collider is off, so it cannot be
        // entered again.
        Leave();
        Assert.Equal(State.FPS, Mode);
        Assert.False(box.GetComponent<Collider>().enabled);
        Assert.Empty(Engine.Exceptions);
    }

    // The locker dial (face turned 9 degrees a step) and its two buttons; it wants 9, 18, then 9 again.
    static (LockerDial dial, GameObject left, GameObject right, CabinetDoor door) Locker() => Build(() =>
    {
        var door = Make("CabinetDoor", new Vector3(1f, 1f, 2f), null, typeof(BoxCollider)).AddComponent<CabinetDoor>();
        door.RotationSpeed = 360f;
        var dial = Solid("LockerDial", new Vector3(0f, 1.5f, 1.2f), 0.3f).AddComponent<LockerDial>();
        (dial.PlayerTarget, dial.LockerDoor, dial.LockerDialModel) = (View(Eye), door.gameObject, Make("DialFace", Vector3.zero));
        var (left, right) = (Solid("TurnLeft", new Vector3(-0.1f, 1.75f, 1f), 0.06f), Solid("TurnRight", new Vector3(0.1f, 1.75f, 1f), 0.06f));
        (dial.LockLeft, dial.LockRight) = (left.AddComponent<LockerDialLock>(), right.AddComponent<LockerDialLock>());
        dial.LockRight.RotateRight = true;
        (dial.CorrectAngles, dial.RotationSpeed, dial.ResetRotationSpeed) = (new[] { 0f, 9f, 18f, 9f }.ToList(), 90f, 180f);
        (dial.WaitAfterRotationTime, dial.WaitAfterFinishedTime, dial.ResetSound, dial.SolvedSound) = (0.1f, 0.2f, Sound("Dial/Reset"), Sound("Dial/Solved"));
        return (dial, left, right, door);
    });

    [Fact]
    public void EachStepOnTheNextAngleOpensTheLockerAndAWrongStepSpinsTheDialBack()
    {
        var (dial, left, right, door) = Locker();
        Enter(dial.gameObject);
        Assert.Equal(State.LockerDial, Mode);
        Assert.True(left.activeSelf && right.activeSelf);
        // Left, left and left reach 9, 18 and then 27 instead of 9. That third step posts the
        // reset once and spins the face back to 0.
        foreach (var b in new[] { left, left, left }) Click(b, 0.6f);
        Assert.Equal(1, Posted("Dial/Reset"));
        Assert.Equal(0f, Turned(dial.LockerDialModel), 1);

        foreach (var b in new[] { left, left }) Click(b, 0.6f);
        Assert.False(dial.IsDone);
        // After left, left the dial is at 18. Right brings it back to 9, the last angle, so the
        // dial is solved and the door starts turning.
        Click(right, 1f);
        Assert.True(dial.IsDone);
        Assert.Equal(1, Posted("Dial/Solved"));
        Assert.True(door.enabled);
        Assert.Equal(80f, door.transform.localEulerAngles.y, 0);
        Run(1f);
        Assert.Equal(State.FPS, Mode);
        // WaitAfterFinishedTime is 0.2 s, so after one second the player is back in FPS and the
        // dial's collider and buttons are off.
        Assert.False(dial.GetComponent<Collider>().enabled || left.activeSelf);
        Assert.Empty(Engine.Exceptions);
    }

    /// <summary>
    /// The key is held and inputString set for one frame, then released on the next. '5' maps to
    /// Alpha5, since the digit's offset from '0' is added to Alpha0.
    /// </summary>
    static void Type(char digit)
    {
        Input.SetKey(KeyCode.Alpha0 + (digit - '0'), true);
        Input.inputString = digit.ToString();
        Engine.Frame();
        Input.SetKey(KeyCode.Alpha0 + (digit - '0'), false);
        Engine.Frame();
    }

    [Fact]
    public void TheRightCodeTypedOrSetWithTheButtonsOpensTheGate()
    {
        Story("GateOpened");
        var (gate, screen, down) = Build(() =>
        {
            var lockObject = Solid("GateLock", new Vector3(0f, 1.5f, 1.2f), 0.3f);
            var gateLock = lockObject.AddComponent<NewGateLock>();
            (gateLock.EventOnOpen, gateLock.GateObject) = ("GateOpened", Make("Gate", new Vector3(0f, 1f, 2f)));
            // The gate's wing starts turned 90 degrees and the LOD's wing unturned. After opening,
            // the LOD wing reads 90, matching the main gate.
            Make("Wing", Vector3.zero, gateLock.GateObject.transform).transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
            gateLock.OtherLODs = new[] { Make("GateLod", Vector3.zero) }.ToList();
            Make("Wing", Vector3.zero, gateLock.OtherLODs[0].transform);
            // The UI's code screen, and its button that counts the last digit down.
            var code = GameObject.Find("/UI").GetComponent<GUIWindowHandler>().EnterLockCodeWindow.GetComponent<EnterLockCodeScreen>();
            return (gateLock, code, code.transform.Find("Number3/Down").GetComponent<Button>());
        });

        Use(gate.gameObject);
        Assert.True(screen.gameObject.activeSelf);
        // After 1235 the screen stays open, so that is not the code. One step down on the last
        // digit gives the code, and the screen closes and runs GateOpened.
        foreach (var digit in "1235") Type(digit);
        Assert.Equal("5", screen.TextNumbers[3].text);
        Assert.True(screen.gameObject.activeSelf);
        down.onClick.Invoke();
        Engine.Frame();
        Assert.False(screen.gameObject.activeSelf);
        Assert.True(Ran("GateOpened"));
        Assert.Equal(1, Posted("UI/CodeUnlock"));
        Run(0.6f);
        Assert.False(gate.gameObject.activeSelf);
        Assert.Equal(90f, gate.OtherLODs[0].transform.GetChild(0).localEulerAngles.y, 1);
    }

    /// <summary>
    /// Holding Interact for 1 s throws the crate hard enough to open the gate, which has a minimum
    /// force of 3. Holding for 0.2 s does not.
    /// </summary>
    [Theory]
    [InlineData(1f, true)]
    [InlineData(0.2f, false)]
    public void AHardThrowOpensTheOldGate(float charge, bool opens)
    {
        Story("Monologue", "OldGateOpens");
        var (gate, crate) = Build(() =>
        {
            var old = Solid("OldGate", new Vector3(0f, 1f, 1f), 2f);
            old.transform.localScale = new Vector3(1f, 1f, 0.2f);
            var gateLock = old.AddComponent<OldGateLock>();
            (gateLock.MinForceToOpen, gateLock.MinIntervalBetweenClicks, gateLock.InvestigateEventName, gateLock.OnOpenEventName) = (3f, 1f, "Monologue", "OldGateOpens");
            var box = Make("Crate", new Vector3(0.5f, 1f, 0f), null, typeof(BoxCollider));
            (box.tag, box.GetComponent<BoxCollider>().size) = ("Pickupable", Vector3.one * 0.1f);
            box.AddComponent<PickupableDynamic>().RigidbodyMass = 1f;
            return (gateLock, box);
        });
        Use(gate.gameObject);
        Assert.True(Ran("Monologue"));
        // Clearing the flag shows whether the next use runs the event again. Within
        // MinIntervalBetweenClicks of 1 s it does not; after Run(1f) it does.
        global::Director.Manuscriptor.SetFlag("Monologue", false);
        Use(gate.gameObject);
        Assert.False(Ran("Monologue"));
        Run(1f);
        Use(gate.gameObject);
        Assert.True(Ran("Monologue"));

        // The crate is picked up, then Interact is held for charge seconds and released, throwing
        // it at the gate.
        Use(crate);
        Run(0.6f);
        PlayerRig.AimAt(gate.transform.position);
        PlayerRig.Press("Interact");
        Run(charge);
        PlayerRig.Press("Interact", false);
        Run(1f);
        Assert.Equal(opens, Ran("OldGateOpens"));
        Assert.Equal(!opens, gate.gameObject.activeSelf);
    }

    [Fact]
    public void TakingTheFlashlightGivesThePlayerTheirLight()
    {
        var pickup = Build(() =>
        {
            var parent = Make("FlashlightOnTable", new Vector3(0f, 1f, 1f));
            // The pickup is the child. Taking it hides the parent it was given.
            Solid("Flashlight", parent.transform.position, 0.15f, parent.transform).AddComponent<PickupableFlashlight>().ParentObject = parent;
            return parent.transform.GetChild(0).gameObject;
        });
        Use(pickup);
        Assert.False(pickup.transform.parent.gameObject.activeSelf);
        // After 1.5 s the flashlight under the player's eye is enabled and its light is on.
        Run(1.5f);
        Assert.True(PlayerRig.Eye.GetComponentInChildren<FlashLight>().EnableFlashlight);
        Assert.True(PlayerRig.Eye.GetComponentInChildren<Light>().enabled);
    }

    static GameObject Area<T>(string name, Vector3 at) where T : Component
    {
        var area = Make(name, at, null, typeof(BoxCollider));
        (area.layer, area.GetComponent<BoxCollider>().isTrigger, area.GetComponent<BoxCollider>().size) = (2, true, new Vector3(2f, 2f, 2f));
        area.AddComponent<T>();
        return area;
    }

    [Fact]
    public void JumpingInTheTreeAreaRunsItsEventOnceInsteadOfAJump()
    {
        Story("TreeFalls");
        var area = Build(() => Area<TreeBalanceActivateArea>("TreeArea", new Vector3(0f, 1f, 4f)));
        area.GetComponent<TreeBalanceActivateArea>().EventName = "TreeFalls";
        Walk(new Vector3(0f, 0f, 4f));
        // Inside the area jumping is disabled. Pressing Jump runs the event, hides the area and
        // leaves the player grounded.
        Assert.False(Cam.AllowJump);
        PlayerRig.Press("Jump");
        PlayerRig.Press("Jump", false);
        Assert.True(Ran("TreeFalls"));
        Assert.False(area.activeSelf);
        Assert.True(Cam.IsGrounded);
    }

    [Fact]
    public void LeavingTheTreeTriggerOutsideFpsLeavesNoSwitchToBalancingPending()
    {
        Build(() =>
        {
            Make("TreeWalkOver", Vector3.zero, null, typeof(Animation));
            return Area<PlayerBalanceTrigger>("BalanceTrigger", new Vector3(0f, 1f, 4f));
        });
        // The player is in Cutscene mode with collision on, so walking still enters and leaves the
        // trigger outside FPS.
        PlayerRig.RunNode(Host.Scenes.Node<SetPlayerMovementStateNode>(n => (n.MovementState, n.CutsceneEnableCollision) = (State.Cutscene, true)));
        Walk(new Vector3(0f, 0f, 4f));
        Run(0.7f);
        Walk(Vector3.zero);
        // Back in FPS, half a second later the mode is still FPS, so leaving the trigger left no
        // switch to balancing pending.
        PlayerRig.RunNode(Host.Scenes.Node<SetPlayerMovementStateNode>(n => n.MovementState = State.FPS));
        Run(0.5f);
        Assert.Equal(State.FPS, Mode);
    }
}
