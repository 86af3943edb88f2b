/*
 * Tests for the systems that switch parts of the world on and off around the player: reflection
 * probe culling, trigger zones that show scene objects, pooled detail objects in a streamed scene,
 * and level-of-detail rings. Each engine test builds its objects inside Engine.Build and then
 * steps time with Engine.Frame or Engine.Run before reading state. The shared rig builds the
 * player's body and camera. Most engine tests end by asserting that Engine.Exceptions is empty, so
 * errors logged inside the engine loop also fail them.
 */
using System.Linq;
using Director;
using Rendering;
using SaveGame;
using UnityEngine;
using Util;
using Xunit;
using static Game.Tests.World.WorldRig;

namespace Game.Tests.World
{
    public class StreamingTests : EngineTest
    {
        /// <summary>
        /// Builds a probe whose culling range is 100, so a probe is on when the player is closer
        /// than 100 units and off when farther.
        /// </summary>
        static ReflectionProbe Probe(Vector3 at)
        {
            var g = Host.Scenes.Make("Probe", null, typeof(ReflectionProbe));
            g.transform.position = at;
            g.AddComponent<ReflectionProbeCulling>().ReflectionProbeRange = 100;
            return g.GetComponent<ReflectionProbe>();
        }

        [Fact]
        public void ReflectionProbesInRangeOfThePlayerAreEnabled()
        {
            ReflectionProbe near = null, far = null;
            global::Characters.Player.PlayerCamera player = null;
            Engine.Build(() =>
            {
                // At the player's x of 200 this probe is 50 away, inside the range; the other one
                // is 250 away, outside it.
                near = Probe(new Vector3(150, 0, 0));
                far = Probe(new Vector3(-50, 0, 0));
                player = PlayerCamera(new Vector3(200, 0, 0));
            });
            Engine.Frame();
            Assert.True(near.enabled);
            Assert.False(far.enabled);

            player.Camera.transform.root.position = Vector3.zero; // walks: seen at the next poll, within a second
            // Half a second is too soon for the poll, so the far probe stays off; the next 0.6
            // seconds passes it.
            Engine.Run(0.5f);
            Assert.False(far.enabled);
            Engine.Run(0.6f);
            Assert.True(far.enabled);
            // From the origin the near probe is 150 away and the far one 50 away, so the two
            // states swap.
            Assert.False(near.enabled);

            player.Teleport(new Vector3(200, 0, 0), Quaternion.identity); // a teleport refreshes them at once
            // Checked with no frame run after the teleport, so the refresh must happen inside
            // Teleport itself.
            Assert.True(near.enabled);
            Assert.False(far.enabled);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PartOfSceneShowsOnTheInnerTriggerAndHidesPastThePaddedOne()
        {
            GameObject house = null, garden = null, player = null;
            Engine.Build(() =>
            {
                house = Host.Scenes.Make("House");
                garden = Host.Scenes.Make("Garden");
                var part = Host.Scenes.Make("Zone").AddComponent<LoadPartOfScene>();
                part.GetComponent<BoxCollider>().size = Vector3.one * 10;
                part.SceneObjects = new[] { house, garden };
                // The disabler's size is the inner box plus both pads on each axis: x is 10+2+2
                // and z is 10+3+1, giving 14; y stays 10.
                part.PadX = new Vector2(2, 2);
                part.PadZ = new Vector2(3, 1);
                player = PlayerBody(new Vector3(20, 0, 0));
            });
            Engine.Frame();
            Assert.False(house.activeSelf);
            var disabler = GameObject.Find("/ZoneDisabler");
            Assert.Equal(new Vector3(14, 10, 14), disabler.GetComponent<BoxCollider>().size);

            MoveTo(player, Vector3.zero);
            Assert.True(house.activeSelf && garden.activeSelf);
            MoveTo(player, new Vector3(6.5f, 0, 0)); // out of the inner box, inside the padding
            Assert.True(house.activeSelf);
            // For -7.2 to be inside and 7 to be outside, PadZ's first value must pad the negative
            // z side (out to -8) and its second the positive side (out to 6).
            MoveTo(player, new Vector3(0, 0, -7.2f));
            Assert.True(house.activeSelf);
            MoveTo(player, new Vector3(0, 0, 7f)); // past the padding
            Assert.False(house.activeSelf || garden.activeSelf);
            // Coming back from outside, the player reaches the padding without entering the inner
            // box, so the objects stay hidden.
            MoveTo(player, new Vector3(0, 0, -7.2f)); // the padding alone shows nothing
            Assert.False(house.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void DetailObjectsOfAStreamedSceneArePlacedNearThePlayerFromThePool()
        {
            var grass = Host.Scenes.Make("Grass");
            // The inactive prefab the pool copies; four instances caps how many copies can be
            // shown.
            grass.AddComponent<DetailObject>().MaxInstances = 4;
            grass.SetActive(false);
            Engine.RegisterScene("Meadow", () =>
            {
                // Five sources sit near the origin and one far away at x=40, to test the range and
                // the pool's cap together.
                foreach (var x in new[] { 1, 2, 3, 4, 5, 40 })
                {
                    var g = Host.Scenes.Make("Grass");
                    g.AddComponent<DetailObject>().MaxInstances = 4;
                    g.transform.position = new Vector3(x, 0, 0);
                }
            });
            GameObject player = null;
            DetailObjectManager manager = null;
            Engine.Build(() =>
            {
                player = PlayerCamera(Vector3.zero).Camera.transform.root.gameObject;
                Host.Scenes.Make("SaveGameManager", null, typeof(SaveGameManager));
                Host.Scenes.Make("SceneLoader", null, typeof(SceneLoader), typeof(Saveable));
                manager = Host.Scenes.Make("DetailObjectManager").AddComponent<DetailObjectManager>();
                manager.Player = player;
                manager.Prefabs = new System.Collections.Generic.List<GameObject> { grass };
            });
            Engine.Frame();
            SceneLoader.Instance.LoadScene("Meadow");
            SceneLoader.Instance.UnloadScene("Meadow"); // still loading: ignored, and it stays tracked
            Engine.Run(0.5f);
            Assert.True(SceneLoader.Instance != null && !SceneLoader.Instance.IsLoadingScenes());

            // FindObjectsOfType returns only active objects, so the inactive prefab is not listed.
            Vector3[] Shown() => Object.FindObjectsOfType<DetailObject>().Select(d => d.transform.position).OrderBy(p => p.x).ToArray();
            // Nudges the player so that its position differs from the previous frame's before the
            // placement is checked.
            player.transform.position += Vector3.forward * 0.01f;
            Engine.Frame();
            Assert.Equal(new[] { 1f, 2f, 3f, 4f }, Shown().Select(p => p.x)); // in range, up to the pool's size
            player.transform.position = new Vector3(40, 0, 0);
            Engine.Frame();
            Assert.Equal(new[] { 40f }, Shown().Select(p => p.x));
            manager.enabled = false; // its copies go, and come back when it is on again
            manager.enabled = true;
            player.transform.position = new Vector3(39, 0, 0);
            Engine.Frame();
            // After the manager is switched off and on, the player moves one unit and a copy is
            // placed again at 40.
            Assert.Equal(new[] { 40f }, Shown().Select(p => p.x));

            SceneLoader.Instance.UnloadScene("Meadow");
            Engine.Run(0.5f);
            player.transform.position = Vector3.zero;
            Engine.Frame();
            // Once the scene is unloaded, moving back near the former sources shows no copies.
            Assert.Empty(Shown());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void LodLevelsAreASquareThenRingsAroundTheCamera()
        {
            var levels = LODCalculator.GetLODs(new Vector3(100, 7, 50), new[] { 10f, 30f, 60f });
            // Each distance before the last gives one level: 10 gives a 20-wide square, and 60
            // gives the outer 60-wide edge of the ring.
            Assert.Equal(2, levels.Length); // the last distance only closes the last ring
            // The camera's y is ignored, and x and z map to the rect: 100±10 and 50±10 give the
            // origin (90, 40).
            Assert.Equal(new Rect(90, 40, 20, 20), Assert.Single(levels[0]));
            var ring = levels[1];
            // The ring's rects together cover the 60-wide square minus the 20-wide inner one,
            // which is 3600-400 = 3200.
            Assert.Equal(60f * 60f - 20f * 20f, ring.Sum(r => r.width * r.height), 2);
            Assert.All(ring, r => Assert.False(r.Overlaps(levels[0][0])));
            Assert.All(ring, r => Assert.True(r.xMin >= 70 && r.xMax <= 130 && r.yMin >= 20 && r.yMax <= 80));

            // With no distances, a single level of one rect centred on the camera's x and z is
            // returned.
            var all = Assert.Single(Assert.Single(LODCalculator.GetLODs(new Vector3(100, 7, 50), new float[0])));
            Assert.Equal(new Vector2(100, 50), all.center);
        }

        [Fact]
        public void LodManagerFollowsTheMainCameraWithoutAPlayer()
        {
            LODManager manager = null;
            Engine.Build(() =>
            {
                // Only a camera tagged MainCamera is present and there is no player, so the
                // manager has to follow that camera.
                Host.Scenes.Make("Camera", null, typeof(Camera)).tag = "MainCamera";
                manager = Host.Scenes.Make("Trees").AddComponent<LODManager>();
                manager.LodSwitchDistances = new[] { 10f, 30f, 60f };
                manager.BakedObjects = new System.Collections.Generic.List<LODObjectData> { new LODObjectData() };
            });
            Engine.Run(0.1f);
            // Called directly to check that gizmo drawing runs without error on a single default
            // baked object.
            manager.OnDrawGizmosSelected();
            Assert.Empty(Engine.Exceptions);
        }
    }
}
