/*
 * A wheel the player turns to light the furnace. Start records the rest rotation and registers
 * itself as the furnace's Igniter, which StopBurning needs. With empty hands, a cold furnace and
 * an idle wheel, UseItem starts TurnWheel. TurnWheel rotates to OnRotation and calls StartBurning.
 * Without coal it waits FailWaitTime and spins back; with coal it stays on until the furnace calls
 * TurnOffFlame. _isTurning blocks interaction during any motion.
 */
namespace Game.Laundry
{
	using System.Collections;
	using Characters.Player;
	using Director.Inventory;
	using Fabric;
	using Sound;
	using UnityEngine;

	public class CoalFurnaceIgniter : MonoBehaviour, IInteractable
	{
		public CoalFurnace CoalFurnace;
		public Vector3 OnRotation;

		public float RotationSpeed = 200f;
		public float RotationResetSpeed = 400f;
		public float FailWaitTime = 0.2f;

		public SoundEvent TurnSound;

		private bool _isTurning;
		private Vector3 _startRotation;

		private void Start()
		{
			this._startRotation = this.transform.localEulerAngles;
			this.CoalFurnace.Igniter = this;
		}

		public bool CanInteract(ItemData item)
		{
			return item == null && !this.CoalFurnace.IsBurning &&!this._isTurning;
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			if (this.CanInteract(pickedUpItem))
			{
				this._isTurning = true;
				// Decided when pressed: an int effect above 0.1 means at least 1.
				this.StartCoroutine(this.TurnWheel(this.CoalFurnace.CurrentEffectAmount > 0.1f));
			}

			// Always reports the interaction as handled, even when nothing starts.
			return true;
		}

		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Light;
		}

		private IEnumerator TurnWheel(bool canIgnite)
		{
			AudioManager.QueueEvent(this.TurnSound, EventAction.PlaySound, this.gameObject);
			var targetRotation = Quaternion.Euler(this.OnRotation);
			// RotateTowards steps in degrees per second; a 90° turn at 200 takes about 0.45 s.
			while (transform.localRotation != targetRotation)
			{
				this.transform.localRotation = Quaternion.RotateTowards(this.transform.localRotation, targetRotation, Time.deltaTime * this.RotationSpeed);
				yield return null;
			}

			this.transform.localRotation = targetRotation;
			this.CoalFurnace.StartBurning(false);
			
			if (!canIgnite)
			{
				yield return new WaitForSeconds(this.FailWaitTime);
				this.StartCoroutine(this.ResetWheel());
				yield break;
			}

			// Cleared here only on success; the failure path clears it in ResetWheel.
			this._isTurning = false;
		}

		private IEnumerator ResetWheel()
		{
			AudioManager.QueueEvent(this.TurnSound, EventAction.PlaySound, this.gameObject);
			var targetRotation = Quaternion.Euler(this._startRotation);
			while (this.transform.localRotation != targetRotation)
			{
				this.transform.localRotation = Quaternion.RotateTowards(this.transform.localRotation, targetRotation, Time.deltaTime * this.RotationResetSpeed);
				yield return null;
			}

			this.transform.localRotation = targetRotation;
			this._isTurning = false;
		}

		public void TurnOffFlame()
		{
			// Marked as turning so the player cannot interact during the reset.
			this._isTurning = true;
			this.StartCoroutine(this.ResetWheel());
		}
	}
}
