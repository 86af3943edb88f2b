/*
 * A single puzzle button that animates a press cycle and reports player presses to its owning
 * MusicBox. PressButton sets IsClicked and runs MoveDown and then MoveUp: the button slides down,
 * tilts 90 degrees, plays its tone and waits, then both steps are reversed and IsClicked is
 * cleared. Player presses and the box's demo presses share this path but differ in speed and in
 * whether ButtonClicked is called.
 */
using System.Collections;
using Characters.Player;
using Director.Inventory;
using SaveGame;
using Sound;
using UnityEngine;

namespace Game.CampFire
{
	public class MusicBoxButton : MonoBehaviour, IInteractable
	{
		public SoundEvent ToneSound;
		
		/// <summary>
		/// Set by MusicBox.Start; CanInteract and both coroutines read it, so it must be assigned
		/// first.
		/// </summary>
		public MusicBox MusicBox { get; set; }
		public bool IsClicked { get; private set; }
		
		public bool CanInteract(ItemData item)
		{
			// Locked while its own cycle runs, while the box is solved and while the hint is
			// playing.
			return item == null && !IsClicked && !MusicBox.IsDone && !MusicBox.IsPlaying;
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			if (CanInteract(pickedUpItem))
			{
				PressButton(true);
			}
			return pickedUpItem == null;
		}

		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Hand;
		}

		public void PressButton(bool playerPressed)
		{
			IsClicked = true;
			StartCoroutine(MoveDown(playerPressed));
		}

		private IEnumerator MoveDown(bool playerPressed)
		{
			// The target is computed from the current local position, along local Y.
			Vector3 target = transform.localPosition - new Vector3(0, MusicBox.ButtonClickDistance, 0);
			
			AudioManager.QueueEvent(MusicBox.ButtonClickedSound, Fabric.EventAction.PlaySound, gameObject);
			while (Vector3.Distance(transform.localPosition, target) >= 0.001f)
			{
				// Demo presses run faster by PlaySpeedMultiplier: with the defaults, 2 units per
				// second becomes 2.4, so the 0.4 drop takes about 0.17 s instead of 0.2 s.
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, Time.deltaTime * (playerPressed ? MusicBox.ButtonClickSpeed : MusicBox.ButtonClickSpeed * MusicBox.PlaySpeedMultiplier));
				yield return null;
			}
			// Snaps exactly onto the target so the stop threshold leaves no drift over repeated
			// presses.
			transform.localPosition = target;

			Quaternion targetRotation = transform.localRotation * Quaternion.Euler(90f, 0, 0);

			while (Quaternion.Angle(targetRotation, transform.localRotation) >= 0.1f)
			{
				transform.localRotation = Quaternion.RotateTowards(transform.localRotation, targetRotation, Time.deltaTime * (playerPressed ? MusicBox.ButtonClickRotationSpeed : MusicBox.ButtonClickRotationSpeed * MusicBox.PlaySpeedMultiplier));
				yield return null;
			}
			transform.localRotation = targetRotation;

			AudioManager.QueueEvent(ToneSound, Fabric.EventAction.PlaySound, gameObject);
			if (playerPressed)
			{
				// Only player presses count toward the solution, and only after the tone has
				// sounded.
				MusicBox.ButtonClicked(this);
			}

			yield return new WaitForSeconds(MusicBox.WaitBeforeReset);

			StartCoroutine(MoveUp(playerPressed));
		}

		private IEnumerator MoveUp(bool playerPressed)
		{
			// Reverses MoveDown from wherever the button ended, so the down and up moves cancel
			// out.
			Vector3 target = transform.localPosition + new Vector3(0, MusicBox.ButtonClickDistance, 0);
			
			AudioManager.QueueEvent(MusicBox.ButtonClickedSound, Fabric.EventAction.PlaySound, gameObject);
			while (Vector3.Distance(transform.localPosition, target) >= 0.001f)
			{
				transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, Time.deltaTime * (playerPressed ? MusicBox.ButtonClickSpeed : MusicBox.ButtonClickSpeed * MusicBox.PlaySpeedMultiplier));
				yield return null;
			}
			transform.localPosition = target;

			Quaternion targetRotation = transform.localRotation * Quaternion.Euler(-90f, 0, 0);
			
			while (Quaternion.Angle(targetRotation, transform.localRotation) >= 0.1f)
			{
				transform.localRotation = Quaternion.RotateTowards(transform.localRotation, targetRotation, Time.deltaTime * (playerPressed ? MusicBox.ButtonClickRotationSpeed : MusicBox.ButtonClickRotationSpeed * MusicBox.PlaySpeedMultiplier));
				yield return null;
			}
			transform.localRotation = targetRotation;

			// Cleared only at the very end; MusicBox.PressButtons and CanInteract both wait on
			// this.
			IsClicked = false;
		}
		
	}
}
