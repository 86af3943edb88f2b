/*
 * A wheel the player turns to test the pipe puzzle. An empty-handed UseItem starts a coroutine
 * that turns PipeWheel to RotationAngle about its local X axis and waits half a second. It then
 * asks PipePuzzle.IsPuzzleComplete. On success it runs the puzzle's completion event and sound.
 * Otherwise it plays the incomplete sound and turns the wheel back to zero. _isUsing blocks new
 * turns until the coroutine ends, and PuzzleIsDone blocks them for good once the puzzle is solved.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using Director.Inventory;
using Fabric;
using Game;
using Sound;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.Well
{
	public class PipeActivateButton : MonoBehaviour, IInteractable
	{
		public PipePuzzle PipePuzzle;
		public GameObject PipeWheel;
		public float RotationAngle = 120;
		public float RotationSpeed = 100;
		public SoundEvent TurnSound;

		private bool _isUsing;

		private void Start()
		{
		}

		#region Interact

		public bool CanInteract(ItemData item)
		{
			return item == null && !PipePuzzle.PuzzleIsDone && !_isUsing;
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			if (pickedUpItem == null)
			{
				_isUsing = true;
				// _isUsing is set before the coroutine starts, so CanInteract refuses at once,
				// even on the same frame.
				StartCoroutine(RotateWheel());
			}

			return pickedUpItem == null;
		}

		private IEnumerator RotateWheel()
		{
			AudioManager.QueueEvent(TurnSound, EventAction.PlaySound, gameObject, null);
			var targetRotation = Quaternion.Euler(RotationAngle, 0, 0);
			// RotateTowards lands exactly on the target once a step covers the remaining angle,
			// and Unity compares quaternions approximately, so the loop ends. With RotationSpeed
			// 100 and RotationAngle 120, the turn takes about 1.2 s.
			while (targetRotation != PipeWheel.transform.localRotation)
			{
				PipeWheel.transform.localRotation = Quaternion.RotateTowards(PipeWheel.transform.localRotation, targetRotation, Time.deltaTime * RotationSpeed);
				yield return null;
			}

			yield return new WaitForSeconds(0.5f);
			// IsPuzzleComplete also sets PipePuzzle.PuzzleIsDone, which CanInteract reads after
			// this coroutine finishes.
			if (PipePuzzle.IsPuzzleComplete())
			{
				// The completion event and sound only run when OnCompleteEvent is non-empty. The
				// puzzle still counts as solved either way.
				if (PipePuzzle.OnCompleteEvent.Length > 0)
				{
					Director.Manuscriptor.RunEvent(PipePuzzle.OnCompleteEvent);
					AudioManager.QueueEvent(PipePuzzle.CompleteSound, EventAction.PlaySound, PipePuzzle.gameObject, null);
				}

				Debug.Log("Pipe puzzle done");
			}
			else
			{
				AudioManager.QueueEvent(TurnSound, EventAction.PlaySound, gameObject, null);
				targetRotation = Quaternion.Euler(0, 0, 0);
				AudioManager.QueueEvent(PipePuzzle.IncompleteSound, EventAction.PlaySound, PipePuzzle.gameObject, null);
				while (targetRotation != PipeWheel.transform.localRotation)
				{
					PipeWheel.transform.localRotation = Quaternion.RotateTowards(PipeWheel.transform.localRotation, targetRotation, Time.deltaTime * RotationSpeed);
					yield return null;
				}

				Debug.Log("Pipe puzzle not complete");
			}

			_isUsing = false;
		}

		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Hand;
		}

		#endregion
	}
}
