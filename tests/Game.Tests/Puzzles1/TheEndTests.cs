/*
 * Builds the end sequence around the player rig and drives it as the player would. Three end
 * stones are revealed by a lit spirit lantern and solved by clicking their points in order, and
 * the puzzle completes after a required number of them. A solving spirit shows a stone's solution,
 * and a cloud spawns on a timer and undoes solved stones once it reaches its centre. Other tests
 * build single pieces: the guiding spirit, the cloud follower, the safe sphere, a saved lantern,
 * the chest, the teleporting edges and the guiding lights. The asserted states depend on fixed Run
 * waits set against the speeds, intervals and fade times given when building.
 */
using System.Linq;
using Game.Lake;
using Game.TheEnd;
using Game.Tests.Characters;
using MireVia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = Characters.Player.MovementState.PlayerMovementState.MovementState;

namespace Game.Tests.Puzzles1;

// The end: the spirit lantern that reveals the end stones, the stones and the cloud that undoes them, the
// safe-sphere cloud, the chest, and the bounds, lights and animations that follow the player.
public class TheEndTests : PuzzleTest
{
    // Three end stones around the player (their points clicked in the order 2, 0, 1 solve them), the puzzle that
    // wants two of them with the spirit that shows the solution, the spirit lantern whose light reveals them, the
    // spirit that lights it, and the cloud.
    static (LastEndStonePuzzle puzzle, EndStone[] stones, SpiritLantern lantern, GameObject reveal, RolfCloudFinal cloud) End(float cloudSpeed = 4f) => Build(() =>
    {
        var puzzle = Make("EndPuzzle", Vector3.zero).AddComponent<LastEndStonePuzzle>();
        // Stone i sits at x -0.7, 0 or 0.7, and the middle stone is further back at z 1.4. Its
        // close-up view puts the eye 0.7 in front of the stone and 0.25 above it.
        var stones = new[] { -0.7f, 0f, 0.7f }.Select((x, i) =>
        {
            var stone = Solid("EndStone" + i, new Vector3(x, 1.5f, i == 1 ? 1.4f : 1f), 0.4f).AddComponent<EndStone>();
            stone.tag = "EndStone";
            stone.PlayerTarget = View(stone.transform.position + new Vector3(0f, 0.25f, -0.7f));
            (stone.Points, stone.Particle, stone.DoneParticle) = (Make("Points", stone.transform.position, stone.transform), Make("Line", Vector3.zero), Make("Done", Vector3.zero));
            // Three points, 0.1 apart along x, each with a Glow particle child. Solve fetches them
            // with GetComponentsInChildren, which returns siblings in the order they were created
            // here.
            for (int k = 0; k < 3; k++)
                Make("Glow", Vector3.zero, Solid("Point" + k, stone.transform.position + new Vector3(-0.1f + 0.1f * k, 0.25f, -0.25f), 0.05f, stone.Points.transform).AddComponent<EndStonePoint>().transform, typeof(ParticleSystem));
            (stone.CorrectOrder, stone.OnCompletionEvent, stone.CompleteSound) = (new[] { 2, 0, 1 }.ToList(), "Stone" + i, Sound("End/Stone"));
            return stone;
        }).ToArray();
        var spirit = Make("Spirit", new Vector3(0f, 1f, 3f), Make("SpiritParent", new Vector3(0f, 1f, 3f)).transform, typeof(Animator), typeof(SphereCollider), typeof(Light), typeof(LightFader)).AddComponent<SolvingSpirit>();
        (spirit.gameObject.layer, spirit.GetComponent<SphereCollider>().isTrigger) = (2, true);
        spirit.SwarmParticle = Make("Swarm", spirit.transform.position, spirit.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        (spirit.SolutionAnimator, spirit.SolutionAnimationTriggers, spirit.CancelTrigger) = (spirit.GetComponent<Animator>(), new[] { "Show0", "Show1", "Show2" }.ToList(), "Cancel");
        (puzzle.EndStones, puzzle.RequiredStones, puzzle.CompletionEvent, puzzle.SolvingSpirit) = (stones.ToList(), 2, "EndDone", spirit);

        var lantern = Solid("SpiritLantern", new Vector3(0.5f, 1.1f, 0.6f), 0.15f).AddComponent<SpiritLantern>();
        (lantern.ParentObject, lantern.OnPickupEvent, lantern.EmissiveMaterial) = (lantern.gameObject, "LanternTaken", Glow());
        lantern.Renderer = Model("LanternBody", lantern.transform.position, lantern.transform).GetComponent<MeshRenderer>();
        lantern.Light = Lamp("LanternLight", lantern.transform, 2f);
        // The reveal area is a 3-unit trigger sphere. It has a kinematic Rigidbody because Unity
        // needs a Rigidbody on one side of a collider pair before trigger messages reach
        // RevealStoneArea.
        lantern.EffectArea = Make("RevealArea", lantern.transform.position, lantern.transform, typeof(SphereCollider), typeof(Rigidbody), typeof(RevealStoneArea));
        (lantern.EffectArea.layer, lantern.EffectArea.GetComponent<SphereCollider>().isTrigger, lantern.EffectArea.GetComponent<SphereCollider>().radius) = (2, true, 3f);
        lantern.EffectArea.GetComponent<Rigidbody>().isKinematic = true;
        var reveal = Solid("RevealSpirit", new Vector3(-0.4f, 1.4f, 0.5f), 0.15f);
        reveal.AddComponent<RevealSpirit>().SpiritLantern = lantern;

        // A 0.3-radius trigger 5 ahead of the player. With MinInterval and MaxInterval both 1, the
        // cloud test expects a cloud one second after StartTimer, within SpawnDistance 2 of this
        // centre.
        var centre = Make("CloudCentre", new Vector3(0f, 1f, 5f), null, typeof(SphereCollider));
        (centre.layer, centre.GetComponent<SphereCollider>().isTrigger, centre.GetComponent<SphereCollider>().radius) = (2, true, 0.3f);
        var cloud = centre.AddComponent<RolfCloudFinal>();
        (cloud.MinInterval, cloud.MaxInterval, cloud.SpawnDistance, cloud.EndPuzzle) = (1f, 1f, 2f, puzzle);
        // Made after the centre, whose Start hides the cloud before the cloud's own Start.
        cloud.RolfCloud = Follower(new Vector3(0f, 1f, 9f), cloudSpeed);
        return (puzzle, stones, lantern, reveal, cloud);
    });

    // The cloud that drifts toward the camera, or toward the place it is sent to.
    static RolfCloudFollower Follower(Vector3 at, float speed)
    {
        // SidewaysAmount starts at 0, and only the sway test raises it. ResetEvent is the Lost
        // event, which the story turns into a flag.
        var follower = Make("Rolf", at, null, typeof(BoxCollider), typeof(Rigidbody)).AddComponent<RolfCloudFollower>();
        (follower.tag, follower.gameObject.layer) = ("Monster", 2);
        (follower.GetComponent<BoxCollider>().isTrigger, follower.GetComponent<Rigidbody>().isKinematic) = (true, true);
        Make("Swarm", at, Make("Body", at, follower.transform).transform, typeof(ParticleSystem));
        (follower.Speed, follower.SidewaysAmount, follower.ResetEvent) = (speed, 0f, "Lost");
        return follower;
    }

    // Waits for the puzzle to pick its first stone, then takes the lantern and lights it at the spirit.
    void Reveal(SpiritLantern lantern, GameObject reveal)
    {
        Run(2.1f);
        Use(lantern.gameObject);
        // The 1 s and 0.5 s waits let the pick-up and the lighting finish before callers assert.
        Run(1f);
        Use(reveal);
        Run(0.5f);
    }

    EndStone Solve(EndStone[] stones)
    {
        // Single throws unless exactly one stone is open and unsolved, so each call also checks
        // that stones unlock one at a time.
        var stone = stones.Single(s => !s.Locked && !s.IsDone);
        Enter(stone.gameObject);
        Assert.Equal(State.EndStone, Mode);
        var points = stone.Points.GetComponentsInChildren<EndStonePoint>();
        // Points 2, 0, 1 match CorrectOrder. Each click waits 0.4 s, and the 1.5 s afterwards lets
        // the view glide back to first person.
        foreach (var k in new[] { 2, 0, 1 }) Click(points[k].gameObject);
        Run(1.5f);
        return stone;
    }

    [Fact]
    public void TheLitLanternRevealsTheStonesWhichSolvedInTurnEndThePuzzle()
    {
        Story("LanternTaken", "EndDone", "Stone0", "Stone1", "Stone2");
        var (puzzle, stones, lantern, reveal, _) = End();
        Reveal(lantern, reveal);
        Assert.True(lantern.IsPickuped && lantern.IsLit && lantern.EffectArea.activeSelf && Ran("LanternTaken"));
        Assert.True(Vector3.Distance(lantern.transform.position, PlayerRig.Eye.position) < 1f);
        Assert.All(stones, s => Assert.True(s.Points.activeSelf && !s.Hidden));
        Assert.Single(stones, s => !s.Locked);
        // z 3 brings the player to the solving spirit at (0, 1, 3), which is expected to set the
        // Show bool whose index is the open stone's. Walking back sets Cancel.
        Walk(new Vector3(0f, 0f, 3f));
        Run(0.4f);
        var spirit = puzzle.SolvingSpirit.SolutionAnimator;
        Assert.True(spirit.GetBool("Show" + System.Array.FindIndex(stones, s => !s.Locked)));
        Walk(Vector3.zero);
        Assert.True(spirit.GetBool("Cancel"));

        var first = Solve(stones);
        Assert.True(first.IsDone && first.DoneParticle.activeSelf && Ran(first.OnCompletionEvent));
        Assert.Equal(State.FPS, Mode);
        // RequiredStones is 2, so one solved stone does not yet fire EndDone. The second one does,
        // and each completion posts End/Stone once.
        Assert.False(Ran("EndDone"));
        Solve(stones);
        Assert.True(Ran("EndDone"));
        Assert.Equal(2, Posted("End/Stone"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PointsClickedOutOfOrderOrOnALockedStoneFadeAfterFiveSeconds()
    {
        var (_, stones, lantern, reveal, _) = End();
        Reveal(lantern, reveal);
        // The first locked stone is clicked in the right order and the open stone in the wrong
        // order 0, 2, 1. Neither counts as done, and the Line particle is expected to be on at 1 s
        // and off at 1 + 4 = 5 s.
        foreach (var stone in new[] { stones.First(s => s.Locked), stones.Single(s => !s.Locked) })
        {
            Enter(stone.gameObject);
            var points = stone.Points.GetComponentsInChildren<EndStonePoint>();
            foreach (var k in stone.Locked ? new[] { 2, 0, 1 } : new[] { 0, 2, 1 }) Click(points[k].gameObject);
            Run(1f);
            Assert.False(stone.IsDone);
            Assert.True(stone.Particle.activeSelf);
            Run(4f);
            Assert.False(stone.Particle.activeSelf);
            Leave();
        }
    }

    [Fact]
    public void TheCloudReachingTheMiddleUndoesTheSolvedStonesOneByOneThenTheGameIsLost()
    {
        Story("Lost");
        var (puzzle, stones, lantern, reveal, cloud) = End();
        Reveal(lantern, reveal);
        var solved = new[] { Solve(stones) }.ToList();
        // Raising RequiredStones after the first solve keeps the second solve from finishing the
        // puzzle, which leaves two solved stones for the cloud to undo.
        puzzle.RequiredStones = 3;
        solved.Add(Solve(stones));

        Send("/CloudCentre", "StartTimer");
        // 1.1 s covers the one-second spawn interval. The cloud then sits between 1 and 2 units
        // from the centre as it drifts in.
        Run(1.1f);
        Assert.True(cloud.HasSpawnedCloud && cloud.RolfCloud.gameObject.activeSelf);
        Assert.InRange(Vector3.Distance(cloud.RolfCloud.transform.position, cloud.transform.position), 1f, 2f);
        // Once the cloud reaches the centre, the stones are expected to come undone in reverse
        // order of solving. The last one goes at once, hidden and locked again, the first one 0.6
        // s later, and Lost is set only after a further 1.2 s.
        Run(1f);
        Assert.False(solved[1].IsDone);
        Assert.True(solved[1].Hidden && solved[1].Locked);
        Assert.True(solved[0].IsDone);
        Run(0.6f);
        Assert.False(solved[0].IsDone);
        Assert.False(Ran("Lost"));
        Run(1.2f);
        Assert.True(Ran("Lost"));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void TheSwarmRemovedWhileTheSpiritLightStillFadesInFadesOutAndGoesAway()
    {
        var (puzzle, _, _, _, _) = End();
        Send("/SpiritParent/Spirit", "RemoveSwarm");
        Run(1f);
        Assert.False(puzzle.SolvingSpirit.gameObject.activeSelf);
    }

    [Fact]
    public void TheGuidingSpiritSentToTheCloudDrivesItOffAndTheTimerStartsAgain()
    {
        // A cloud speed of 0.2 keeps the spawned cloud well short of the centre during the waits
        // below.
        var (_, _, _, _, cloud) = End(cloudSpeed: 0.2f);
        var spirit = Build(() =>
        {
            var guide = Solid("GuidingSpirit", new Vector3(0.3f, 1.5f, 1f), 0.15f).AddComponent<GuidingSpiritInterrupter>();
            (guide.Parent, guide.RolfCloud, guide.MoveSpeed, guide.InterruptParticleTime) = (guide.gameObject, cloud, 20f, 0.4f);
            guide.InterruptParticle = Make("Burst", Vector3.zero);
            return guide;
        });
        Send("/CloudCentre", "StartTimer");
        Run(1.1f);
        var start = spirit.transform.position;
        // After the guide is used, the cloud is expected to be gone within 0.5 s and stopped in
        // place, with the guide back at its start. A new cloud is expected 1.6 s after the use,
        // past the one-second interval.
        Use(spirit.gameObject);
        Run(0.5f);
        Assert.False(cloud.HasSpawnedCloud);
        var stopped = cloud.RolfCloud.transform.position;
        Run(0.6f);
        Assert.Equal(stopped, cloud.RolfCloud.transform.position);
        Assert.Equal(start, spirit.transform.position);
        Run(0.5f);
        Assert.True(cloud.HasSpawnedCloud);
    }

    [Fact]
    public void TheCloudTouchingThePlayerRunsItsResetEvent()
    {
        Story("Lost");
        // Built 4 ahead of the player at eye height with speed 4, the follower reaches the player
        // in about a second. 1.5 s is enough for Lost, and after that the follower stays put.
        var follower = Build(() => Follower(new Vector3(0f, 1.75f, 4f), 4f));
        Run(1.5f);
        Assert.True(Ran("Lost"));
        var at = follower.transform.position;
        Run(0.5f);
        Assert.Equal(at, follower.transform.position);
    }

    [Theory]
    [InlineData(30)]
    [InlineData(120)]
    public void TheCloudSwaysAsFarAtAnyFrameRate(int fps)
    {
        // Speed 0 leaves only the sway. With SidewaysAmount 1 and SidewaysSpeed 2, the expected
        // offset after 1 s is (1 - cos 2) / 2, about (1 + 0.416) / 2 = 0.71, compared to one
        // decimal place at both 30 and 120 steps per second.
        var follower = Build(() => Follower(new Vector3(0f, 1.75f, 10f), 0f));
        (follower.SidewaysAmount, follower.SidewaysSpeed) = (1f, 2f);
        var at = follower.transform.position;
        Engine.Run(1f, 1f / fps);
        Assert.Equal((1f - Mathf.Cos(2f)) / 2f, Vector3.Distance(at, follower.transform.position), 1);
    }

    [Fact]
    public void TheSafeSphereCloudChasesThePlayerOutsideAndGoesBackWhenTheyReturn()
    {
        var cloud = Build(() =>
        {
            var rolf = Make("SafeRolf", new Vector3(0f, 1f, 6f)).AddComponent<RolfCloud>();
            // The 100-second Idle clip does not play on its own, so the playing animation asserted
            // next must have been started by the components built here.
            Clips(rolf.gameObject, 100f, false, "Idle");
            Make("Body", rolf.transform.position, rolf.transform);
            (rolf.Spirit, rolf.AnimationStartPosition) = (Make("Wisp", rolf.transform.position, rolf.transform), rolf.transform.position);
            var sphere = Make("SafeSphere", new Vector3(0f, 1f, 0f), null, typeof(SphereCollider));
            (sphere.layer, sphere.GetComponent<SphereCollider>().isTrigger, sphere.GetComponent<SphereCollider>().radius) = (2, true, 2f);
            sphere.AddComponent<SafeSphere>().RolfCloud = rolf;
            return rolf;
        });
        var animation = cloud.GetComponent<Animation>();
        Assert.True(animation.isPlaying);
        Assert.False(cloud.Spirit.activeSelf);
        Run(1.1f);
        Assert.True(cloud.Spirit.activeSelf);

        // z 3 is outside the radius-2 safe sphere at the origin. The cloud is expected to stop its
        // animation and move in from z 6. Four seconds after the player returns, it should be
        // exactly at AnimationStartPosition and playing again.
        Walk(new Vector3(0f, 0f, 3f));
        Run(0.5f);
        Assert.False(animation.isPlaying);
        Assert.True(cloud.transform.position.z < 5f);
        Walk(Vector3.zero);
        Run(4f);
        Assert.Equal(new Vector3(0f, 1f, 6f), cloud.transform.position);
        Assert.True(animation.isPlaying);

        Send("/SafeRolf", "RemoveRolf");
        Run(1f);
        Assert.True(cloud.transform.position.y < 0f);
    }

    [Fact]
    public void TheSpiritLanternComesBackFromTheSaveHeldAndLit()
    {
        // The builder runs twice, once for the first lantern and again inside Reload. Both use the
        // same Saveable guid, so the rebuilt lantern reads the state saved when the first was
        // destroyed.
        GameObject Lantern() => Build(() =>
        {
            var lantern = Solid("SpiritLantern", new Vector3(0.5f, 1.1f, 0.6f), 0.15f).AddComponent<SpiritLantern>();
            (lantern.ParentObject, lantern.OnPickupEvent, lantern.EmissiveMaterial, lantern.EffectArea) = (lantern.gameObject, "", Glow(), Make("Area", Vector3.zero, lantern.transform));
            (lantern.Renderer, lantern.Light) = (Model("Body", Vector3.zero, lantern.transform).GetComponent<MeshRenderer>(), Lamp("Light", lantern.transform, 2f));
            Saved(lantern.gameObject, "SpiritLantern");
            return lantern.gameObject;
        });
        var held = Lantern();
        Send("/SpiritLantern", "TurnOnLantern");
        Use(held);
        // After 2.5 s the lit lantern is expected at Light intensity 2, the value set by Lamp,
        // with a white emissive colour whose red channel is 1.
        Run(2.5f);
        var lit = held.GetComponent<SpiritLantern>();
        Assert.Equal(2f, lit.Light.intensity);
        Assert.Equal(1f, lit.Renderer.materials[0].GetColor("_EmissiveColor").r, 2);
        var lantern = Reload(held, Lantern).GetComponent<SpiritLantern>();
        PlayerRig.AimAt(new Vector3(-3f, 1f, 0f));
        Run(1f);
        Assert.True(lantern.IsPickuped && lantern.IsLit && lantern.EffectArea.activeSelf);
        Assert.True(Vector3.Distance(lantern.transform.position, PlayerRig.Eye.position) < 1f);
        var (yaw, eye) = (lantern.transform.eulerAngles.y, PlayerRig.Eye.eulerAngles.y);
        PlayerRig.AimAt(new Vector3(0f, 1f, 3f));
        Run(0.1f);
        // DeltaAngle takes the signed shortest difference, so a turn across 0/360 compares
        // correctly. The lantern's yaw must change by the same amount as the camera's, to the
        // nearest degree.
        Assert.Equal(Mathf.DeltaAngle(eye, PlayerRig.Eye.eulerAngles.y), Mathf.DeltaAngle(yaw, lantern.transform.eulerAngles.y), 0);
    }

    [Fact]
    public void OpeningTheChestRunsItsEventAndSendsItsParticlesOff()
    {
        Story("ChestOpened");
        var (chest, wisp, goal) = Build(() =>
        {
            // The latch is the object the player uses. With OpenRotation 90 and RotationSpeed 360
            // the lid needs 0.25 s, well inside the 0.6 s wait.
            var opener = Solid("Chest", new Vector3(0f, 0.8f, 1.2f), 0.4f).AddComponent<ChestOpener>();
            (opener.ChestLid, opener.OpenRotation, opener.RotationSpeed) = (Make("Lid", opener.transform.position, opener.transform), 90f, 360f);
            var latch = Solid("Latch", new Vector3(0f, 1.3f, 1f), 0.15f).AddComponent<ChestInteraction>();
            var particle = Make("Wisp", latch.transform.position).AddComponent<ChestParticle>();
            particle.ParticleToFollow = Make("WispGoal", new Vector3(0f, 3f, 3f));
            // The wisp's goal starts inactive. The wisp is expected to move toward it in the
            // meantime and to switch itself off within 0.1 s once the goal is activated.
            particle.ParticleToFollow.SetActive(false);
            (latch.Chest, latch.OpenEvent, latch.Particles) = (opener, "ChestOpened", new[] { particle }.ToList());
            return (latch, particle, particle.ParticleToFollow);
        });
        Use(chest.gameObject);
        Run(0.6f);
        Assert.True(Ran("ChestOpened"));
        Assert.False(chest.gameObject.activeSelf);
        Assert.Equal(90f, chest.Chest.ChestLid.transform.localEulerAngles.z, 0);
        var from = wisp.transform.position;
        Run(1f);
        Assert.True(Vector3.Distance(wisp.transform.position, goal.transform.position) < Vector3.Distance(from, goal.transform.position));
        goal.SetActive(true);
        Run(0.1f);
        Assert.False(wisp.gameObject.activeSelf);
    }

    [Fact]
    public void WalkingIntoTheEdgeFadesOutAndPutsThePlayerInsideTheOppositeEdge()
    {
        var fade = Build(() =>
        {
            var area = Make("Bounds", new Vector3(0f, 1f, 0f));
            var north = Make("North", new Vector3(0f, 1f, 8f), area.transform, typeof(BoxCollider));
            var south = Make("South", new Vector3(0f, 1f, -8f), area.transform, typeof(BoxCollider));
            // Each edge is a 20 x 4 x 1 trigger, so North spans z 7.5 to 8.5 and South spans -8.5
            // to -7.5. Each edge names the other as its opposite.
            foreach (var (edge, other) in new[] { (north, south), (south, north) })
            {
                (edge.GetComponent<BoxCollider>().isTrigger, edge.GetComponent<BoxCollider>().size, edge.layer) = (true, new Vector3(20f, 4f, 1f), 2);
                (edge.AddComponent<TeleportingBound>().OppositeBound, edge.GetComponent<TeleportingBound>().FadeTime) = (other, 0.3f);
            }
            return GameObject.Find("/UI/Canvas/ScreenFade").GetComponent<FadeControl>();
        });
        // z 7.8 is inside North, and 0.2 s later the fade image is on. By 0.4 s the player is
        // expected at z -3, 5 units inside South's centre and facing yaw 0, and the fade should be
        // done 0.6 s after that.
        Walk(new Vector3(0f, 0f, 7.8f));
        Run(0.2f);
        Assert.True(fade.GetComponent<Image>().enabled);
        Run(0.2f);
        Assert.Equal(new Vector3(0f, 0f, -3f), Player.transform.position);
        Assert.Equal(0f, PlayerRig.Eye.eulerAngles.y, 0);
        Run(0.6f);
        Assert.True(fade.IsDone());
        Assert.False(fade.GetComponent<Image>().enabled);
    }

    [Fact]
    public void TheGuidingLightFollowsTheDistanceUntilTheSwitcherAndAPausedAnimationRunsWhileThePlayerIsNear()
    {
        var (vision, fading, follower, pauser) = Build(() =>
        {
            OutsideVisionSphere Sphere(string name, bool fadeIn)
            {
                // Both spheres sit 10 ahead at eye height with MinDistance 5 and MaxDistance 15.
                // The fading one lights up after WaitBeforeFade 0.5 s at speed 20.
                var sphere = Make(name, new Vector3(0f, 1.75f, 10f)).AddComponent<OutsideVisionSphere>();
                (sphere.GuidingLight, sphere.MinDistance, sphere.MaxDistance, sphere.FadeInLight, sphere.WaitBeforeFade) = (Lamp("Guide", sphere.transform), 5f, 15f, fadeIn, 0.5f);
                sphere.FadeInLightSpeed = 20f;
                sphere.GuidingLight.range = 10f;
                return sphere;
            }
            var light = Make("PlayerLight", Vector3.zero).AddComponent<PlayerLightFollower>();
            var switcher = Make("LightSwitch", new Vector3(0f, 1f, 5f), null, typeof(BoxCollider)).AddComponent<EndLightSwitcher>();
            switcher.GetComponent<BoxCollider>().isTrigger = true;
            (switcher.OutsideVision, switcher.PlayerLightFollower) = (Sphere("VisionSphere", false), light);
            var paused = Make("Pauser", new Vector3(0f, 1f, -5f), null, typeof(BoxCollider)).AddComponent<AnimationPauser>();
            (paused.GetComponent<BoxCollider>().isTrigger, paused.AnimationToPause, paused.FadeSpeed) = (true, Clips(paused.gameObject, 5f, true, "Sway"), 2f);
            return (switcher.OutsideVision, Sphere("FadingSphere", true), light, paused);
        });
        // At 10 units, midway between MinDistance and MaxDistance, the guide light is expected at
        // intensity 1.5, range 15 and no shadows. At 5 units it is expected at intensity 1.
        Assert.Equal(1.5f, vision.GuidingLight.intensity, 2);
        Assert.Equal(15f, vision.GuidingLight.range, 2);
        Assert.Equal(LightShadows.None, vision.GuidingLight.shadows);
        Assert.False(follower.gameObject.activeSelf);
        Assert.Equal(0f, fading.GuidingLight.intensity);
        var sway = pauser.AnimationToPause["Sway"];
        Assert.Equal(0f, sway.speed);

        // z 5 puts the player inside the switcher's trigger. That is expected to give the light
        // soft shadows and enable the light follower at once, and after 0.1 s the follower sits at
        // the camera.
        Walk(new Vector3(0f, 0f, 5f));
        Assert.Equal(LightShadows.Soft, vision.GuidingLight.shadows);
        Assert.True(follower.gameObject.activeSelf);
        Run(0.1f);
        Assert.Equal(PlayerRig.Eye.position, follower.transform.position);
        Assert.Equal(1f, vision.GuidingLight.intensity, 2);

        // The Sway clip plays on its own, but its speed is 0 while the player is outside the
        // pauser's trigger. Inside the trigger it reaches 1 within 0.6 s at FadeSpeed 2, and
        // walking out to z -9 brings it back to 0.
        Walk(new Vector3(0f, 0f, -5f));
        Run(0.6f);
        Assert.Equal(1f, sway.speed);
        Assert.Equal(1f, fading.GuidingLight.intensity);
        Walk(new Vector3(0f, 0f, -9f));
        Run(0.6f);
        Assert.Equal(0f, sway.speed);
    }
}
