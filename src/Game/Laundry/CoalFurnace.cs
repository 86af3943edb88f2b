/*
 * Runs a furnace puzzle in which coal raises an effect value that must land between CorrectEffect
 * and OverheatEffect. While the door is open, Update watches the object the player holds. When a
 * coal piece enters the furnace's box collider, MoveCoal slides it inside, returns it to a
 * replenish point and adds its EffectValue. StartBurning, called by the igniter or by
 * LightFurnace, turns on flames, lights, embers and smoke. UpdateEffectAmount then scales the
 * visuals to the effect, marks the puzzle done or starts an overheat, and an overheat ends in
 * StopBurning, which resets everything. Start caches the light intensities and a material copy,
 * and Load runs Start first so those caches exist before state is restored.
 */
namespace Game.Laundry
{
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using Characters.Player;
	using Fabric;
	using SaveGame;
	using Sound;
	using UnityEngine;

	public class CoalFurnace : MonoBehaviour, ISaveble
	{
		public GameObject FurnaceDoor;
		public ToggableGameObject FurnaceOpen;
		public ToggableGameObject FurnaceClose;
		public GameObject FlameParticle;
		public GameObject DustParticles;
		public GameObject ReplenishPositionParent;
		public Transform InsideFurnacePosition;
		public GameObject BurningAudio;

		public SoundEvent IgniteSound;

		public Material GlowingCoalMaterial;
		/// <summary>
		/// Each renderer's first material slot gets one shared copy of GlowingCoalMaterial, so one
		/// emission fade lights all of them and the asset stays unchanged.
		/// </summary>
		public List<Renderer> GlowingCoalRenderers;

		public string PumpNotWorkingEvent;
		
		/// <summary>
		/// Shown in list order as the effect rises; with 4 piles, CorrectEffect 300 and effect 150,
		/// the first 2 show.
		/// </summary>
		public List<GameObject> CoalPiles;
		/// <summary>
		/// Upper clamp for the flame scale, whose target is CurrentEffectAmount / MaxEffect: 300 /
		/// 400 gives 0.75.
		/// </summary>
		public float MaxParticleScale = 1f;
		public List<ParticleSystem> SteamSprays;
		public ParticleSystem EmbersDoorOpen1;
		public ParticleSystem EmbersDoorOpen2;
		public ParticleSystem EmbersDoorClose;
		public ParticleSystem SmokeParticle;

		public List<SoftPointLight> BurningLights;
		public List<SoftSpotLight> BurningSpotLights;
		public SoftPointLight NotBurningLight;
		public CoalFurnaceDial FurnaceDial;
		public ParticleSystem OverheatParticle;

		/// <summary>
		/// Effects from CorrectEffect up to just under OverheatEffect solve the puzzle;
		/// OverheatEffect or more triggers an overheat.
		/// </summary>
		public int CorrectEffect = 300;
		public int OverheatEffect = 350;
		public int MaxEffect = 400;

		public float ParticleScaleSpeed = 0.1f;
		public float CoalMoveSpeed = 2f;

		public float CoalEmissiveFadeSpeed = 5f;
		public SoundEvent StartOverheatSound;
		public SoundEvent OverheatSound;
		public SoundEvent AddCoalSound;
		public SoundEvent SteamCorrectIdleLoop;

		private const float TimeBeforeReplenish = 0.1f;

		private const string EmissiveColorName = "_EmissiveColor";
		private BoxCollider _boxCollider;
		private Color _emissiveLowestColor;
		private Color _emissiveOriginalColor;
		private Color _currentEmissiveColor;

		private Material _coalMaterial;

		/// <summary>
		/// These counts only grow while the effect rises and return to 0 in StopBurning.
		/// </summary>
		private int _activeCoalPiles;
		private int _activeSteamSprays;
		/// <summary>
		/// Cached so GetComponent runs only when the held object changes, not every frame.
		/// </summary>
		private Coal _lastPickedUpCoal;
		private List<float> _burningLightsIntensities;
		private List<float> _burningSpotLightsIntensities;
		private List<Transform> _replenishPositions;
		private float _notBurningLightIntensity;
		private bool _isOpen;
		/// <summary>
		/// Load may run before Unity calls Start, so this keeps initialization from running twice.
		/// </summary>
		private bool _hasInitialized;
		/// <summary>
		/// Steps through the replenish points in order and wraps to 0.
		/// </summary>
		private int _randomReplenishIndex;

		public bool IsBurning { get; private set; }
		public bool IsDone { get; private set; }
		public int CurrentEffectAmount { get; private set; }
		public CoalFurnaceIgniter Igniter { get; set; }
		public bool IsOverheating { get; private set; }

		private void Start()
		{
			// Already initialized by an earlier Load.
			if (this._hasInitialized)
			{
				return;
			}

			this._boxCollider = this.GetComponent<BoxCollider>();
			// GetComponentsInChildren includes the parent's own transform, so the parent is also a
			// replenish point.
			this._replenishPositions = this.ReplenishPositionParent.GetComponentsInChildren<Transform>().ToList();
			this.FlameParticle.transform.localScale = Vector3.zero;
			this.FlameParticle.SetActive(false);
			this.DustParticles.SetActive(false);
			this.BurningAudio.SetActive(false);

			this._coalMaterial = new Material(GlowingCoalMaterial);
			this._emissiveOriginalColor = this._coalMaterial.GetColor(EmissiveColorName);
			this._emissiveLowestColor = Color.black;
			// The coal starts unlit; _emissiveOriginalColor keeps the lit color for StartBurning.
			this._coalMaterial.SetColor(EmissiveColorName, this._emissiveLowestColor);
			this._currentEmissiveColor = this._emissiveLowestColor;
			foreach (var glowingCoalRenderer in this.GlowingCoalRenderers)
			{
				this.SetEmissiveMaterial(this._coalMaterial, glowingCoalRenderer);
			}

			foreach (var coalPile in this.CoalPiles)
			{
				coalPile.SetActive(false);
			}

			foreach (var steamSpray in this.SteamSprays)
			{
				steamSpray.Stop();
			}

			this.EmbersDoorClose.Stop();
			this.EmbersDoorOpen1.Stop();
			this.EmbersDoorOpen2.Stop();
			this.SmokeParticle.Stop();

			// Holds the intensities set in the editor, index-matched to BurningLights, before they
			// are zeroed; StartBurning restores from this list.
			this._burningLightsIntensities = new List<float>(this.BurningLights.Count);
			foreach (var burningLight in this.BurningLights)
			{
				this._burningLightsIntensities.Add(burningLight.Intensity);
				burningLight.SetIntensity(0);
			}

			// The light for the unlit state stays on at its editor intensity; StartBurning and
			// StopBurning fade between it and the burning lights.
			this._notBurningLightIntensity = this.NotBurningLight.Intensity;

			this._burningSpotLightsIntensities = new List<float>(this.BurningSpotLights.Count);
			foreach (var burningSpotLight in this.BurningSpotLights)
			{
				this._burningSpotLightsIntensities.Add(burningSpotLight.Intensity);
				burningSpotLight.Intensity = 0;
			}

			this.OverheatParticle.Stop();
			this._hasInitialized = true;
		}

		public void Update()
		{
			if (this._isOpen)
			{
				var pickupable = PlayerCamera.Instance.Pickupable;
				if (pickupable == null)
				{
					return;
				}

				// Refetch only when the held object changes.
				if (this._lastPickedUpCoal == null || pickupable.Transform != this._lastPickedUpCoal.transform)
				{
					this._lastPickedUpCoal = pickupable.Transform.GetComponent<Coal>();
				}

				// The held object has no Coal component.
				if (this._lastPickedUpCoal == null)
				{
					return;
				}

				// Bounds is the world-space box of the collider, tested against the coal's pivot.
				if (this._boxCollider.bounds.Contains(this._lastPickedUpCoal.transform.position))
				{
					this.StartCoroutine(this.MoveCoal(this._lastPickedUpCoal));
				}
			}
		}

		/// <summary>
		/// Moves RGBA as a 4D point by speed × deltaTime per second; from black (0,0,0,1) to white,
		/// a distance of about 1.73, at speed 5 it takes about 0.35 s.
		/// </summary>
		private IEnumerator FadeEmissiveColor(Color target, float speed)
		{
			while (this._currentEmissiveColor != target)
			{
				this._currentEmissiveColor = (Color)Vector4.MoveTowards(this._currentEmissiveColor, target, Time.deltaTime * speed);
				this._coalMaterial.SetColor(EmissiveColorName, this._currentEmissiveColor);
				yield return null;
			}
		}

		/// <summary>
		/// skipFade is true when StartBurning restores state from a save, so the lights jump to
		/// their value at once.
		/// </summary>
		private void ChangeLight(bool skipFade, SoftPointLight softLight, float targetIntesity, float delay = 0f)
		{
			if (skipFade)
			{
				softLight.SetIntensity(targetIntesity);
			}
			else
			{
				this.StartCoroutine(this.FadeLight(softLight, targetIntesity, delay));
			}
		}

		/// <summary>
		/// After the delay, moves 5 intensity units per second and snaps once within 0.01; going
		/// from 2 to 0 takes about 0.4 s.
		/// </summary>
		private IEnumerator FadeLight(SoftPointLight softLight, float targetIntesity, float delay = 0f)
		{
			yield return new WaitForSeconds(delay);

			while (System.Math.Abs(softLight.Intensity - targetIntesity) > 0.01f)
			{
				softLight.SetIntensity(Mathf.MoveTowards(softLight.Intensity, targetIntesity, Time.deltaTime * 5f));
				yield return null;
			}

			softLight.SetIntensity(targetIntesity);
		}

		private IEnumerator FadeLight(SoftSpotLight softLight, float targetIntesity, float delay = 0f)
		{
			yield return new WaitForSeconds(delay);

			while (System.Math.Abs(softLight.Intensity - targetIntesity) > 0.01f)
			{
				softLight.Intensity = Mathf.MoveTowards(softLight.Intensity, targetIntesity, Time.deltaTime * 5f);
				yield return null;
			}

			softLight.Intensity = targetIntesity;
		}

		private void SetEmissiveMaterial(Material material, Renderer coalRenderer)
		{
			// Renderer.materials returns a copy of the array, so the edit only takes effect when
			// the array is assigned back.
			var newMaterials = coalRenderer.materials;
			newMaterials[0] = material;
			coalRenderer.materials = newMaterials;
		}

		public void StartBurning(bool overrideIgnite = false)
		{
			// Nothing lights when the furnace is already burning without override, or when the
			// effect is 0 or less.
			if ((this.IsBurning && !overrideIgnite) || this.CurrentEffectAmount <= 0)
			{
				// The dry ignite puff plays only when the effect is exactly 0.
				if (this.CurrentEffectAmount == 0)
				{
					this.StartCoroutine(this.IgniteWithNoCoal());
				}
				return;
			}

			this.IsBurning = true;
			this.BurningAudio.SetActive(true);

			// Restoring from a save lights the fire silently.
			if (!overrideIgnite)
			{
				AudioManager.QueueEvent(this.IgniteSound, EventAction.PlaySound, this.gameObject);
			}

			this.FlameParticle.SetActive(true);
			this.StartCoroutine(this.ScaleFlameParticle((float)this.CurrentEffectAmount / (float)this.MaxEffect, true, 0f));
			this.StartCoroutine(this.FadeEmissiveColor(this._emissiveOriginalColor, this.CoalEmissiveFadeSpeed));
			// May immediately mark the puzzle done or start an overheat based on the current
			// amount.
			this.UpdateEffectAmount();

			if (this._isOpen)
			{
				this.EmbersDoorOpen1.Play();
				this.EmbersDoorOpen2.Play();
			}
			else
			{
				this.EmbersDoorClose.Play();
			}

			this.SmokeParticle.Play();

			for (var i = 0; i < this.BurningLights.Count; i++)
			{
				this.ChangeLight(overrideIgnite, this.BurningLights[i], this._burningLightsIntensities[i], 0);
			}

			for (var i = 0; i < this.BurningSpotLights.Count; i++)
			{
				// Spot lights always fade, even when overrideIgnite makes the point lights snap.
				this.StartCoroutine(this.FadeLight(this.BurningSpotLights[i], this._burningSpotLightsIntensities[i],0));
			}

			this.ChangeLight(overrideIgnite, this.NotBurningLight, 0, 0);
		}

		private void UpdateEffectAmount()
		{
			// While burning, effect 310 (with 300/350/400) marks the puzzle done, and 360 is
			// raised to 400 and starts an overheat.
			if (this.IsBurning)
			{
				if (this.CurrentEffectAmount >= this.OverheatEffect)
				{
					// Raised to MaxEffect so the dial swings to its full end before shutdown.
					this.CurrentEffectAmount = this.MaxEffect;
					this.StartCoroutine(this.WaitToOverheat());
					this.PuzzleIsDone(false);
				}
				else if(this.CurrentEffectAmount >= this.CorrectEffect)
				{
					this.PuzzleIsDone(true);
				}
				
				this.StartCoroutine(this.ScaleFlameParticle((float)this.CurrentEffectAmount / (float)this.MaxEffect, true, 0f));
				

				if (this._activeSteamSprays < this.SteamSprays.Count)
				{
					// With 3 sprays and effect 200: 200 / 300 × 3 = 2, so the first two play; once
					// all sprays play this is not recomputed.
					this._activeSteamSprays = Mathf.Clamp((int)((float)this.CurrentEffectAmount / this.CorrectEffect * this.SteamSprays.Count), 0, this.SteamSprays.Count);

					if (this._activeSteamSprays > 0)
					{
						for (var i = 0; i < this._activeSteamSprays; i++)
						{
							this.SteamSprays[i].Play();
						}
					}
				}
			}

			// Runs even when the furnace is not burning, so coal added to a cold furnace still
			// shows piles.
			if (this._activeCoalPiles < this.CoalPiles.Count)
			{
				this._activeCoalPiles = Mathf.Clamp((int)((float)this.CurrentEffectAmount / this.CorrectEffect * this.CoalPiles.Count), 0, this.CoalPiles.Count);
				if (this._activeCoalPiles > 0)
				{
					for (var i = 0; i < this._activeCoalPiles; i++)
					{
						this.CoalPiles[i].SetActive(true);
					}
				}
			}
		}

		private void StopBurning()
		{
			// All coal added so far is lost; the furnace has to be filled again.
			this.CurrentEffectAmount = 0;
			this.IsBurning = false;
			this.StartCoroutine(this.FadeEmissiveColor(this._emissiveLowestColor, this.CoalEmissiveFadeSpeed));
			this.BurningAudio.SetActive(false);
			// Igniter is set by CoalFurnaceIgniter.Start; it must be set before the furnace can
			// stop.
			this.Igniter.TurnOffFlame();
			
			foreach (var coalPile in this.CoalPiles)
			{
				coalPile.SetActive(false);
			}
			this._activeCoalPiles = 0;

			foreach (var steamSpray in this.SteamSprays)
			{
				steamSpray.Stop();
			}
			this._activeSteamSprays = 0;

			this.EmbersDoorClose.Stop();
			this.EmbersDoorOpen1.Stop();
			this.EmbersDoorOpen2.Stop();
			this.SmokeParticle.Stop();

			for (var i = 0; i < this.BurningLights.Count; i++)
			{
				// Lights fade out after a 1 s delay; the flame shrinks after 0.5 s and is then
				// deactivated.
				this.StartCoroutine(this.FadeLight(this.BurningLights[i], 0, 1f));
			}

			for (var i = 0; i < this.BurningSpotLights.Count; i++)
			{
				this.StartCoroutine(this.FadeLight(this.BurningSpotLights[i], 0, 1f));
			}

			this.StartCoroutine(this.FadeLight(this.NotBurningLight, this._notBurningLightIntensity, 1f));
			this.StartCoroutine(this.ScaleFlameParticle(0, false, 0.5f));
			this.IsOverheating = false;
		}

		private void PuzzleIsDone(bool done)
		{
			// Called on every UpdateEffectAmount at or past CorrectEffect, so each coal added
			// while solved queues the loop sound again.
			this.IsDone = done;

			if (done)
			{
				AudioManager.QueueEvent(this.SteamCorrectIdleLoop, EventAction.PlaySound, this.gameObject);
			}
			else
			{
				AudioManager.QueueEvent(this.SteamCorrectIdleLoop, EventAction.StopSound, this.gameObject);
			}


		}

		public void LightFurnace()
		{
			// One above CorrectEffect, e.g. 301, so StartBurning's UpdateEffectAmount marks the
			// puzzle done at once; if already burning, StartBurning returns but the amount is
			// still overwritten.
			this.CurrentEffectAmount = this.CorrectEffect + 1;

			this.StartBurning(false);
		}

		private IEnumerator WaitForDustParticles()
		{
			this.DustParticles.SetActive(true);
			yield return new WaitForSeconds(2f);
			this.DustParticles.SetActive(false);
		}

		private IEnumerator WaitToOverheat()
		{
			// Set first so MoveCoal stops adding coal effect during the overheat.
			this.IsOverheating = true;
			AudioManager.QueueEvent(this.StartOverheatSound, EventAction.PlaySound, this.gameObject);
			yield return new WaitForSeconds(0.2f);
			// Waits until the dial needle reaches the new effect, so the needle visibly hits the
			// maximum before shutdown; if the dial never updates, this keeps waiting.
			while (!this.FurnaceDial.IsUpdatedEffect)
			{
				yield return null;
			}

			this.OverheatParticle.Play();
			AudioManager.QueueEvent(this.OverheatSound, EventAction.PlaySound, this.gameObject);
			this.StopBurning();
		}

		private IEnumerator MoveCoal(Coal coal)
		{
			var pickupable = coal.GetComponent<IPickupable>();
			// Takes the coal out of the player's hands so the script can move it.
			pickupable.Drop(true);
			pickupable.SkipNextDropSound();

			// Vector3.MoveTowards lands exactly on the target, so this loop ends.
			while (coal.transform.position != this.InsideFurnacePosition.position)
			{
				coal.transform.position = Vector3.MoveTowards(coal.transform.position, this.InsideFurnacePosition.position, Time.deltaTime * this.CoalMoveSpeed);
				yield return null;
			}

			this.StartCoroutine(this.WaitForDustParticles());
			yield return new WaitForSeconds(TimeBeforeReplenish);

			// Each coal piece is reused by moving it back to a replenish point.
			coal.transform.position = this._replenishPositions[this._randomReplenishIndex].position;
			this._randomReplenishIndex++;

			if (this._randomReplenishIndex > this._replenishPositions.Count - 1)
			{
				this._randomReplenishIndex = 0;
			}

			pickupable.ActivateRigidBody();

			// The add-coal sound still plays during an overheat, but the effect does not change.
			if (!this.IsOverheating)
			{
				this.CurrentEffectAmount += coal.EffectValue;
				this.UpdateEffectAmount();
			}
			
			AudioManager.QueueEvent(this.AddCoalSound, EventAction.PlaySound, this.gameObject);
		}

		private IEnumerator ScaleFlameParticle(float targetScale, bool isActive, float waitBefore = 0f)
		{
			yield return new WaitForSeconds(waitBefore);

			// Target clamped to [0, MaxParticleScale]; growing from 0 to 0.75 covers about 1.3
			// units, which takes about 12 s at speed 0.1.
			var clampValue = Mathf.Clamp(targetScale, 0, this.MaxParticleScale);
			var newScale = new Vector3(clampValue, clampValue, clampValue);

			// TimeBeforeReplenish (0.1) serves here as the distance at which the scale snaps to
			// its target.
			while (Vector3.Distance(this.FlameParticle.transform.localScale, newScale) > TimeBeforeReplenish)
			{
				this.FlameParticle.transform.localScale = Vector3.MoveTowards(this.FlameParticle.transform.localScale, newScale, Time.deltaTime * this.ParticleScaleSpeed);
				yield return null;
			}

			this.FlameParticle.transform.localScale = newScale;
			this.FlameParticle.SetActive(isActive);
		}

		/// <summary>
		/// A short puff: the flame grows to 0.3, smoke plays for 0.5 s, the flame shrinks back, and
		/// IsBurning stays false.
		/// </summary>
		private IEnumerator IgniteWithNoCoal()
		{
			this.FlameParticle.SetActive(true);
			AudioManager.QueueEvent(this.IgniteSound, EventAction.PlaySound, this.gameObject);
			var newScale = new Vector3(0.3f, 0.3f, 0.3f);

			while (this.FlameParticle.transform.localScale != newScale)
			{
				this.FlameParticle.transform.localScale = Vector3.MoveTowards(this.FlameParticle.transform.localScale, newScale, Time.deltaTime * this.ParticleScaleSpeed);
				yield return null;
			}

			this.SmokeParticle.Play();

			yield return new WaitForSeconds(0.5f);

			newScale = new Vector3(0f, 0f, 0f);

			while (this.FlameParticle.transform.localScale != newScale)
			{
				this.FlameParticle.transform.localScale = Vector3.MoveTowards(this.FlameParticle.transform.localScale, newScale, Time.deltaTime * this.ParticleScaleSpeed);
				yield return null;
			}

			this.FlameParticle.transform.localScale = newScale;
			this.FlameParticle.SetActive(false);
			this.SmokeParticle.Stop();
		}

		public void Open()
		{
			this._isOpen = true;
			// Embers are switched only while burning; StartBurning picks the right set from
			// _isOpen.
			if (this.IsBurning)
			{
				this.EmbersDoorClose.Stop();
				this.EmbersDoorOpen1.Play();
				this.EmbersDoorOpen2.Play();
			}
		}

		public void Close()
		{
			this._isOpen = false;
			if (this.IsBurning)
			{
				this.EmbersDoorClose.Play();
				this.EmbersDoorOpen1.Stop();
				this.EmbersDoorOpen2.Stop();
			}
		}

		/// <summary>
		/// Only these four values are saved; lights, steam, flame and emission are rebuilt by
		/// StartBurning(true) on load.
		/// </summary>
		public void Save(SaveData saveData)
		{
			saveData.Put("CoalFurnace_IsOpen", this._isOpen);
			saveData.Put("CoalFurnace_IsBurning", this.IsBurning);
			saveData.Put("CoalFurnace_CurrentEffectAmount", this.CurrentEffectAmount);
			saveData.Put("CoalFurnace_ActiveCoalPiles", this._activeCoalPiles);
		}

		public void Load(SaveData saveData)
		{
			if (!this._hasInitialized)
			{
				// Creates the material copy and cached intensities, and sets the all-off visuals,
				// before any state is applied.
				this.Start();
			}

			this.LoadHatch(saveData);
			this.IsBurning = saveData.GetBool("CoalFurnace_IsBurning", this.IsBurning);
			this.CurrentEffectAmount = saveData.GetInt("CoalFurnace_CurrentEffectAmount", this.CurrentEffectAmount);
			this._activeCoalPiles = saveData.GetInt("CoalFurnace_ActiveCoalPiles", this._activeCoalPiles);
			// Start hid the piles; the restored ones are shown again.
			for (var i = 0; i < this._activeCoalPiles; i++) this.CoalPiles[i].SetActive(true);

			if (this.IsBurning)
			{
				// The override lets StartBurning pass its IsBurning guard, skip the ignite sound
				// and snap the point lights.
				this.StartBurning(true);
			}
		}

		private void LoadHatch(SaveData saveData)
		{
			this._isOpen = saveData.GetBool("CoalFurnace_IsOpen", this._isOpen);
			// FurnaceOpen is active while the door is closed, and FurnaceClose while it is open.
			this.FurnaceOpen.SetActive(!this._isOpen);
			this.FurnaceClose.SetActive(this._isOpen);
		}
	}
}
