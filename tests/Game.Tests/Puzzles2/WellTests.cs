/*
 * Builds a ladder with separate top and bottom triggers, and a pipe board with three cells and a
 * checking wheel, then plays both through the player rig. Climbing is driven through the Rewired
 * Vertical axis and checked through the camera's movement state and the player's position. The
 * pipe test enters the board's PlacePipe view. There it carries pieces by clicking them, turns one
 * with RotateReset and lays them in cells. Turning the wheel first with an end left open and then
 * with the row closed checks the leak sound and the finished state. Pipes must run before Piece,
 * because each piece reads _puzzle.
 */
using System.Collections.Generic;
using Game.Tests.Characters;
using Game.Well;
using Rewired;
using UnityEngine;
using Xunit;
using Dir = Game.Well.PipePiece.PipeDirections;
using State = Characters.Player.MovementState.PlayerMovementState.MovementState;

namespace Game.Tests.Puzzles2
{
    // The well's ladder with its top and bottom, and the pipe puzzle checked by its wheel.
    public class WellTests : PuzzleTest
    {
        /// <summary>
        /// The ladder is turned -90° about y with a 1.2×4×1 trigger. Its top and bottom triggers,
        /// at heights 3.8 and 0.2, sit on layer 0 so they cannot be aimed at.
        /// </summary>
        Ladder Ladder()
        {
            var ladder = Make<Ladder>(new Vector3(0f, 2f, 0.8f), l =>
            {
                l.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
                var box = l.GetComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(1.2f, 4f, 1f);
                l.DistanceToLadder = 0.5f;
                l.TopBlocker = Child(l, "TopBlocker");
            }, 1f);
            Make<LadderTop>(new Vector3(0f, 3.8f, 0.6f), t => t.GetComponent<BoxCollider>().isTrigger = true, 1f, 0);
            Make<LadderBottom>(new Vector3(0f, 0.2f, 0.6f), b => b.GetComponent<BoxCollider>().isTrigger = true, 1f, 0);
            return ladder;
        }

        [Fact]
        public void TheLadderIsClimbedOverItsTopAndSteppedOffAtItsBottom()
        {
            var ladder = Ladder();
            // The ladder is aimed at half a unit below its centre, the same point used in both
            // ladder tests.
            PlayerRig.AimAndInteract(ladder.transform.position + Vector3.down * 0.5f);
            Engine.Run(1f);
            Assert.Equal(State.Ladder, Cam.CurrentMovementState);
            Assert.False(ladder.TopBlocker.activeSelf);
            Assert.True(Cam.PlayerLadderMovement.IsAtBottom);

            // Holding Vertical at 1 for 3 s climbs over the top, which returns the player to FPS
            // above 1.5 and past z 1.3, with the top blocker back on.
            ReInput.SetAxis("Vertical", 1f);
            Engine.Run(3f);
            ReInput.SetAxis("Vertical", 0f);
            Assert.Equal(State.FPS, Cam.CurrentMovementState);
            Assert.True(Player.transform.position.z > 1.3f && Player.transform.position.y > 1.5f);
            Assert.True(ladder.TopBlocker.activeSelf);

            Walk(Vector3.zero);
            PlayerRig.AimAndInteract(ladder.transform.position + Vector3.down * 0.5f);
            Engine.Run(1f);
            // Holding Vertical at -1 on the ladder steps the player off at the bottom, back to FPS
            // near the start (z below 0.2).
            ReInput.SetAxis("Vertical", -1f);
            Engine.Run(1f);
            ReInput.SetAxis("Vertical", 0f);
            Assert.Equal(State.FPS, Cam.CurrentMovementState);
            Assert.True(Player.transform.position.z < 0.2f);
        }

        [Fact]
        public void AStoryMessageTakesTheLadderOutOfUseAndAnotherGivesItBack()
        {
            var ladder = Ladder();
            // While disabled, interacting does not switch to the ladder. After EnableLadder, the
            // second Interact works without aiming again.
            Say("/Ladder", "DisableLadder");
            PlayerRig.AimAndInteract(ladder.transform.position + Vector3.down * 0.5f);
            Engine.Run(0.2f);
            Assert.Equal(State.FPS, Cam.CurrentMovementState);
            Say("/Ladder", "EnableLadder");
            PlayerRig.Interact();
            Engine.Run(0.2f);
            Assert.Equal(State.Ladder, Cam.CurrentMovementState);
        }

        /// <summary>
        /// The cells sit at Z - 0.03, the background behind them at Z + 0.05, and the board's own
        /// interact box at Z - 0.3.
        /// </summary>
        const float Z = 1f, Y = 1.75f;
        PipePuzzle _puzzle;
        PipeActivateButton _wheel;
        readonly PipePuzzleGrid[] _cells = new PipePuzzleGrid[3];

        // A row of three cells: water comes in at the left of the first and leaves at the right of the last.
        void Pipes()
        {
            Engine.Build(() =>
            {
                var grid = Host.Scenes.Make("Grid");
                for (int i = 0; i < 3; i++)
                {
                    var cell = Host.Scenes.Make("Cell" + i, grid.transform, typeof(BoxCollider));
                    // With i = 0, 1, 2 the cells sit at x = -0.3, 0 and 0.3, one row at height Y.
                    cell.transform.position = new Vector3(0.3f * i - 0.3f, Y, Z - 0.03f);
                    cell.GetComponent<BoxCollider>().size = new Vector3(0.25f, 0.25f, 0.02f);
                    cell.layer = 8;
                    _cells[i] = cell.AddComponent<PipePuzzleGrid>();
                }
                var background = Host.Scenes.Make("PipeBackground", null, typeof(BoxCollider));
                background.transform.position = new Vector3(0f, Y - 0.2f, Z + 0.05f);
                background.GetComponent<BoxCollider>().size = new Vector3(2f, 1f, 0.02f);
                var board = Host.Scenes.Make("PipePuzzle", null, typeof(BoxCollider));
                board.transform.position = new Vector3(0f, Y, Z - 0.3f);
                board.GetComponent<BoxCollider>().size = Vector3.one * 0.2f;
                board.layer = 8;
                _puzzle = board.AddComponent<PipePuzzle>();
                _puzzle.NumberInX = 3; _puzzle.NumberInY = 1;
                _puzzle.Grid = grid; _puzzle.PipeBackground = background;
                _puzzle.StartGrid = _cells[0]; _puzzle.StartDirection = Dir.Right;
                _puzzle.EndGrid = _cells[2]; _puzzle.EndDirection = Dir.Left;
                _puzzle.PlayerTarget = Host.Scenes.Make("PipeView").transform;
                _puzzle.PlayerBlocker = Host.Scenes.Make("Blocker");
                _puzzle.OnCompleteEvent = "PipesDone";
                _puzzle.IncompleteSound = Sfx("Sfx/Gurgle");
            });
            // The wheel sits right of the row and below it, on the same plane as the cells.
            _wheel = Make<PipeActivateButton>(new Vector3(0.6f, Y - 0.45f, Z - 0.03f), w => { w.PipePuzzle = _puzzle; w.PipeWheel = Child(w, "Wheel"); w.RotationSpeed = 400f; }, 0.15f);
        }

        PipePiece Piece(float x, params Dir[] openings) => Make<PipePiece>(new Vector3(x, Y - 0.45f, Z - 0.02f), p =>
        {
            p.PipePuzzle = _puzzle;
            p.Directions = new List<Dir>(openings);
        }, 0.15f);

        /// <summary>
        /// Clicks a piece to take it. If turn is set, RotateReset is pressed once before the piece
        /// is clicked into the cell.
        /// </summary>
        void Lay(PipePiece piece, int cell, bool turn = false)
        {
            Click(piece.transform.position);
            Engine.Run(0.3f);
            if (turn)
            {
                PlayerRig.Press("RotateReset");
                PlayerRig.Press("RotateReset", false);
                Engine.Run(0.6f);
            }
            Click(_cells[cell].transform.position);
            Engine.Run(0.5f);
        }

        static void Drop()
        {
            PlayerRig.Press("Back");
            PlayerRig.Press("Back", false);
            Engine.Run(1f);
        }

        void TurnWheel()
        {
            Click(_wheel.transform.position);
            Engine.Run(1.5f);
        }

        [Fact]
        public void PiecesLaidAndTurnedFromStartToEndAreCheckedByTheWheelWhichLeaksIfAnEndIsOpen()
        {
            Events("PipesDone");
            Pipes();
            // The bend opens Up and Down, so it fits cell 0 only after the one turn checked below.
            var bend = Piece(-0.45f, Dir.Up, Dir.Down);
            var straight = Piece(-0.25f, Dir.Left, Dir.Right);
            var tee = Piece(-0.05f, Dir.Left, Dir.Right, Dir.Up);
            var last = Piece(0.15f, Dir.Left, Dir.Right);
            Use(_puzzle);
            Engine.Run(0.5f);
            Assert.Equal(State.PlacePipe, Cam.CurrentMovementState);

            // Laying the straight piece before cell 0 is filled leaves cell 1 empty, so Drop puts
            // the held piece back down.
            Lay(straight, 1);
            Assert.Null(_cells[1].CurrentPipePiece);
            Drop();
            Lay(bend, 0, turn: true);
            Assert.Equal(new[] { Dir.Left, Dir.Right }, bend.Directions);
            Near(_cells[0].transform.position, bend.transform.position);
            Lay(straight, 1);
            // The tee has an extra Up opening, so turning the wheel only gurgles once, leaves the
            // puzzle unfinished and turns the wheel back to identity.
            Lay(tee, 2);
            Assert.Same(tee, _cells[2].CurrentPipePiece);

            TurnWheel();
            Assert.False(_puzzle.PuzzleIsDone || Ran("PipesDone"));
            Assert.Equal(1, Posted("Sfx/Gurgle"));
            Near(Quaternion.identity, _wheel.PipeWheel.transform.localRotation);

            // Clicking the filled cell takes the tee back out, and Drop lets it go before the
            // straight last piece is laid.
            Click(_cells[2].transform.position);
            Engine.Run(0.3f);
            Drop();
            Lay(last, 2);
            TurnWheel();
            Assert.True(_puzzle.PuzzleIsDone && Ran("PipesDone"));
            Engine.Run(1f);
            // A second after the solved check, the player is back in FPS and the board is switched
            // off.
            Assert.Equal(State.FPS, Cam.CurrentMovementState);
            Assert.False(_puzzle.gameObject.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
