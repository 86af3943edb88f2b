/*
 * Runs a button-sequence puzzle: each stage in CorrectButtons is an ordered list of buttons the
 * player must press in turn, and using the crank plays the current stage's sequence back as a
 * hint. Start links every child button and the crank back to this box. Buttons report player
 * presses to ButtonClicked, which advances _currentIndex within a stage and _currentList across
 * stages. Finishing a stage turns that stage's entry in DoneButtons, and finishing the last one
 * sets IsDone and opens the box. While IsPlaying is true the buttons and crank refuse input, and
 * only IsDone is saved.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Characters.Player;
using Characters.Player.MovementState;
using Director;
using Director.Inventory;
using SaveGame;
using Sound;
using UnityEngine;

namespace Game.CampFire
{
	public class MusicBox : MonoBehaviour, IInteractable, ISaveble
	{
		public float CrankRotationSpeed = 100;
		public float ButtonClickDistance = 0.4f;
		public float ButtonClickSpeed = 2;
		public float ButtonClickRotationSpeed = 200;
		public float WaitBeforeReset = 0.5f;
		public float PauseBetweenPlay = 0.5f;
		public float PlaySpeedMultiplier = 1.2f;
		
		public Transform PlayerTarget;
		public MusicBoxCrank Crank;
		public GameObject CrankModel;
		public Vector3 CrankRotation;
		public Animation OpenAnimation;

		public GameObject ButtonsParent;
		public SoundEvent ButtonClickedSound;
		public SoundEvent ButtonResetSound;

		[System.Serializable]
		public class MusicBoxButtonArrays
		{
			public MusicBoxButton[] array;
		}

		public SoundEvent OpenSound;
		public MusicBoxButtonArrays[] CorrectButtons;
		/// <summary>
		/// Indexed by stage number, so it needs at least as many entries as CorrectButtons has
		/// stages.
		/// </summary>
		public List<GameObject> DoneButtons;
		public Vector3 DoneButtonRotationAngles;
		public float DoneButtonRotationSpeed = 50;
		public SoundEvent DoneButtonClickSound;

		private List<MusicBoxButton> _buttons;
		/// <summary>
		/// Position, within the current stage's sequence, of the next button the player must press;
		/// reset on a wrong press and whenever the hint plays.
		/// </summary>
		private int _currentIndex;
		/// <summary>
		/// Index of the stage in CorrectButtons being solved; it also picks which sequence
		/// PressButtons plays.
		/// </summary>
		private int _currentList;
		private Collider _collider;

		public bool IsDone { get; set; }
		public bool IsPlaying { get; private set; }
		
		private void Start()
		{
			_collider = GetComponent<Collider>();
			// Collects MusicBoxButton components anywhere under ButtonsParent; each one needs its
			// MusicBox back-reference before it can answer CanInteract.
			_buttons = ButtonsParent.GetComponentsInChildren<MusicBoxButton>().ToList();
			foreach (MusicBoxButton button in _buttons)
			{
				button.MusicBox = this;
			}
			Crank.MusicBox = this;
			_currentList = 0;
		}

		public void OnPuzzleStart()
		{
			_collider.enabled = false;
		}
		
		public void OnPuzzleExit()
		{
			// The collider is turned back on at exit only if the puzzle is unsolved, so a solved
			// box can no longer be entered.
			_collider.enabled = !IsDone;
		}

		public bool CanInteract(ItemData item)
		{
			return item == null;
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			if (CanInteract(pickedUpItem))
			{
				// Hands control to the music-box movement state, with this box as its target.
				PlayerCamera.Instance.SetMovementState(PlayerMovementState.MovementState.MusicBox, this);
				return true;
			}
			return pickedUpItem == null;
		}

		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Hand;
		}

		public void ButtonClicked(MusicBoxButton musicBoxButton)
		{
			// Example with a stage of A, B, C: A then B bring _currentIndex to 2, and C makes it
			// 3, which equals the length and completes the stage. Any wrong press sends the index
			// back to 0, and that press does not count as a new first press.
			if (musicBoxButton == CorrectButtons[_currentList].array[_currentIndex])
			{
				_currentIndex++;
				if (_currentIndex >= CorrectButtons[_currentList].array.Length)
				{
					// Only the last stage sets IsDone and lets RotateTowards open the box; earlier
					// stages move on to the next list with the index restarted.
					if (_currentList >= CorrectButtons.Length - 1)
					{
						IsDone = true;
						StartCoroutine(RotateTowards(DoneButtons[_currentList], DoneButtonRotationAngles, true));
					}
					else
					{
						StartCoroutine(RotateTowards(DoneButtons[_currentList], DoneButtonRotationAngles, false));
						_currentList++;
						_currentIndex = 0;	
					}
				}
			}
			else
			{
				_currentIndex = 0;
			}
		}

		public void PlayMusic()
		{
			IsPlaying = true;
			// Playing the hint discards the player's partial progress on the current stage.
			_currentIndex = 0;
			StartCoroutine(RotateCrank());
			StartCoroutine(PressButtons());
		}

		private IEnumerator PressButtons()
		{
			int index = 0;
			float waitTime = PauseBetweenPlay;
			bool waitForClick = true;
			
			// Demo presses use PressButton(false), so they animate and sound but never reach
			// ButtonClicked.
			CorrectButtons[_currentList].array[index].PressButton(false);

			// Each button stays IsClicked through its whole down-and-up cycle. The loop waits for
			// that to clear, then counts PauseBetweenPlay down before pressing the next button, so
			// presses never overlap. Once the index passes the last button the loop ends, which
			// also stops RotateCrank.
			while (index < CorrectButtons[_currentList].array.Length)
			{
				if (waitForClick)
				{
					if (!CorrectButtons[_currentList].array[index].IsClicked)
					{
						index++;
						waitForClick = false;
						waitTime = PauseBetweenPlay;
					}
				}
				else
				{
					waitTime -= Time.deltaTime;
					if (waitTime <= 0)
					{
						CorrectButtons[_currentList].array[index].PressButton(false);
						waitForClick = true;
					}
				}
				
				

				yield return null;
			}

			IsPlaying = false;
		}

		private IEnumerator RotateTowards(GameObject button, Vector3 targetAngles, bool isFinal)
		{
			// The target is relative to the current rotation, so each call turns the object a
			// further DoneButtonRotationAngles.
			Quaternion targetRotation = button.transform.localRotation * Quaternion.Euler(targetAngles);
			AudioManager.QueueEvent(DoneButtonClickSound, Fabric.EventAction.PlaySound, button);
			while (button.transform.localRotation != targetRotation)
			{
				// Turns at most DoneButtonRotationSpeed degrees per second until the target is
				// reached.
				button.transform.localRotation = Quaternion.RotateTowards(button.transform.localRotation, targetRotation, Time.deltaTime * DoneButtonRotationSpeed);
				yield return null;
			}

			if (isFinal)
			{
				OpenAnimation.Play();
				AudioManager.QueueEvent(OpenSound, Fabric.EventAction.PlaySound, gameObject);
			}
		}
		
		private IEnumerator RotateCrank()
		{
			while (IsPlaying)
			{
				// The target is recomputed from the current rotation every frame, so it is never
				// reached, and the crank keeps spinning at CrankRotationSpeed degrees per second
				// until IsPlaying turns false.
				CrankModel.transform.localRotation = Quaternion.RotateTowards(CrankModel.transform.localRotation, CrankModel.transform.localRotation * Quaternion.Euler(CrankRotation), Time.deltaTime * CrankRotationSpeed);
				yield return null;
			}
		}

		public void Save(SaveData saveData)
		{
			saveData.Put("MusicBox_IsDone", IsDone);
		}

		public void Load(SaveData saveData)
		{
			// A missing key keeps the current value.
			IsDone = saveData.GetBool("MusicBox_IsDone", IsDone);

			if (IsDone)
			{
				// Applies the done turn directly, with no animation or sound; OpenAnimation is not
				// played here.
				foreach (GameObject go in DoneButtons)
				{
					go.transform.localRotation = go.transform.localRotation * Quaternion.Euler(DoneButtonRotationAngles);
				}
			}

			// Fetched again here so this method does not depend on Start having run first.
			_collider = GetComponent<Collider>();
			_collider.enabled = !IsDone;
		}
	}
}
