/*
 * Tests for scene helper components. The maze exit door is driven by story events through
 * SendMessage nodes, the tree generator keeps an exclusion mask on a terrain grid, and editor-only
 * helpers must leave a player build unchanged. The door test builds a director with one sunny
 * weather and a chapter mapping two events to door messages, then times the slide with Engine.Run.
 * The other two tests call the helpers' methods directly after a frame.
 */
using System.Collections.Generic;
using Director.Manuscript.Actions;
using UnityEngine;
using Util;
using World;
using Xunit;
using static Game.Tests.World.WorldRig;

namespace Game.Tests.World
{
    public class SceneHelperTests : EngineTest
    {
        /// <summary>
        /// A node that, when its event runs, calls the named method on the object found at path.
        /// </summary>
        static SendMessageNode Send(string path, string method)
        {
            var node = ScriptableObject.CreateInstance<SendMessageNode>();
            node.SendMessageNodes = new List<SendMessageInfo> { new SendMessageInfo { ObjectName = path, Method = method } };
            return node;
        }

        [Fact]
        public void MazeExitDoorSlidesOpenAndClosedOnStoryMessages()
        {
            GameObject door = null;
            var weather = Weather("Sunny", WeatherTime.UnistormWeather.Sunny, 12, 8, 27);
            Engine.Build(() =>
            {
                WorldRig.Director(weather, new[] { weather }, Chapter(("OpenExit", Send("/Maze/ExitDoor", "Open")), ("CloseExit", Send("/Maze/ExitDoor", "Close"))));
                door = Host.Scenes.Make("ExitDoor", Host.Scenes.Make("Maze").transform, typeof(MeshRenderer), typeof(MazeExitDoor));
                door.transform.position = new Vector3(10, 0, 0);
            });
            Engine.Run(0.1f);

            // Open slides the door from x = 10 towards x = 8. About halfway, at 0.5 s, it is still
            // visible; after 1.2 s in total it rests near 8 with its renderer off.
            global::Director.Manuscriptor.RunEvent("OpenExit");
            Engine.Run(0.5f);
            Assert.InRange(door.transform.position.x, 8.9f, 9.1f);
            Assert.True(door.GetComponent<MeshRenderer>().enabled);
            Engine.Run(0.7f);
            Assert.InRange(door.transform.position.x, 7.9f, 8f);
            Assert.False(door.GetComponent<MeshRenderer>().enabled);

            global::Director.Manuscriptor.RunEvent("CloseExit");
            // Close turns the renderer back on within 0.05 s, and the door is back near x = 10
            // about 1.25 s after the event.
            Engine.Run(0.05f);
            Assert.True(door.GetComponent<MeshRenderer>().enabled);
            Engine.Run(1.2f);
            Assert.InRange(door.transform.position.x, 9.95f, 10.05f);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TreeGeneratorPaintsItsMaskOnTheTerrainGrid()
        {
            TreeGenerator trees = null;
            Engine.Build(() =>
            {
                var terrain = Host.Scenes.Make("Terrain", null, typeof(Terrain));
                terrain.GetComponent<Terrain>().terrainData = new TerrainData();
                trees = terrain.AddComponent<TreeGenerator>();
                trees.TreeCount = 10;
            });
            Engine.Frame();
            // The centre of cell (64, 10): 64 × 15.625 - 992.1875 = 7.8125 and 10 × 15.625 -
            // 992.1875 = -835.9375. 992.1875 is 1000 minus half of 15.625, which puts the point
            // mid-cell.
            var cellCentre = new Vector3(64 * 15.625f - 992.1875f, 0, 10 * 15.625f - 992.1875f);
            trees.ExcludePointWorld(cellCentre);
            Assert.True(trees.IsExcludedByMask(64, 10));
            trees.ExcludePointWorld(new Vector3(5000, 0, 0)); // off the grid: ignored
            trees.InPaintMode = true;
            trees.OnDrawGizmos(); // the editor's gizmo pass draws both sets of cells
            // Including the same point again clears that cell's exclusion.
            trees.IncludePointInWorld(cellCentre);
            Assert.False(trees.IsExcludedByMask(64, 10));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void EditorOnlyHelpersLeaveAPlayerBuildAlone()
        {
            Light light = null;
            ShowCollisionBox box = null;
            Engine.Build(() =>
            {
                light = Host.Scenes.Make("Sun", null, typeof(Light)).GetComponent<Light>();
                light.gameObject.AddComponent<EditorLight>().Light = light;
                box = Host.Scenes.Make("Wall", null, typeof(BoxCollider)).AddComponent<ShowCollisionBox>();
                box.Show = true;
            });
            // F6 is held for a frame in a player build.
            Input.SetKey(KeyCode.F6, true);
            Engine.Frame();
            Assert.True(light.enabled); // F6 toggles the light in the editor only

            var matrix = Gizmos.matrix;
            box.transform.position = Vector3.one;
            box.OnDrawGizmos();
            // Each box is drawn in half-transparent red, and that colour is left set afterwards.
            Assert.Equal(new Color(1f, 0f, 0f, 0.5f), Gizmos.color);
            Assert.Equal(matrix, Gizmos.matrix); // the gizmo matrix is put back after each box
            Assert.Empty(Engine.Exceptions);
        }
    }
}
