/*
 * One cell of the pipe puzzle board. With a droppable pipe in hand, interacting with an empty cell
 * assigns the held piece, marks it connected, and asks PipePuzzle.CanPlacePipe, which reads
 * CurrentPipePiece. If the piece is accepted, it is dropped and slid onto the cell; otherwise the
 * assignment is undone. With empty hands, interacting with an occupied cell picks its piece up
 * again and empties the cell.
 */
using System.Collections;
using Characters.Player;
using Director.Inventory;
using Game;
using Sound;
using UnityEngine;

namespace Game.Well
{
	public class PipePuzzleGrid : MonoBehaviour, IInteractable
	{
		public PipePuzzle PipePuzzle { get; set; }
		
		public int IndexX { get; set; }
		public int IndexY { get; set; }


		public PipePiece CurrentPipePiece { get; private set; }

		private const float MoveSpeed = 5f;

		#region Interactable functions

		public bool CanInteract(ItemData item)
		{
			return CanPlacePipe(item) || CanPickupPipe(item);
		}

		private bool CanPlacePipe(ItemData item)
		{
			return item == null && CurrentPipePiece == null && PlayerCamera.Instance.PickedUpPipe != null && PlayerCamera.Instance.PickedUpPipe.CanDrop;
		}

		private bool CanPickupPipe(ItemData item)
		{
			return item == null && CurrentPipePiece != null && PlayerCamera.Instance.PickedUpPipe == null;
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			if (CanPlacePipe(pickedUpItem))
			{
				// Both must be set before the check, because CanPlacePipe reads this cell's
				// CurrentPipePiece and Drop reads IsConnected to skip the fall.
				CurrentPipePiece = PlayerCamera.Instance.PickedUpPipe;
				CurrentPipePiece.IsConnected = true;
				if (PipePuzzle.CanPlacePipe(this))
				{
					CurrentPipePiece.Drop();
					StartCoroutine(MovePieceToPlace());
				}
				else
				{
					CurrentPipePiece.IsConnected = false;
					CurrentPipePiece = null;
				}
			}
			else if (CanPickupPipe(pickedUpItem))
			{
				CurrentPipePiece.StartPickup();
				// StartPickup runs before the cell is emptied, so the piece still comes from here.
				CurrentPipePiece = null;
			}
			
			// Any empty-handed use reports true, even when a rejected placement changed nothing.
			return pickedUpItem == null;
		}

		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Hand;
		}

		#endregion

		private IEnumerator MovePieceToPlace()
		{
			// Moves in world space at MoveSpeed, 5 units per second, then snaps exactly onto the
			// cell.
			while (CurrentPipePiece.transform.position != transform.position)
			{
				CurrentPipePiece.transform.position = Vector3.MoveTowards(CurrentPipePiece.transform.position, transform.position, Time.deltaTime * MoveSpeed);
				yield return null;
			}
			CurrentPipePiece.transform.position = transform.position;
		}
	}
}
