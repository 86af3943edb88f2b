/*
 * Tests of the cog puzzle. Build lays out a board at depth Board and height Eye, with a fixed
 * first cog and a fixed last cog, a CogConnection socket for each given x, and a loose cog 0.45
 * below each socket; it also makes a crank to the right. Using the board enters PlaceCog mode.
 * Click picks up a loose cog, Point moves it, and Click on a socket sets it there. Leave returns
 * to FPS, and Use on the crank runs CogsDone or CogsStuck. _sockets and _loose are only appended
 * to, so index i is the i-th socket of the test's first Build.
 */
using System.Collections.Generic;
using Characters.Player.MovementState;
using Game.RootCellar;
using Game.Tests.Characters;
using UnityEngine;
using Xunit;

namespace Game.Tests.Puzzles2
{
    // The cog puzzle: the board is looked at, loose cogs are set on its sockets, the crank turns the train.
    public class CogTests : PuzzleTest
    {
        /// <summary>
        /// These are shared by the layout and the expected positions in the asserts.
        /// </summary>
        static readonly float Board = 1f, Eye = 1.75f;
        CogPuzzle _puzzle;
        CogPuzzleCrank _crank;
        readonly List<CogConnection> _sockets = new List<CogConnection>();
        readonly List<CogWheel> _loose = new List<CogWheel>();
        /// <summary>
        /// _fixed is made only when fixedAt is not 0, so 0 means no fixed cog and _fixed then stays
        /// null.
        /// </summary>
        CogWheel _first, _last, _fixed;

        // The board: fixed first cog at the left, fixed last cog at the right, sockets between, loose cogs below.
        void Build(float[] sockets, float lastAt = 0.65f, float firstAt = -0.65f, float fixedAt = 0f)
        {
            Engine.Build(() =>
            {
                var cogs = Host.Scenes.Make("Cogs");
                var connections = Host.Scenes.Make("Connections");
                // A wide collider lies 0.05 behind the board plane; its size is 4 by 1.6.
                var background = Host.Scenes.Make("Background", null, typeof(BoxCollider));
                background.transform.position = new Vector3(0f, Eye, Board + 0.05f);
                background.GetComponent<BoxCollider>().size = new Vector3(4f, 1.6f, 0.02f);
                CogWheel Cog(string name, float x, float y, bool loose)
                {
                    var g = Host.Scenes.Make(name, cogs.transform);
                    g.transform.position = new Vector3(x, y, Board);
                    // Only loose cogs get a collider on the interact layer 8, so only they can be
                    // picked up by clicking.
                    if (loose) { g.AddComponent<BoxCollider>().size = Vector3.one * 0.15f; g.layer = 8; }
                    var cog = g.AddComponent<CogWheel>();
                    cog.CanPickUp = loose;
                    return cog;
                }
                _first = Cog("First", firstAt, Eye, false);
                _last = Cog("Last", lastAt, Eye, false);
                if (fixedAt != 0f) _fixed = Cog("Fixed", fixedAt, Eye, false);
                foreach (var x in sockets)
                {
                    var s = Host.Scenes.Make("Socket", connections.transform, typeof(BoxCollider));
                    // The socket sits 0.02 before the board and is turned 180° about y, to face
                    // back toward the viewer, who looks along +z.
                    s.transform.position = new Vector3(x, Eye, Board - 0.02f);
                    s.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                    s.GetComponent<BoxCollider>().size = Vector3.one * 0.1f;
                    s.layer = 8;
                    _sockets.Add(s.AddComponent<CogConnection>());
                    _loose.Add(Cog("Loose", x, Eye - 0.45f, true));
                }
                // The board's own collider, 0.2 before the board plane, is what Use aims at; once
                // PlaceCog mode starts it is inactive.
                var board = Host.Scenes.Make("CogPuzzle", null, typeof(BoxCollider));
                board.transform.position = new Vector3(0f, Eye, Board - 0.2f);
                board.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.4f, 0.02f);
                board.layer = 8;
                _puzzle = board.AddComponent<CogPuzzle>();
                _puzzle.FirstCog = _first; _puzzle.LastCog = _last; _puzzle.Cogs = cogs; _puzzle.Connections = connections;
                _puzzle.CogBackground = background; _puzzle.ConnectionForwardOffset = 0.03f;
                _puzzle.PlayerTarget = Host.Scenes.Make("CogView").transform;
                _puzzle.PlayerBlocker = Host.Scenes.Make("Blocker");
                _puzzle.BigCogSoundSource = Host.Scenes.Make("BigCog");
                _puzzle.OnCompleteEvent = "CogsDone"; _puzzle.OnNotCompleteEvent = "CogsStuck";
                _puzzle.RotatingCogsSound = Sfx("Sfx/Cogs");
                // The "cogs" guid, like "crank", lets a second Build bring back the solved state.
                board.AddComponent<SaveGame.Saveable>().Guid = "cogs";
            });
            // The crank's Gear child starts at 90° about x, and the first test expects it back at
            // that rotation after the crank stops.
            _crank = Make<CogPuzzleCrank>(new Vector3(0.9f, 1.2f, 0.8f), c =>
            {
                c.CogPuzzle = _puzzle;
                c.CrankModel = Child(c, "Handle");
                c.OtherCogs = new List<GameObject> { Child(c, "Gear") };
                c.OtherCogs[0].transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
                c.CompleteCogs = new List<GameObject>();
            }, 0.2f, guid: "crank");
        }

        /// <summary>
        /// The cursor first moves to 0.05 above the socket and waits one frame, so the held cog is
        /// over the socket before the second click.
        /// </summary>
        void Place(int socket)
        {
            Click(_loose[socket].transform.position);
            Engine.Run(0.3f);
            Point(_sockets[socket].transform.position + Vector3.up * 0.05f);
            Engine.Frame();
            Click(_sockets[socket].transform.position);
            Engine.Run(0.5f);
        }

        /// <summary>
        /// This hides the base Leave, with a 0.5 s wait instead of 1.5 s.
        /// </summary>
        void Leave()
        {
            PlayerRig.Press("Back");
            PlayerRig.Press("Back", false);
            Engine.Run(0.5f);
        }

        /// <summary>
        /// DeltaAngle gives the signed shortest difference in -180..180, so the sign is the turn
        /// direction even across the wrap: 350 to 5 gives +15.
        /// </summary>
        static float Turn(CogWheel cog)
        {
            var before = cog.transform.localEulerAngles.z;
            Engine.Frame();
            return Mathf.DeltaAngle(before, cog.transform.localEulerAngles.z);
        }

        [Fact]
        public void CogsSetOnTheBoardLinkUpAndTheCrankSolvesThePuzzleWhenTheLastTurns()
        {
            Events("CogsDone", "CogsStuck");
            Build(new[] { 0f });
            Engine.Frame();
            Use(_puzzle);
            Engine.Run(0.5f);
            Assert.Equal(PlayerMovementState.MovementState.PlaceCog, Cam.CurrentMovementState);
            Assert.False(_puzzle.gameObject.activeSelf);

            Click(_loose[0].transform.position);
            Engine.Run(0.3f);
            Assert.Same(_loose[0], Cam.PickedUpCog);
            // The held cog follows the cursor at Board + 0.01, within 0.02.
            Point(new Vector3(0.3f, 1.5f, Board));
            Engine.Frame();
            Near(new Vector3(0.3f, 1.5f, Board + 0.01f), _loose[0].transform.position, 0.02f);
            Click(_sockets[0].transform.position);
            Engine.Run(0.5f);
            // A set cog rests at the socket's x and at depth Board - 0.05, that is, the socket's
            // Board - 0.02 minus ConnectionForwardOffset 0.03.
            Near(new Vector3(0f, Eye, Board - 0.05f), _loose[0].transform.position);
            // The links run from first through the loose cog to last, making a closed train.
            Assert.Contains(_first, _loose[0].ConnectedCogs);
            Assert.Contains(_loose[0], _last.ConnectedCogs);

            Leave();
            Assert.Equal(PlayerMovementState.MovementState.FPS, Cam.CurrentMovementState);
            // The first Use starts the cogs turning. After the second, a closed train runs
            // CogsDone, not CogsStuck, and posts the cog sound once. After a third Use and 5 s,
            // the last cog has stopped.
            Use(_crank);
            Assert.True(_last.IsRotating && _loose[0].IsRotating);
            Engine.Run(0.2f);
            Use(_crank);
            Engine.Run(0.6f);
            Assert.True(Ran("CogsDone") && !Ran("CogsStuck"));
            Assert.Equal(1, Posted("Sfx/Cogs"));
            Use(_crank);
            Engine.Run(5f);
            Assert.False(_last.IsRotating);
            Near(Quaternion.Euler(90f, 0f, 0f), _crank.OtherCogs[0].transform.localRotation);

            // With no sockets, the rebuilt board keeps its saved solved state: Use stays in FPS
            // and, with the flag cleared, the crank does not run CogsDone again.
            Object.Destroy(_puzzle.gameObject);
            Object.Destroy(_crank.gameObject);
            Engine.Frame();
            Build(new float[0]);
            Engine.Frame();
            Use(_puzzle);
            Engine.Run(0.5f);
            Assert.Equal(PlayerMovementState.MovementState.FPS, Cam.CurrentMovementState);
            global::Director.Manuscriptor.SetFlag("CogsDone", false);
            Use(_crank);
            Engine.Run(0.6f);
            Assert.False(Ran("CogsDone"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AnOpenTrainRunsTheStuckEventAndACogOverlappingAnotherFallsBack()
        {
            Events("CogsDone", "CogsStuck");
            // The socket at -0.2 and the fixed cog at 0.1 are 0.3 apart. The placed cog gets no
            // Connection and within 1 s returns to its start 0.45 below, leaving the train open.
            Build(new[] { -0.2f }, fixedAt: 0.1f);
            Use(_puzzle);
            Engine.Run(0.5f);
            Place(0);
            Assert.Null(_loose[0].Connection);
            Engine.Run(1f);
            Near(new Vector3(-0.2f, Eye - 0.45f, Board), _loose[0].transform.position);
            Leave();
            Use(_crank);
            Engine.Run(0.6f);
            Assert.True(Ran("CogsStuck") && !Ran("CogsDone"));
        }

        [Fact]
        public void MeshingCogsTurnOppositeWaysAlsoWhereTheTrainBranches()
        {
            // The first cog in the middle drives one cog on each side; the right one drives the last.
            Build(new[] { -0.65f, 0.65f }, lastAt: 1.3f, firstAt: 0f);
            Use(_puzzle);
            Engine.Run(0.5f);
            Place(0);
            Place(1);
            Leave();
            Use(_crank);
            // Each call samples a later frame; a negative product means two meshing cogs turn
            // opposite ways, on both branches from the first cog.
            float first = Turn(_first), left = Turn(_loose[0]), right = Turn(_loose[1]), last = Turn(_last);
            Assert.True(first * left < 0 && first * right < 0 && right * last < 0);
        }
    }
}
