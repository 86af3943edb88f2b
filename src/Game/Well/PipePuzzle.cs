/*
 * Holds the pipe puzzle board and decides when it is solved. Start collects the PipePuzzleGrid
 * cells under Grid, gives each one X and Y indices in row-major order, and gives each a reference
 * to this puzzle. Interacting puts the player camera into PlacePipe state. OnEnterPuzzle and
 * OnExitPuzzle toggle this object and the player blocker around that. CanPlacePipe accepts a piece
 * where an opening meets a neighbour or the start or end opening. IsPuzzleComplete walks the
 * connected pieces from StartGrid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Characters.Player;
using Characters.Player.MovementState;
using Director.Inventory;
using Fabric;
using Game;
using Sound;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.Well
{
	public class PipePuzzle : MonoBehaviour, IInteractable
	{
		public bool PuzzleIsDone { get; private set; }

		public int NumberInX = 5;
		public int NumberInY = 5;

		public Transform PlayerTarget;
		public Transform LanterPosition;
		public GameObject PlayerBlocker;

		public GameObject PipeBackground;
		public BoxCollider BackgroundCollider { get; private set; }
		public string OnCompleteEvent;

		public GameObject Grid;
		public PipePuzzleGrid StartGrid;
		public PipePiece.PipeDirections StartDirection;
		public PipePuzzleGrid EndGrid;
		public PipePiece.PipeDirections EndDirection;

		public SoundEvent PlacePieceSound;
		public SoundEvent CompleteSound;
		public SoundEvent IncompleteSound;

		private List<PipePuzzleGrid> _grid;
		private List<PipePuzzleGrid> _checkedGrids;

		private void Start()
		{
			PlayerBlocker.SetActive(true);
			PuzzleIsDone = false;
			// Child order must be row-major to match GetIndex. There must be at least NumberInX ×
			// NumberInY cells, or the loop below indexes past the list.
			_grid = Grid.GetComponentsInChildren<PipePuzzleGrid>().ToList();
			// 20 is only the initial capacity; the list grows as needed.
			_checkedGrids = new List<PipePuzzleGrid>(20);
			BackgroundCollider = PipeBackground.GetComponent<BoxCollider>();
			for (int i = 0; i < NumberInY; i++)
			{
				for (int j = 0; j < NumberInX; j++)
				{
					var grid = _grid[GetIndex(j, i)];
					grid.IndexX = j;
					grid.IndexY = i;
				}
			}
			foreach (var piece in _grid)
			{
				piece.PipePuzzle = this;
			}
		}
		
		private int GetIndex(int indexX, int indexY)
		{
			// Row-major layout: with NumberInX 5, cell (2, 3) is at index 3 × 5 + 2 = 17.
			return indexY * NumberInX + indexX;
		}

		#region Interactable functions
		
		public bool CanInteract(ItemData item)
		{
			return item == null && !PuzzleIsDone;
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			if (CanInteract(pickedUpItem))
			{
				PlayerCamera.Instance.SetMovementState(PlayerMovementState.MovementState.PlacePipe, this);
				return true;
			}

			return pickedUpItem == null;
		}

		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Hand;
		}

		#endregion

		public void OnExitPuzzle()
		{
			// Only an unsolved puzzle becomes interactable again. The blocker returns in both
			// cases.
			if(!PuzzleIsDone)
				gameObject.SetActive(true);
			PlayerBlocker.SetActive(true);
		}

		public void OnEnterPuzzle()
		{
			gameObject.SetActive(false);
			PlayerBlocker.SetActive(false);
		}

		private bool IndexExists(int indexX, int indexY)
		{
			// This bounds check must come before any Has*Connection call, because those index
			// _grid without checking.
			return (!(indexX >= NumberInX || indexX < 0) && !(indexY >= NumberInY ||indexY < 0));
		}

		/// <summary>
		/// On StartGrid or EndGrid, one opening opposite StartDirection or EndDirection is enough.
		/// Any other cell needs an opening facing an in-bounds neighbour whose piece has the
		/// matching opening. So the first piece placed must go on the start or end cell.
		/// </summary>
		public bool CanPlacePipe(PipePuzzleGrid grid)
		{
			var piece = grid.CurrentPipePiece;
			var canPlaceDirection = false;
			foreach (var direction in piece.Directions)
			{
				if (_grid[GetIndex(grid.IndexX, grid.IndexY)] == StartGrid)
				{
					if (IsOpposite(direction, StartDirection))
					{
						canPlaceDirection = true;
						break;
					}
				}
				else if (_grid[GetIndex(grid.IndexX, grid.IndexY)] == EndGrid)
				{
					if (IsOpposite(direction, EndDirection))
					{
						canPlaceDirection = true;
						break;
					}
				}
				else if ((direction == PipePiece.PipeDirections.Down && IndexExists(grid.IndexX, grid.IndexY + 1) && HasDownConnection(grid))
				         || (direction == PipePiece.PipeDirections.Up && IndexExists(grid.IndexX, grid.IndexY - 1) && HasUpConnection(grid))
				         || (direction == PipePiece.PipeDirections.Right && IndexExists(grid.IndexX + 1, grid.IndexY) && HasRightConnection(grid))
				         || (direction == PipePiece.PipeDirections.Left && IndexExists(grid.IndexX - 1, grid.IndexY) && HasLeftConnection(grid)))
				{
					canPlaceDirection = true;
					break;
				}
			}
			return canPlaceDirection;
		}

		/// <summary>
		/// If StartGrid holds no piece, the walk does nothing, hasReachedEnd stays false, and the
		/// result is false. The result is also stored in PuzzleIsDone.
		/// </summary>
		public bool IsPuzzleComplete()
		{
			var complete = true;
			var hasReachedEnd = false;
			var grid = StartGrid;
			var pipe = grid.CurrentPipePiece;
			var exitDirection = StartDirection;
			
			// Cleared so each check starts fresh. The list also stops cells from being visited
			// twice when pipes form a loop.
			_checkedGrids.Clear();
			CheckGridConnection(ref complete, ref hasReachedEnd, grid, pipe, exitDirection);

			PuzzleIsDone = (complete && hasReachedEnd);

			return PuzzleIsDone;
		}

		/// <summary>
		/// Follows every opening except the one the walk arrived through. An opening with no
		/// connected neighbour clears isComplete, unless it is EndGrid's opening opposite
		/// EndDirection.
		/// </summary>
		private void CheckGridConnection(ref bool isComplete, ref bool hasReachedEnd, PipePuzzleGrid currentGrid, PipePiece currentPipe, PipePiece.PipeDirections previousDirection)
		{
			if (currentPipe != null && !_checkedGrids.Contains(currentGrid))
			{
				_checkedGrids.Add(currentGrid);
				if (currentGrid == EndGrid)
				{
					hasReachedEnd = true;
				}

				foreach (var direction in currentPipe.Directions)
				{
					// The opening opposite the incoming direction is the one the walk entered by.
					// At StartGrid, that is the opening facing against StartDirection.
					if (IsOpposite(direction, previousDirection))
						continue;
					// Null means either the board edge or a neighbour without a facing opening, so
					// both cases count as a dangling end. For example, with EndGrid at (4,0),
					// EndDirection Left and a piece [Left, Right], the Right opening has no
					// neighbour but is exempt.
					var nextGrid = GetGridDirectionFrom(currentGrid, direction);

					if (nextGrid != null)
					{
						CheckGridConnection(ref isComplete, ref hasReachedEnd, nextGrid, nextGrid.CurrentPipePiece, direction);
					}
					else if (!(currentGrid == EndGrid && IsOpposite(direction, EndDirection)))
					{
						isComplete = false;
					}
				}
			}
		}

		/// <summary>
		/// Returns the neighbour only when it is on the board and its piece opens back toward this
		/// cell. Up means IndexY - 1.
		/// </summary>
		private PipePuzzleGrid GetGridDirectionFrom(PipePuzzleGrid grid, PipePiece.PipeDirections direction)
		{
			switch (direction)
			{
				case PipePiece.PipeDirections.Left:
					if (IndexExists(grid.IndexX - 1, grid.IndexY) && HasLeftConnection(grid))
						return _grid[GetIndex(grid.IndexX - 1, grid.IndexY)];
					break;
				case PipePiece.PipeDirections.Right:
					if (IndexExists(grid.IndexX + 1, grid.IndexY) && HasRightConnection(grid))
						return _grid[GetIndex(grid.IndexX + 1, grid.IndexY)];
					break;
				case PipePiece.PipeDirections.Up:
					if (IndexExists(grid.IndexX, grid.IndexY - 1) && HasUpConnection(grid))
						return _grid[GetIndex(grid.IndexX, grid.IndexY - 1)];
					break;
				case PipePiece.PipeDirections.Down:
					if (IndexExists(grid.IndexX, grid.IndexY + 1) && HasDownConnection(grid))
						return _grid[GetIndex(grid.IndexX, grid.IndexY + 1)];
					break;
				default:
					break;
			}
			
			return null;
		}

		/// <summary>
		/// These four helpers index the neighbour without a bounds check. Callers must call
		/// IndexExists first.
		/// </summary>
		private bool HasDownConnection(PipePuzzleGrid grid)
		{
			return _grid[GetIndex(grid.IndexX, grid.IndexY + 1)].CurrentPipePiece != null && _grid[GetIndex(grid.IndexX, grid.IndexY + 1)].CurrentPipePiece.HasDirection(PipePiece.PipeDirections.Up);
		}
		
		private bool HasUpConnection(PipePuzzleGrid grid)
		{
			return _grid[GetIndex(grid.IndexX, grid.IndexY - 1)].CurrentPipePiece != null && _grid[GetIndex(grid.IndexX, grid.IndexY - 1)].CurrentPipePiece.HasDirection(PipePiece.PipeDirections.Down);
		}
		
		private bool HasRightConnection(PipePuzzleGrid grid)
		{
			return _grid[GetIndex(grid.IndexX + 1, grid.IndexY)].CurrentPipePiece != null && _grid[GetIndex(grid.IndexX + 1, grid.IndexY)].CurrentPipePiece.HasDirection(PipePiece.PipeDirections.Left);
		}
		
		private bool HasLeftConnection(PipePuzzleGrid grid)
		{
			return _grid[GetIndex(grid.IndexX - 1, grid.IndexY)].CurrentPipePiece != null && _grid[GetIndex(grid.IndexX - 1, grid.IndexY)].CurrentPipePiece.HasDirection(PipePiece.PipeDirections.Right);
		}
		
		/// <summary>
		/// True only for the four opposite pairs; identical or perpendicular directions give false.
		/// </summary>
		private bool IsOpposite(PipePiece.PipeDirections firstDirection, PipePiece.PipeDirections secondDirection)
		{
			if (firstDirection == PipePiece.PipeDirections.Up && secondDirection == PipePiece.PipeDirections.Down)
				return true;
			if (firstDirection == PipePiece.PipeDirections.Down && secondDirection == PipePiece.PipeDirections.Up)
				return true;
			if (firstDirection == PipePiece.PipeDirections.Right && secondDirection == PipePiece.PipeDirections.Left)
				return true;
			if (firstDirection == PipePiece.PipeDirections.Left && secondDirection == PipePiece.PipeDirections.Right)
				return true;
			return false;
		}
	}
}
