/*
 * Runs the lantern that starts the lake light chain. Using the lantern item places it and opens
 * the bowl if it is still shut. An empty-handed use then lights it, and each later use turns its
 * top to the next entry in Lenses. Lighting fades in two lights and the emissive material, then
 * shines on the current lens through SetLightOnLens, which passes the beam along the stone holes.
 * After every turn RotateLens asks LakeLensStonePuzzle to check the chain, and that puzzle calls
 * PuzzleComplete to end all interaction. Load restores the saved flags and lens index, then snaps
 * rotation and lights with no animation or sound.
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
	public class LakeLantern : MonoBehaviour, IInteractable, ISaveble
	{
		/// <summary>
		/// Shader colour property on _emissiveFadeMaterial that FadeEmissive animates from black
		/// back to its stored colour.
		/// </summary>
		public const string EmissiveColorName = "_EmissiveColor";
		
		public float LightFadeSpeed = 5.0f;
		/// <summary>
		/// Slot in the materials array of the renderers on LanternTop and LanternModel that
		/// SetEmissiveMaterial replaces, so both renderers need more materials than this index.
		/// </summary>
		public int EmissiveMaterialIndex = 1;

		[Header("Lantern")]
		public ItemData LanternItem;
		public GameObject LanternLodGroup;
		public GameObject LanternModel;
		public GameObject LanternTop;
		public Light LensLight;
		public Light CookieLight;

		[Header("Bowl")]
		public Animation BowlAnimation;
		public SoundEvent BowlSound;

		[Header("Lense")]
		public string InvestigateEvent;
		public LakeLensStonePuzzle LakeLensPuzzle;
		public List<LakeLensStoneHole> Lenses;
		[Range(0, 3)]
		public int StartLensIndex;
		/// <summary>
		/// Euler angles multiplied onto the look rotation in GetTargetRotation, after the top has
		/// been aimed at the lens.
		/// </summary>
		public Vector3 RotationOffset;

		
		[Header("Sound")]
		public SoundEvent TurnOnSound;
		public SoundEvent LightSound;
		public SoundEvent TurnSound;
		public SoundEvent PlaceLanternSound;

		[Header("Materials")]
		public Material EmissiveMaterial;

		[Header("Game Director")]
		public string OnLanternPlaceEvent;

		/// <summary>
		/// Child 0 of the LensLight object. Its local z scale is set to the lantern-to-lens
		/// distance.
		/// </summary>
		private GameObject _moonRay;
		private bool _hasLantern;
		/// <summary>
		/// True until the bowl animation has played, either from an empty-handed use or when the
		/// lantern item is placed.
		/// </summary>
		private bool _hasBowl;
		/// <summary>
		/// True while RotateLens is running. It blocks further turns through CanInteract and
		/// UseItem.
		/// </summary>
		private bool _isChanging;
		private bool _isDone;

		/// <summary>
		/// Light intensities set in the scene, read in Start before the lights are zeroed, and used
		/// as the fade targets in TurnOnLight.
		/// </summary>
		private float _lensLightIntensity;
		private float _cookieLightIntensity;
		
		private int _currentLensIndex;

		/// <summary>
		/// Per-instance copy of EmissiveMaterial, so animating its colour leaves the shared asset
		/// unchanged.
		/// </summary>
		private Material _emissiveFadeMaterial;

		public bool IsOn { get; private set; }

		public LakeLensStoneHole TargetLens
		{
			// LakeLensStonePuzzle compares this against the first lens in its order.
			get { return Lenses[_currentLensIndex]; }
		}

		private void Start()
		{
			_hasBowl = true;
			_isDone = false;
			
			// Both intensities must be read before the zeroing below, or the fade targets would
			// become 0.
			_lensLightIntensity = LensLight.intensity;
			_cookieLightIntensity = CookieLight.intensity;

			LensLight.intensity = 0;
			CookieLight.intensity = 0;

			_moonRay = LensLight.gameObject.transform.GetChild(0).gameObject;
			_moonRay.SetActive(false);

			_currentLensIndex = StartLensIndex;
			// Snaps the top to face the start lens, so it already points there before the first
			// turn.
			LanternTop.transform.rotation = GetTargetRotation(Lenses[_currentLensIndex].transform);
			
			UpdateRayScale();
			_emissiveFadeMaterial = new Material(EmissiveMaterial);
		}

		public void ResetPuzzle()
		{
			// A placed lantern keeps its state. Only an unplaced one is put back to the start:
			// hidden, dark, bowl shut.
			if (_hasLantern)
				return;

			LanternLodGroup.SetActive(false);
			LensLight.gameObject.SetActive(false);
			CookieLight.gameObject.SetActive(false);

			LensLight.intensity = 0;
			CookieLight.intensity = 0;

			IsOn = false;
			_hasLantern = false;
			_hasBowl = true;
			_isChanging = false;
			_isDone = false;
		}

		private void UpdateRayScale()
		{
			// For example, a lens 4 units away gives a z scale of 4. Stone holes use half their
			// distance instead.
			float targetMagnitude = Vector3.Distance(transform.position, Lenses[_currentLensIndex].transform.position);
			_moonRay.transform.localScale = new Vector3(_moonRay.transform.localScale.x, _moonRay.transform.localScale.y, targetMagnitude);
		}

		public bool CanInteract(ItemData item)
		{
			if (!_isDone)
			{
				// Interactable when placing an item before the lantern is in, turning on a placed
				// lantern, opening the closed bowl, or turning a lit lantern that is not already
				// rotating.
				if ((item != null && !_hasLantern) || 
				    						(item == null && _hasLantern && !IsOn) ||
				                            (item == null && _hasBowl) ||
				                            (item == null && IsOn && !_isChanging))
					return true;
			}

			return false;
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem,
			PlayerCrosshair.CrosshairType icon)
		{
			// When an item is held, only LanternItem is accepted. Placing it also opens a
			// still-shut bowl, so no separate bowl step is needed.
			if(pickedUpItem != null)
			{
				if(pickedUpItem == LanternItem)
				{
					if (_hasBowl)
					{
						BowlAnimation.Play();
						_hasBowl = false;
						AudioManager.QueueEvent(BowlSound, gameObject: BowlAnimation.gameObject);
					}
					
					EnableLantern();
					return true;
				}
				return false;
			}

			// The branches are checked in this order: turn a lit lantern that is idle, else open
			// the bowl, else light a placed lantern. An empty hand returns true even when no
			// branch runs, such as while the lantern is turning.
			if (IsOn && !_isChanging)
			{
				TurnLantern();
			}
			else if (!IsOn && _hasBowl)
			{
				BowlAnimation.Play();
				_hasBowl = false;
				AudioManager.QueueEvent(BowlSound, gameObject: BowlAnimation.gameObject);
			}
			else if (!IsOn && _hasLantern)
			{
				TurnOnLight();
			}

			return true;
		}

		private void TurnLantern()
		{
			// Every lens is switched off first so the old beam chain is cleared. The new lens is
			// lit only once RotateLens ends.
			_isChanging = true;

			foreach (LakeLensStoneHole targetLens in Lenses)
			{
				targetLens.TurnOff();
			}
            
			_currentLensIndex += 1;
			// The index wraps around: with 4 lenses, index 3 becomes 0.
			if (_currentLensIndex >= Lenses.Count)
			{
				_currentLensIndex = 0;
			}

			StartCoroutine(RotateLens());

			AudioManager.QueueEvent(TurnSound, gameObject: LanternLodGroup);
		}

		/// <summary>
		/// With skipAnimation nothing yields, so StartCoroutine runs this to the end at once. That
		/// is how Load restores the aim in the same call.
		/// </summary>
		private IEnumerator RotateLens(bool skipAnimation = false)
		{
			Quaternion target = GetTargetRotation(Lenses[_currentLensIndex].transform);

			if (skipAnimation)
			{
				LanternTop.transform.rotation = target;
			}
			else
			{
				while (LanternTop.transform.rotation != target)
				{
					LanternTop.transform.rotation =
						Quaternion.RotateTowards(LanternTop.transform.rotation, target, Time.deltaTime * 100.0f);

					yield return null;
				}
			}

			UpdateRayScale();

			// The new lens is lit only if the lantern is placed and lit. It is then passed null as
			// sender, marking the lantern as the source.
			if (_hasLantern && IsOn)
			{
				Lenses[_currentLensIndex].SetLightOnLens(true, null);
			}
			
			LakeLensPuzzle.UpdateLensesPuzzle();
			// Cleared last, so a turn cannot start until the puzzle check has run.
			_isChanging = false;
		}

		private Quaternion GetTargetRotation(Transform targetTransform)
		{
			// Aims 0.6 units below the lens position rather than at its centre.
			Vector3 newTopRotation = targetTransform.position - Vector3.up * 0.6f;
			Quaternion target = Quaternion.LookRotation(newTopRotation - LanternTop.transform.position) * Quaternion.Euler(RotationOffset);
			return target;
		}

		private void EnableLantern(bool instant = false)
		{
			LanternLodGroup.SetActive(true);
			_hasLantern = true;

			// With instant set, the director event and the placement sound are skipped.
			if (!instant)
			{
				Manuscriptor.RunEvent(OnLanternPlaceEvent);
				AudioManager.QueueEvent(PlaceLanternSound, gameObject: LanternLodGroup);
			}
		}

		private IEnumerator FadeEmissive(bool fadeFast)
		{
			// The fast path installs the copy at whatever colour it already holds, with no
			// animation.
			if (fadeFast)
			{
				SetEmissiveMaterial(LanternTop);
				SetEmissiveMaterial(LanternModel);
				yield break;
			}
			
			Color emissiveOriginalColor = _emissiveFadeMaterial.GetColor(EmissiveColorName);

			_emissiveFadeMaterial.SetColor(EmissiveColorName, Color.black);
			Color currentEmissiveColor = Color.black;

			SetEmissiveMaterial(LanternTop);
			SetEmissiveMaterial(LanternModel);
			
			while (currentEmissiveColor != emissiveOriginalColor)
			{
				// Moves the colour in a straight line in RGBA space by at most 5 units per second.
				// A change of length 1 takes 0.2 seconds.
				currentEmissiveColor = Vector4.MoveTowards(currentEmissiveColor, emissiveOriginalColor, Time.deltaTime * 5.0f);
				_emissiveFadeMaterial.SetColor(EmissiveColorName, currentEmissiveColor);
				yield return null;
			}
		}

		private void SetEmissiveMaterial(GameObject forObject)
		{
			Renderer renderer = forObject.GetComponent<Renderer>();
			// Unity's materials getter returns a copy of the array, so the array must be assigned
			// back for the swap to take effect.
			Material[] materials = renderer.materials;
			materials[EmissiveMaterialIndex] = _emissiveFadeMaterial;
			renderer.materials = materials;
		}

		private void TurnOnLight(bool instant = false)
		{
			LensLight.gameObject.SetActive(true);
			CookieLight.gameObject.SetActive(true);
			
			StartCoroutine(FadeInLight(LensLight, _lensLightIntensity, instant));
			StartCoroutine(FadeInLight(CookieLight, _cookieLightIntensity, instant));
            
			// Lights the current lens before TurnLantern runs. In the non-instant case,
			// TurnLantern at once switches every lens off and moves to the next one, so the beam
			// settles on the lens after the current index once the turn ends.
			Lenses[_currentLensIndex].SetLightOnLens(true, null);
			
			_moonRay.SetActive(true);
			IsOn = true;

			if (!instant)
			{
				AudioManager.QueueEvent(TurnOnSound, gameObject: LanternLodGroup);
				AudioManager.QueueEvent(LightSound, gameObject: LanternLodGroup);
				TurnLantern();
			}

			StartCoroutine(FadeEmissive(instant));
		}

		public InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			// Both special icons need the bowl opened. A shut bowl or an empty stand shows the
			// hand icon.
			if (_hasLantern && !IsOn && !_hasBowl)
				return InteractSymbol.Light;

			if (_hasLantern && IsOn && !_hasBowl)
				return InteractSymbol.Rotation;

			return InteractSymbol.Hand;
		}

		private IEnumerator FadeInLight(Light targetLight, float targetIntensity, bool instant = false)
		{
			if (!instant)
			{
				// Stops within 0.02 of the target and then snaps to it. With LightFadeSpeed 5, an
				// intensity of 10 takes about 2 seconds.
				while (Mathf.Abs(targetLight.intensity - targetIntensity) > 0.02f)
				{
					targetLight.intensity = Mathf.MoveTowards(targetLight.intensity, targetIntensity, Time.deltaTime * LightFadeSpeed);
					yield return null;
				}
			}

			targetLight.intensity = targetIntensity;
		}

		public void PuzzleComplete()
		{
			// _isDone makes CanInteract return false from now on.
			_isDone = true;
			enabled = false;
		}

		public void Save(SaveData saveData)
		{
			saveData.Put("LakeLantern_IsOn", IsOn);
			saveData.Put("LakeLantern_HasLantern", _hasLantern);
			saveData.Put("LakeLantern_HasBowl", _hasBowl);
			saveData.Put("LakeLantern_IsChanging", _isChanging);
			saveData.Put("LakeLantern_IsDone", _isDone);
			saveData.Put("LakeLantern_CurrentLensIndex", _currentLensIndex);
		}

		public void Load(SaveData saveData)
		{
			// Each value falls back to its current field value when the key is absent.
			IsOn = saveData.GetBool("LakeLantern_IsOn", IsOn);
			_hasLantern = saveData.GetBool("LakeLantern_HasLantern", _hasLantern);
			LanternLodGroup.SetActive(_hasLantern);

			_hasBowl = saveData.GetBool("LakeLantern_HasBowl", _hasBowl);
			_isChanging = saveData.GetBool("LakeLantern_IsChanging", _isChanging);
			_isDone = saveData.GetBool("LakeLantern_IsDone", _isDone);
			_currentLensIndex = saveData.GetInt("LakeLantern_CurrentLensIndex", _currentLensIndex);
			// Runs after IsOn and the index are restored, so the restored lens is lit during this
			// call when the lantern is on.
			StartCoroutine(RotateLens(skipAnimation: true));
			
			if (IsOn)
			{
				// The instant path keeps the restored index, because it skips TurnLantern and the
				// sounds.
				TurnOnLight(instant: true);
				StartCoroutine(FadeEmissive(fadeFast: true));
			}
		}
	}
}
