/*
 * Lets the player investigate a box whose discs must each be turned to their correct rotation.
 * Using the box hands control to the PlayerCamera RotatingBox movement state with this box. Start
 * links each RotatingBoxDisc back to the box. When CheckIfDone finds every disc correct, it plays
 * the solved sound, waits one second, then plays the open animation and sound. Save and Load keep
 * only IsDone, and a box loaded as solved opens at once.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using Characters.Player.MovementState;
using static Characters.Player.PlayerCamera;
using static Characters.Player.PlayerCrosshair;
using Director;
using Director.Inventory;
using SaveGame;
using Sound;
using UnityEngine;

namespace Game.Lake
{
	public class RotatingBox : MonoBehaviour, IInteractable, ISaveble
	{
		public bool IsDone { get; private set; }
		public Transform PlayerTarget;
		public float RotatingSpeed = 10.0f;
		public Animation OpenAnimation;
		public SoundEvent OpenSound;
		public SoundEvent SolvedSound;
		public SoundEvent RotateDiscSound;
		public bool LeaveWhenDone;
		public float MinSoundMovement = 0.0001f;
		public List<RotatingBoxDisc> RotatingDiscs;

		private Collider _collider;

		private void Start()
		{
			_collider = GetComponent<Collider>();
			foreach (RotatingBoxDisc rotatingDisc in RotatingDiscs)
			{
				rotatingDisc.RotatingBox = this;
			}
		}
		
		public bool CanInteract(ItemData item)
		{
			return false;
		}

		public bool CanInvestigate(ItemData item)
		{
			// CanInteract is always false, so the box is reached only by investigating,
			// empty-handed, until it is solved.
			return item == null && !IsDone;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem,
			PlayerCrosshair.CrosshairType icon)
		{
			PlayerCamera.Instance.SetMovementState(PlayerMovementState.MovementState.RotatingBox, this);
			return true;
		}

		public InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return InteractSymbol.Hand;
		}

		public void OnPuzzleStart()
		{
			// The box's own collider is turned off while the puzzle runs and back on when the
			// player leaves.
			_collider.enabled = false;
		}
		
		public void OnPuzzleExit()
		{
			_collider.enabled = true;
		}

		public void CheckIfDone()
		{
			// An empty disc list never counts as solved.
			bool correct = RotatingDiscs.Count > 0;
			foreach (RotatingBoxDisc rotatingDisc in RotatingDiscs)
			{
				if (!rotatingDisc.InCorrectRotation())
				{
					correct = false;
					break;
				}
			}

			if (correct)
			{
				Debug.Log("Correct rotations!");
				IsDone = true;
				StartCoroutine(OpenLock());

				foreach (RotatingBoxDisc rotatingDisc in RotatingDiscs)
				{
					// Disc colliders are disabled so discs can no longer be selected once the box
					// is solved.
					rotatingDisc.GetComponent<Collider>().enabled = false;
				}
			}
		}

		public bool ShouldLeave()
		{
			// Leaving happens only if the box is solved and LeaveWhenDone is set.
			return IsDone && LeaveWhenDone;
		}

		private IEnumerator OpenLock()
		{
			AudioManager.QueueEvent(SolvedSound, gameObject: OpenAnimation.gameObject);
			yield return new WaitForSeconds(1.0f);
			OpenAnimation.Play();
			AudioManager.QueueEvent(OpenSound, gameObject: OpenAnimation.gameObject);
		}

		public void Save(SaveData saveData)
		{
			saveData.Put("RotatingBox_IsDone", IsDone);
		}

		public void Load(SaveData saveData)
		{
			IsDone = saveData.GetBool("RotatingBox_IsDone", IsDone);
			// The collider is fetched here so that OnPuzzleExit has one whether or not Start has
			// run.
			_collider = GetComponent<Collider>();

			if (IsDone)
			{
				OnPuzzleExit();
				// A solved box plays the open animation with no sounds and no delay.
				OpenAnimation.Play();
				foreach (RotatingBoxDisc rotatingDisc in RotatingDiscs)
				{
					rotatingDisc.GetComponent<Collider>().enabled = false;
				}
			}
		}
	}
}
