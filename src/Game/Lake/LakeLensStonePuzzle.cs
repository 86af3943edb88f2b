/*
 * Holds the solution order for the lake lens chain and checks it whenever the lantern or a hole
 * finishes a change. The chain is solved when the lantern is lit and aims at the first hole in
 * LensesInOrder, and following LakeLensTarget four times reaches the next four holes, each holding
 * a lens. Then every hole and the lantern are locked, the director event runs, and the last hole
 * turns to SecretBox. Awake hands this puzzle to every listed hole.
 */
using System.Collections.Generic;
using Director;
using Sound;
using UnityEngine;

namespace Game.Lake
{
	public class LakeLensStonePuzzle : MonoBehaviour
	{
		public float LensPositionDownAmount = 0.2f;

		public List<LakeLensStoneHole> LensesInOrder;
		public LakeLantern LakeLantern;
		public GameObject SecretBox;
		public string CompleteEvent;

		public int AllowedWrongs;

		public SoundEvent TurnSound;
		public SoundEvent PlaceMirrorSound;

		private void Awake()
		{
			foreach (LakeLensStoneHole lens in LensesInOrder)
			{
				// Each hole needs this reference before any lens use or turn, for its sounds, aim
				// offset and completion checks.
				lens.SetLakeStonePuzzle(this);
			}
		}

		public void UpdateLensesPuzzle()
		{
			if (CheckIfDone())
			{
				Debug.Log("Lake puzzle complete!");
				
				foreach (LakeLensStoneHole lens in LensesInOrder)
				{
					lens.CompletePuzzle();
				}
				
				ShineOnSecretBox();
				LakeLantern.PuzzleComplete();
			}
		}

		private bool CheckIfDone()
		{
			// Indexes LensesInOrder up to 4, so the list needs at least five entries. The &&
			// operators stop at the first failed step.
			return
				LakeLantern.IsOn &&
				LakeLantern.TargetLens == LensesInOrder[0] &&
				IsCorrect(LakeLantern.TargetLens.LakeLensTarget, LensesInOrder[1]) &&
				IsCorrect(LakeLantern.TargetLens.LakeLensTarget.LakeLensTarget, LensesInOrder[2]) &&
				IsCorrect(LakeLantern.TargetLens.LakeLensTarget.LakeLensTarget.LakeLensTarget, LensesInOrder[3]) &&
				IsCorrect(LakeLantern.TargetLens.LakeLensTarget.LakeLensTarget.LakeLensTarget.LakeLensTarget, LensesInOrder[4]);
		}

		private bool IsCorrect(LakeLensStoneHole currentStoneHole, LakeLensStoneHole correctStoneHole)
		{
			// A null target is not correct; HasLens is read only for a real target.
			return currentStoneHole != null && currentStoneHole.HasLens && currentStoneHole == correctStoneHole;
		}

		public bool IsCorrectLens(LakeLensStoneHole lens, int inOrder)
		{
			// An index past the end returns false instead of throwing.
			if(inOrder >= LensesInOrder.Count)
				return false;
			
			return lens == LensesInOrder[inOrder];
		}

		private void ShineOnSecretBox()
		{
			Manuscriptor.RunEvent(CompleteEvent);
			// The last hole in the order is the one that turns to the box.
			LensesInOrder[LensesInOrder.Count - 1].ShineOnBox(SecretBox.transform);
		}

		public void DeactivateLensPuzzle()
		{
			LakeLantern.gameObject.SetActive(false);
			foreach (LakeLensStoneHole lens in LensesInOrder)
			{
				lens.gameObject.SetActive(false);
			}
		}

		public void ActivateLensPuzzle()
		{
			LakeLantern.gameObject.SetActive(true);
			// Each reset runs after its object is active again, so a hole's ray, fetched in
			// OnEnable, exists when ResetPuzzle scales it.
			LakeLantern.ResetPuzzle();
			foreach (LakeLensStoneHole lens in LensesInOrder)
			{
				lens.gameObject.SetActive(true);
				lens.ResetPuzzle();
			}
		}
	}
}
