/*
 * Animates one safe button and reports it to its AtticSafe. A press slides the button along local
 * X, tilts it 90 degrees and then reports it. The safe may then call ResetButton, which runs the
 * same motion in reverse. Distances, speeds and sounds are all read from the AtticSafe reference,
 * and CompletePuzzle locks the button for good.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using Director.Inventory;
using Sound;
using UnityEngine;

namespace Game.House
{
	public class AtticSafeButton : MonoBehaviour, IInteractable
	{

		public AtticSafe AtticSafe;

		private bool _isClicked;
		private bool _isDone;

		private void Start()
		{
		}

		public bool CanInteract(ItemData item)
		{
			return item == null && !_isClicked && !_isDone;
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			// Set before the animation starts, so CanInteract refuses further presses until MoveUp
			// has finished and cleared the flag.
			_isClicked = true;
			StartCoroutine(MoveDown());
			AudioManager.QueueEvent(AtticSafe.ButtonClickSound, gameObject:gameObject);
			return true;
		}

		private IEnumerator MoveDown()
		{
			// The target is fixed from the start position. With a distance of 0.4 and a speed of
			// 2, the slide takes about 0.2 s, and the 90 degree turn at 200 degrees per second
			// takes about 0.45 s.
			Vector3 target = transform.localPosition + new Vector3(AtticSafe.ButtonClickDistance, 0f, 0f);

			while (Vector3.Distance(transform.localPosition, target) >= 0.001f)
			{
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, Time.deltaTime * AtticSafe.ButtonClickSpeed);
				yield return null;
			}

			// Snaps onto the target to remove the leftover under the 0.001 tolerance.
			transform.localPosition = target;
			
			Quaternion targetRotation = transform.localRotation * Quaternion.Euler(90, 0, 0);
			
			while (Quaternion.Angle(targetRotation, transform.localRotation) >= 0.1f)
			{
				transform.localRotation = Quaternion.RotateTowards(transform.localRotation, targetRotation,  Time.deltaTime * AtticSafe.ButtonClickRotationSpeed);
				yield return null;
			}

			transform.localRotation = targetRotation;
			
			// Reported only after both motions end, so the safe resets only buttons that are
			// already at the bottom.
			AtticSafe.ButtonClicked(this);
		}

		private IEnumerator MoveUp()
		{
			// Mirrors MoveDown and starts from the pressed pose, because the safe resets only
			// buttons that have reported.
			Vector3 target = transform.localPosition - new Vector3(AtticSafe.ButtonClickDistance, 0f, 0f);

			while (Vector3.Distance(transform.localPosition, target) >= 0.001f)
			{
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, Time.deltaTime * AtticSafe.ButtonClickSpeed);
				yield return null;
			}

			transform.localPosition = target;
			
			Quaternion targetRotation = transform.localRotation * Quaternion.Euler(-90, 0, 0);
			
			while (Quaternion.Angle(targetRotation, transform.localRotation) >= 0.1f)
			{
				transform.localRotation = Quaternion.RotateTowards(transform.localRotation, targetRotation,  Time.deltaTime * AtticSafe.ButtonClickRotationSpeed);
				yield return null;
			}

			transform.localRotation = targetRotation;

			_isClicked = false;
		}

		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Hand;
		}

		public void ResetButton()
		{
			StartCoroutine(MoveUp());
			AudioManager.QueueEvent(AtticSafe.ResetSound, gameObject:gameObject);
		}

		public void CompletePuzzle()
		{
			_isDone = true;
		}
	}
}
