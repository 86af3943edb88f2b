/*
 * Controls one stone hole in the lake light chain. The player places the lens item in it, and
 * empty-handed uses then swing it back and forth across OtherLenses. A lit hole with a lens passes
 * the beam to LakeLensTarget through SetLightOnLens, which recurses down the chain and records who
 * sent the light. A hole therefore goes dark only when its own sender withdraws. After placing a
 * lens or finishing a turn, the hole asks the shared LakeLensStonePuzzle to check the chain. That
 * puzzle is supplied through SetLakeStonePuzzle and provides the sounds and the aim offset.
 */
using System.Collections;
using System.Collections.Generic;
using Characters.Player;
using Characters.Player.MovementState;
using static Characters.Player.PlayerCamera;
using static Characters.Player.PlayerCrosshair;
using Director.Inventory;
using SaveGame;
using Sound;
using UnityEngine;

namespace Game.Lake
{
	public class LakeLensStoneHole : MonoBehaviour, IInteractable, ISaveble
	{
		public ItemData LensItem;
		public GameObject HangingLens;
		public Light BouncingLight;
		/// <summary>
		/// The holes this one can aim at. SwitchLightTarget walks them back and forth.
		/// </summary>
		public List<LakeLensStoneHole> OtherLenses;
		/// <summary>
		/// Index into OtherLenses that ResetPuzzle aims at.
		/// </summary>
		public int StartRotationLens;

		private bool _hasLightOn;
		private bool _isComplete;
		private bool _isChanging;

		/// <summary>
		/// Direction of the back-and-forth walk through OtherLenses.
		/// </summary>
		private bool _isCountingUp = true;
		private int _currentLookingLensIndex;

		/// <summary>
		/// The hole that lit this one, or null when the light came from the lantern. It is used to
		/// ignore switch-offs from other holes and to avoid sending light straight back.
		/// </summary>
		private LakeLensStoneHole _lakeLensSender;
		private LakeLensStonePuzzle _lensPuzzle;
		private GameObject _moonRay;

		/// <summary>
		/// Updated only when RotateLens finishes, so during a turn it still names the old target.
		/// </summary>
		public LakeLensStoneHole LakeLensTarget { get; private set; }
		public bool HasLens { get; private set; }

		private void OnEnable()
		{
			// Fetched on enable, so the ray object exists before ResetPuzzle or Load scales it.
			_moonRay = BouncingLight.gameObject.transform.GetChild(0).gameObject;
		}

		public void ResetPuzzle()
		{
			// A hole that holds a lens keeps its aim and state. Only empty holes go back to the
			// start.
			if(HasLens)
				return;

			HangingLens.SetActive(false);
			BouncingLight.gameObject.SetActive(false);
			
			HasLens = false;

			_isCountingUp = true;
			_isComplete = false;

			_currentLookingLensIndex = StartRotationLens;
			LakeLensTarget = OtherLenses[_currentLookingLensIndex];
			
			SetLensRotation(OtherLenses[_currentLookingLensIndex].transform);
			
			// Starting on the last index flips the direction, so the next step goes down. For
			// example, with 3 entries and a start of 2, the next turn goes to 1.
			if (_currentLookingLensIndex >= OtherLenses.Count - 1)
			{
				_isCountingUp = false;
			}

			_lakeLensSender = null;
			UpdateRayScale(LakeLensTarget.transform);
		}

		private void UpdateRayScale(Transform target)
		{
			float targetMagnitude = Vector3.Distance(transform.position, target.position);
			// Uses half the distance: a target 6 units away gives a z scale of 3.
			_moonRay.transform.localScale = new Vector3(_moonRay.transform.localScale.x, _moonRay.transform.localScale.y, targetMagnitude / 2.0f);
		}

		public bool CanInteract(ItemData item)
		{
			// Blocked when the puzzle is complete or a turn is running. A held item is allowed
			// only into an empty hole, and an empty hand only on a hole with a lens. The item's
			// type is checked in UseItem.
			return !_isComplete && !_isChanging && ((item != null && !HasLens) || 
			                                        (item == null && HasLens));
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem,
			PlayerCrosshair.CrosshairType icon)
		{
			if (CanInteract(pickedUpItem))
			{
				if (pickedUpItem != null)
				{
					if (pickedUpItem != LensItem)
						return false;

					EnableLens();

					// If light reached this hole before the lens was placed, it is shown and
					// forwarded now.
					if (_hasLightOn)
					{
						BouncingLight.gameObject.SetActive(true);
						PassOnLight(true);
					}
					
					_lensPuzzle.UpdateLensesPuzzle();
				}
				else if (HasLens)
				{
					// Set before the turn starts. It keeps CanInteract false until RotateLens
					// clears it.
					_isChanging = true;
					
					SwitchLightTarget();
				}

				return true;
			}

			return false;
		}

		public void SetLensRotation(Transform targetTransform)
		{
			HangingLens.transform.parent.rotation = GetTargetRotation(targetTransform);
		}

		public void ShineOnBox(Transform targetTransform)
		{
			StartCoroutine(RotateToBox(targetTransform));
		}
		
		private IEnumerator RotateToBox(Transform targetTransform)
		{
			Quaternion target = GetTargetRotation(targetTransform);

			while (HangingLens.transform.parent.rotation != target)
			{
				HangingLens.transform.parent.rotation =
					Quaternion.RotateTowards(HangingLens.transform.parent.rotation, target, Time.deltaTime * 100.0f);

				yield return null;
			}
			
			UpdateRayScale(targetTransform);
		}

		private void SwitchLightTarget()
		{
			// Withdraws the light from the current target before the index moves. The new target
			// gets light only when RotateLens finishes.
			PassOnLight(false);
			
			// Walks back and forth without wrapping. With 3 entries, starting at 0 and counting
			// up: 1, then 2 (flip), then 1, then 0 (flip), then 1.
			if (_isCountingUp)
			{
				_currentLookingLensIndex += 1;
				if (_currentLookingLensIndex >= OtherLenses.Count - 1)
				{
					_isCountingUp = false;
				}
			}
			else
			{
				_currentLookingLensIndex -= 1;
				if (_currentLookingLensIndex <= 0)
				{
					_isCountingUp = true;
				}
			}

			StartCoroutine(RotateLens(OtherLenses[_currentLookingLensIndex].transform));
		}

		private void EnableLens()
		{
			HasLens = true;

			HangingLens.SetActive(true);
			AudioManager.QueueEvent(_lensPuzzle.PlaceMirrorSound, gameObject: HangingLens);
		}

		public InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return InteractSymbol.Hand;
		}

		public void SetLightOnLens(bool isShining, LakeLensStoneHole sender)
		{
			// Acts only when the state changes. A switch-off from any hole other than the recorded
			// sender is ignored. Without a lens, the light is only recorded and goes no further.
			if (isShining != _hasLightOn)
			{
				if (sender != _lakeLensSender && !isShining)
					return;

				_hasLightOn = isShining;
				_lakeLensSender = sender;

				if (HasLens)
				{
					BouncingLight.gameObject.SetActive(isShining);
					PassOnLight(isShining);
				}
			}
		}

		public void TurnOff()
		{
			// Clears this hole alone without forwarding. The lantern calls it on every lens before
			// turning, so the whole chain is cleared at once.
			BouncingLight.gameObject.SetActive(false);
			_hasLightOn = false;
			_lakeLensSender = null;
		}

		private void PassOnLight(bool isShining)
		{
			// Never sends light back to the hole that lit this one. In longer loops, the change
			// check in SetLightOnLens stops the recursion.
			if (LakeLensTarget != null && _lakeLensSender != LakeLensTarget)
			{
				LakeLensTarget.SetLightOnLens(isShining, this);
			}

			UpdateRayScale(LakeLensTarget.transform);
		}

		public void SetLakeStonePuzzle(LakeLensStonePuzzle lensPuzzle)
		{
			_lensPuzzle = lensPuzzle;
		}

		public void CompletePuzzle()
		{
			_isComplete = true;
		}
		
		private IEnumerator RotateLens(Transform targetTransform)
		{
			// The turn sound plays at the start, before the rotation.
			AudioManager.QueueEvent(_lensPuzzle.TurnSound, gameObject: HangingLens);
			Quaternion target = GetTargetRotation(targetTransform);

			while (HangingLens.transform.parent.rotation != target)
			{
				HangingLens.transform.parent.rotation =
					Quaternion.RotateTowards(HangingLens.transform.parent.rotation, target, Time.deltaTime * 100.0f);

				yield return null;
			}
			
			// The target switches only now, and the current light state is re-sent to it before
			// the puzzle check.
			LakeLensTarget = OtherLenses[_currentLookingLensIndex];
			PassOnLight(_hasLightOn);
			_lensPuzzle.UpdateLensesPuzzle();
			_isChanging = false;
		}

		private Quaternion GetTargetRotation(Transform targetTransform)
		{
			// Aims LensPositionDownAmount below the target's position, 0.2 units by default, with
			// no extra offset.
			Vector3 newLensRotation = targetTransform.position - Vector3.up * _lensPuzzle.LensPositionDownAmount;
			Quaternion target = Quaternion.LookRotation(newLensRotation - HangingLens.transform.position);
			return target;
		}

		public void Save(SaveData saveData)
		{
			// The ray scale is saved directly, because it depends on the target at save time.
			saveData.Put("LakeLensStoneHole_MoonRayScale", _moonRay.transform.localScale);
			saveData.Put("LakeLensStoneHole_HasLens", HasLens);
			saveData.Put("LakeLensStoneHole_HasLightOn", _hasLightOn);
			saveData.Put("LakeLensStoneHole_IsCountingUp", _isCountingUp);
			saveData.Put("LakeLensStoneHole_IsComplete", _isComplete);
			saveData.Put("LakeLensStoneHole_IsChanging", _isChanging);
			saveData.Put("LakeLensStoneHole_CurrentLookingLensIndex", _currentLookingLensIndex);
		}

		public void Load(SaveData saveData)
		{
			_moonRay.transform.localScale = saveData.GetVector3("LakeLensStoneHole_MoonRayScale", _moonRay.transform.localScale);
			HasLens = saveData.GetBool("LakeLensStoneHole_HasLens", HasLens);
			_hasLightOn = saveData.GetBool("LakeLensStoneHole_HasLightOn", _hasLightOn);
			_isCountingUp = saveData.GetBool("LakeLensStoneHole_IsCountingUp", _isCountingUp);
			_isComplete = saveData.GetBool("LakeLensStoneHole_IsComplete", _isComplete);
			_isChanging = saveData.GetBool("LakeLensStoneHole_IsChanging", _isChanging);
			_currentLookingLensIndex = saveData.GetInt("LakeLensStoneHole_CurrentLookingLensIndex", _currentLookingLensIndex);
			BouncingLight.gameObject.SetActive(_hasLightOn);

			LakeLensTarget = OtherLenses[_currentLookingLensIndex];
			// Light is forwarded only from a lit hole that holds a lens, matching SetLightOnLens.
			if (_hasLightOn && HasLens)
			{
				PassOnLight(true);
			}

			// Runs last. It changes only holes without a lens, putting them back to their start
			// aim.
			ResetPuzzle();
		}
	}
}
