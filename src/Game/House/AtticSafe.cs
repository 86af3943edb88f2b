/*
 * Runs a button-combination puzzle. Using the safe with empty hands puts the player into the Safe
 * movement state, and each AtticSafeButton reports to ButtonClicked when its press animation ends.
 * Once the number of presses reaches the number of CorrectButtons, the safe either opens and locks
 * every button, or sends the pressed buttons back up. IsDone is the only saved state.
 */
using System.Collections.Generic;
using System.Linq;
using Characters.Player;
using Director.Inventory;
using Sound;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Game.House
{
	public class AtticSafe : MonoBehaviour, IInteractable, SaveGame.ISaveble
	{
		public Transform PlayerTarget;
		public Animation CompleteAnimation;
		public GameObject Buttons;
		public Transform LanternPosition;
		public List<AtticSafeButton> CorrectButtons;
		public SoundEvent ButtonClickSound;
		public SoundEvent ResetSound;
		public SoundEvent OpenSound;

		public float ButtonClickSpeed = 2f;
		public float ButtonClickRotationSpeed = 200f;
		public float ButtonClickDistance = 0.4f;

		public bool IsDone { get; private set; }

		private Collider _collider;
		private List<AtticSafeButton> _clickedButtons;
		private List<AtticSafeButton> _allButtons;

		private void Start()
		{
			_collider = GetComponent<Collider>();
			_clickedButtons = new List<AtticSafeButton>(4);
			// Gathered once, so CompletePuzzle can lock every one of these buttons and not only
			// the pressed ones.
			_allButtons = Buttons.GetComponentsInChildren<AtticSafeButton>().ToList();
		}

		public void OnPuzzleStart()
		{
			_collider.enabled = false;
		}

		public void OnPuzzleExit()
		{
			_collider.enabled = true;
		}

		public bool CanInteract(ItemData item)
		{
			return item == null && !IsDone;
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			if (CanInteract(pickedUpItem)) {
				PlayerCamera.Instance.SetMovementState(Characters.Player.MovementState.PlayerMovementState.MovementState.Safe, this);
				return true;
			}

			return false;
		}

		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Hand;
		}

		public void ButtonClicked(AtticSafeButton atticSafeButton)
		{
			_clickedButtons.Add(atticSafeButton);
			if (_clickedButtons.Count >= CorrectButtons.Count)
			{
				// Checks membership only: Find yields the button or null, which Unity's
				// object-to-bool conversion turns into true or false. With CorrectButtons A, B, C,
				// D, the presses C, A, D, B open the safe, while A, C, X, B reset all four on the
				// fourth press.
				var validInputSequence = _clickedButtons.All(clickedButton => CorrectButtons.Find(b => b == clickedButton));
				if (validInputSequence)
				{
					CompletePuzzle();
				}
				else
				{
					foreach (var atticSafeButton1 in _clickedButtons) {
						atticSafeButton1.ResetButton();
					}
					_clickedButtons.Clear();
				}
			}
		}

		private void CompletePuzzle()
		{
			Debug.Log("Attic safe complete!");
			foreach (var atticSafeButton in _allButtons) {
				atticSafeButton.CompletePuzzle();
			}
			IsDone = true;
			CompleteAnimation.Play();
			AudioManager.QueueEvent(OpenSound, gameObject:CompleteAnimation.gameObject);
			// Deactivating the safe also takes its collider out of play.
			gameObject.SetActive(false);
		}

		public void Save(SaveGame.SaveData saveData)
		{
			saveData.Put("AtticSafe_IsDone", IsDone);
		}

		public void Load(SaveGame.SaveData saveData)
		{
			// A missing key keeps the current value, and only the flag is restored.
			IsDone = saveData.GetBool("AtticSafe_IsDone", IsDone);
		}
	}
}
