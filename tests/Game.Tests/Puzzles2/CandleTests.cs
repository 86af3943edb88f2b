/*
 * Tests that build candles, candle groups, story-driven lantern lighters and a carried lantern in
 * a scene, drive them through player use, input and story messages, and check flames, materials,
 * posted sounds and state restored from saves. The Candle and Lantern builders wire each candle's
 * flame light, renderer, materials and sounds the same way, and Burning reads the flame set up
 * there. Most checks follow a fixed Engine.Run so that fades and timed steps have finished first.
 * Passing a guid makes an object saveable, so a rebuild with the same guid restores its state.
 */
using System.Collections.Generic;
using Director.Manuscript.Actions;
using Game.Maze;
using Game.Tests.Characters;
using Game.TheFire;
using MireVia;
using UnityEngine;
using Xunit;

namespace Game.Tests.Puzzles2
{
    // Candles, the groups and story messages that light them, and the carried lantern.
    public class CandleTests : PuzzleTest
    {
        /// <summary>
        /// Shared placement for objects a test uses directly; the lantern's holder also starts
        /// here.
        /// </summary>
        static readonly Vector3 Front = new Vector3(0f, 1.3f, 1f);
        /// <summary>
        /// Two distinct instances, so Assert.Same on the renderer's first material shows which one
        /// the candle applied.
        /// </summary>
        static readonly Material Glow = new Material(Shader.Find("Standard")) { name = "Glow" }, Dull = new Material(Shader.Find("Standard")) { name = "Dull" };

        /// <summary>
        /// Builds one candle: lit sets its starting flame state, guid is passed on so Reload can
        /// restore it, and glow false leaves EmissiveMaterial null to check that a candle with no
        /// glow material still loads.
        /// </summary>
        static Candle Candle(Vector3 at, bool lit = false, string guid = null, bool glow = true) => Make<Candle>(at, c =>
        {
            c.FlameActiveFromStart = lit;
            c.FlameOld = Child(c, "Flame", Vector3.up * 0.1f, typeof(Light)).GetComponent<Light>();
            // Burning compares against this full intensity of 2.
            c.FlameOld.intensity = 2f;
            c.Renderer = Child(c, "Mesh", default, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            c.Renderer.materials = new[] { Dull };
            // Every candle shares the one Glow instance, so each call sets the same emissive
            // colour again.
            Glow.SetColor("_EmissiveColor", Color.white);
            c.EmissiveMaterial = glow ? Glow : null;
            c.NoEmissiveMaterial = Dull;
            c.TurnOnSound = Sfx("Sfx/CandleOn");
            c.TurnOffSound = Sfx("Sfx/CandleOff");
            c.BurningSound = Sfx("Sfx/Burning");
        }, guid: guid);

        /// <summary>
        /// Counts the flame as burning only when its light is active and within 0.1 of the full 2,
        /// so a flame still fading in does not pass.
        /// </summary>
        static bool Burning(Candle c) => c.FlameOld.gameObject.activeSelf && c.FlameOld.intensity > 1.9f;

        [Fact]
        public void ACandleIsLitAndPutOutByHandAndIsStillLitAfterASave()
        {
            var candle = Candle(Front, guid: "candle");
            Engine.Frame();
            Assert.False(candle.FlameOld.gameObject.activeSelf);

            Use(candle);
            Assert.True(candle.IsOn && candle.IsChanging);
            // A second use while the candle is still changing leaves it on rather than putting it
            // out.
            Use(candle);
            Assert.True(candle.IsOn);
            Engine.Run(2.5f);
            Assert.True(Burning(candle) && !candle.IsChanging);
            Assert.Same(Glow, candle.Renderer.materials[0]);
            // Only one turn-on sound, even though Use was called twice.
            Assert.Equal(1, Posted("Sfx/CandleOn"));

            Use(candle);
            Engine.Run(2.5f);
            Assert.False(candle.IsOn || candle.FlameOld.gameObject.activeSelf);
            Assert.Same(Dull, candle.Renderer.materials[0]);
            // Putting it out stops the burning loop once.
            Assert.Equal(1, Posted("Sfx/Burning", Fabric.EventAction.StopSound));

            // Lit again while its glow still fades out: the glow comes back.
            candle.EmissiveStopSpeed = 0.5f;
            Use(candle);
            Engine.Run(2.5f);
            Use(candle);
            // Only one second passes between putting it out and lighting it again, so the relight
            // lands during the slowed fade.
            Engine.Run(1f);
            Use(candle);
            Engine.Run(2.5f);
            Assert.Same(Glow, candle.Renderer.materials[0]);
            candle = Reload(candle, () => Candle(Front, guid: "candle"));
            Engine.Run(2.5f);
            Assert.True(candle.IsOn && Burning(candle));
            // Three lights so far (the first one and the two relights), so restoring from the save
            // posts no extra turn-on sound.
            Assert.Equal(3, Posted("Sfx/CandleOn"));
            // Same saved candle rebuilt with no glow material; it must still come back lit without
            // throwing.
            candle = Reload(candle, () => Candle(Front, guid: "candle", glow: false));
            Engine.Run(2.5f);
            Assert.True(candle.IsOn && Burning(candle));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ACandleLighterTogglesItsWholeGroupAsItsFirstCandleGoes()
        {
            // First starts out, second starts lit, so the group's members begin in different
            // states.
            var first = Candle(new Vector3(2f, 1f, 0f));
            var second = Candle(new Vector3(3f, 1f, 0f), lit: true);
            var lighter = Make<CandleLighter>(Front, l => l.Candles = new List<Candle> { first, second });
            Engine.Run(2.5f);

            // First is out, so the lighter lights both; the already-lit second stays on.
            Use(lighter);
            Engine.Run(2.5f);
            Assert.True(first.IsOn && second.IsOn && Burning(first));
            // First is now on, so the lighter puts both out, second included.
            Use(lighter);
            Engine.Run(2.5f);
            Assert.False(first.IsOn || second.IsOn);
            Assert.False(second.FlameOld.gameObject.activeSelf);
        }

        [Fact]
        public void TheStoryLightsTheMazeExitAtOnceAndTheGardenLanternsOneByOne()
        {
            Candle a = Candle(new Vector3(2f, 1f, 0f)), b = Candle(new Vector3(3f, 1f, 0f)), c = Candle(new Vector3(4f, 1f, 0f)), d = Candle(new Vector3(5f, 1f, 0f));
            Engine.Build(() =>
            {
                // Scene object names are the paths used by Say below.
                Host.Scenes.Make("MazeLights").AddComponent<MazeLanternLighter>().ExitLights = new List<Candle> { a, b };
                Host.Scenes.Make("GardenLights").AddComponent<GardenLanternLighter>().LanternsToLight = new List<Candle> { c, d };
            });
            Engine.Frame();

            // Checked with no Engine.Run: the exit lights come on in the same step as the message.
            Say("/MazeLights", "TurnOnExitLights");
            Assert.True(a.IsOn && b.IsOn);
            Say("/GardenLights", "LightGardenLanterns");
            // After 3.5 s only the first garden lantern is lit and the second follows within one
            // more second, so the gap between them falls somewhere past 3.5 s and no later than
            // 4.5 s.
            Engine.Run(3.5f);
            Assert.True(c.IsOn);
            Assert.False(d.IsOn);
            Engine.Run(1f);
            Assert.True(d.IsOn);
        }

        // The lantern lying on a table: the holder that moves and, under it, the candle the player aims at.
        static PickupableCandle Lantern(string guid = null)
        {
            PickupableCandle lantern = null;
            Engine.Build(() =>
            {
                // The holder is the ParentObject the lantern moves and turns; the candle sits on a
                // child with its own small collider.
                var holder = Host.Scenes.Make("LanternHolder");
                holder.transform.position = Front;
                var g = Host.Scenes.Make("Lantern", holder.transform, typeof(BoxCollider));
                g.layer = 8;
                g.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
                lantern = g.AddComponent<PickupableCandle>();
                lantern.ParentObject = holder;
                lantern.FlameOld = Child(lantern, "Flame", Vector3.up * 0.1f, typeof(Light)).GetComponent<Light>();
                lantern.FlameOld.intensity = 2f;
                lantern.Renderer = Child(lantern, "Mesh", default, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
                lantern.Renderer.materials = new[] { Dull };
                lantern.EmissiveMaterial = Glow;
                lantern.NoEmissiveMaterial = Dull;
                // Saveable goes on the candle's object, not the holder, and only when a guid is
                // given.
                if (guid != null) g.AddComponent<SaveGame.Saveable>().Guid = guid;
            });
            return lantern;
        }

        GameObject LightableArea(Vector3 at)
        {
            // The 4 m trigger box centred on at reaches 2 m on each side, so walking 10 m away
            // leaves it.
            var area = Make<LightableArea>(at, null, 0);
            area.gameObject.AddComponent<BoxCollider>().isTrigger = true;
            area.GetComponent<BoxCollider>().size = Vector3.one * 4f;
            // Gives the trigger time to register the player before the test goes on.
            Engine.Run(0.1f);
            return area.gameObject;
        }

        [Fact]
        public void TheLanternGlidesIntoTheHandFollowsTheViewAndIsLitOnlyInALightableArea()
        {
            LightableArea(Vector3.zero);
            var lantern = Lantern();
            Use(lantern);
            Assert.True(Cam.HasPickupableCandle);
            Engine.Run(1.5f);
            var hand = Cam.PlayerFPSMovement.WaistTransform;
            var offset = Cam.PlayerPickupableCandleData.PositionOffset;
            // After 1.5 s the holder sits at the eye plus PositionOffset, measured along the waist
            // transform's right, up and forward axes.
            Assert.True(Vector3.Distance(PlayerRig.Eye.position + hand.right * offset.x + hand.up * offset.y + hand.forward * offset.z, lantern.ParentObject.transform.position) < 0.01f);
            PlayerRig.AimAt(new Vector3(1f, 1.75f, 0f));
            Engine.Frame();
            // The holder's yaw follows the view; this aim point should give 90 degrees.
            Assert.Equal(90f, lantern.ParentObject.transform.eulerAngles.y, 1);

            // Press then release of the Light input.
            PlayerRig.Press("Light");
            PlayerRig.Press("Light", false);
            Engine.Run(2.5f);
            Assert.True(lantern.IsOn && Burning(lantern));

            Walk(new Vector3(10f, 0f, 0f));
            Engine.Run(2.5f);
            // Outside the area the lantern goes out by itself, and pressing Light there does not
            // relight it.
            Assert.False(lantern.IsOn);
            PlayerRig.Press("Light");
            PlayerRig.Press("Light", false);
            Assert.False(lantern.IsOn);
        }

        [Fact]
        public void OutsideLightableAreasTheLanternGoesOutAndSlidesAwayOnlyAfterItsTime()
        {
            LightableArea(Vector3.zero);
            var lantern = Lantern();
            Use(lantern);
            Engine.Run(1.5f);
            PlayerRig.Press("Light");
            PlayerRig.Press("Light", false);
            Engine.Run(2.5f);

            Walk(new Vector3(10f, 0f, 0f));
            Engine.Run(4f);
            // Still shown 4 s after leaving, gone by 8 s: the lantern is hidden only after a time
            // that falls between the two.
            Assert.True(lantern.Renderer.gameObject.activeSelf);
            Engine.Run(4f);
            Assert.False(lantern.Renderer.gameObject.activeSelf);

            Walk(Vector3.zero);
            // Checked straight after walking back, with no further Engine.Run.
            Assert.True(lantern.Renderer.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ALightSpotLightsTheCarriedLanternAndACarriedLanternIsInHandAgainAfterASave()
        {
            var lantern = Lantern("lantern");
            Use(lantern);
            Engine.Run(1.5f);
            var spot = Make<LightableCandleArea>(new Vector3(0f, 1.2f, 1f), s => s.PickupableCandle = lantern);
            // With no lightable area around the player, using the spot does not light the carried
            // lantern.
            Use(spot);
            Engine.Run(2.5f);
            Assert.False(lantern.IsOn);

            LightableArea(Player.transform.position);
            Use(spot);
            Engine.Run(2.5f);
            Assert.True(lantern.IsOn);

            // The held position is kept, then the holder is destroyed and rebuilt with the same
            // guid to load the save.
            var held = lantern.ParentObject.transform.position;
            Object.Destroy(lantern.ParentObject);
            Engine.Frame();
            lantern = Lantern("lantern");
            Engine.Frame();
            // The rebuilt lantern is carried and lit again, and its holder is back at the held
            // position.
            Assert.True(lantern.IsPickuped && lantern.IsOn);
            Assert.True(Vector3.Distance(held, lantern.ParentObject.transform.position) < 0.01f);
        }
    }
}
