/*
 * Turns a candle on and off when used, fading its light, its emissive material and its particles,
 * and queuing sounds through AudioManager. Start sets the first state from FlameActiveFromStart.
 * Activate and Deactivate run the fades as coroutines, and FadeLight keeps IsChanging true until a
 * light fade and its trailing delays end, which blocks further uses. The light is reached through
 * LightProxy, which wraps either a SoftPointLight or a Unity Light. Save stores whether the candle
 * is lit and the soft light's shadow type, and Load relights it without fades or the turn-on
 * sound.
 */
using System;
using SaveGame;
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;
using Fabric;
using Sound;

namespace MireVia
{
	/// <summary>
	/// This script is responsible for handling a candle with a moving light on it, which the player can activate. When the player interact with it, it will
	/// turn on, but if it already is on, then it will turn off. This script handles the turning on/off of the candle, and the animation of both the flame
	/// and the candle light source.
	/// </summary>
	[PrefabSaveable(Saveable.RegisterEvent.OnEnable)]
	public class Candle : MonoBehaviour, Game.IInteractable, ISaveble
	{
		[FormerlySerializedAs("TurnLightOnOnStart")]
		public bool FlameActiveFromStart;
        [FormerlySerializedAs("Flame")] public Light FlameOld;
        [FormerlySerializedAs("SoftPointLight")] public SoftPointLight SoftFlame;

		public float FlameAnimationFasterSpeed = 1.5f;
		public float LightStartSpeed = 8f;
		public float LightStopSpeed = 8f;
		public float LightFadeLevel = 1f;
		
		public float EmissiveStartSpeed = 5f;
		public float EmissiveStopSpeed = 5f;

		public float ParticleFadeInSpeed = 0.1f;

		public Animation MovementAnimation;
		public ParticleSystem Particles;

		public MeshRenderer Renderer;
		public MeshRenderer SecondRenderer;
		public Material EmissiveMaterial;
		public Material NoEmissiveMaterial;
		/// <summary>
		/// Slot in Renderer's material array that SetEmissiveMaterial replaces.
		/// </summary>
		public int EmissiveIndex;

		private Color _emissiveLowestColor;
		private Color _emissiveOriginalColor;
		private Color _currentEmissiveColor;

		private Animation _flameAnimation;
		private string _flameAnimationClip;
		private Material _emissiveFadeMaterial;
		private Coroutine _flameAnimationRoutine;
		private Coroutine _emissiveFadeRoutine;
		/// <summary>
		/// Original particle scale, captured the first time the particles fade in so that later
		/// fades grow back to the same size.
		/// </summary>
		private Vector3? _particleTargetScale;

		private const float RandomnessFactor = 2f;
		private const string EmissiveColorName = "_EmissiveColor";

		/// <summary>
		/// Built with no lights and refreshed from the current light fields on every Flame access.
		/// </summary>
		private LightProxy _proxyReuseObject = new LightProxy(null, null);

		public SoundEvent TurnOnSound;
		public SoundEvent TurnOffSound;
		public SoundEvent BurningSound;

		/// <summary>
		/// Intensity the light has in the scene before Start zeroes it; StartFlame fades back up to
		/// this value.
		/// </summary>
		private float _flameIntensity = 1;

		public List<Renderer> OtherLODs;

		public LightProxy Flame
		{
			// Because the field starts non-null, each access normally calls Set, which updates the
			// shared proxy from the current FlameOld and SoftFlame and returns that same object.
			get => _proxyReuseObject == null ? _proxyReuseObject = new LightProxy(FlameOld, SoftFlame) : _proxyReuseObject.Set(FlameOld, SoftFlame);
		}

		/// <summary>
		/// Returns if the candle is on, or not.
		/// </summary>
		public bool IsOn { get; protected set; }

		/// <summary>
		/// Set only by FadeLight, for the whole fade plus the waits that follow it.
		/// </summary>
		public bool IsChanging { get; protected set; }

		/// <summary>
		/// Start is called before the first frame update
		/// </summary>
		public virtual void Start()
		{
			// These setup steps read FlameActiveFromStart directly, so they do not depend on IsOn
			// being set first.
			StartUpFlame();
			StartUpParticles();

			// Emissive
			IsOn = FlameActiveFromStart;
			StartUpEmissive();

			if(MovementAnimation != null)
			{
				StartCoroutine(TurnOnMovementAnimation());
			}
		}

		private IEnumerator TurnOnMovementAnimation() // Randomize the start
		{
			// The animation stays disabled and stopped until a random delay of 0 to
			// RandomnessFactor seconds has passed.
			MovementAnimation.enabled = false;
			MovementAnimation.Stop();
			yield return new WaitForSeconds(UnityEngine.Random.Range(0f, RandomnessFactor));
			MovementAnimation.Play();
			MovementAnimation.enabled = true;
		}

		private void StartUpEmissive()
		{
			// The guard means the body runs at most once: the fade copy, once made, is reused by
			// every later fade, and repeat calls from Activate or Load do nothing.
			if(_emissiveFadeMaterial == null && EmissiveMaterial != null)
			{
				_emissiveFadeMaterial = new Material(EmissiveMaterial);   // To not manipulate the original material
				_emissiveOriginalColor = EmissiveMaterial.GetColor(EmissiveColorName);
				_emissiveLowestColor = Color.black;

				if(Renderer != null)
				{
					SetEmissiveMaterial(FlameActiveFromStart ? EmissiveMaterial : NoEmissiveMaterial);
				}
			}
		}

		private void StartUpFlame()
		{
			// The scene intensity is read before it is zeroed, so a candle that starts unlit still
			// knows its target brightness.
			_flameIntensity = Flame.intensity;
			Flame.intensity = FlameActiveFromStart ? _flameIntensity : 0;
			Flame.gameObject.SetActive(FlameActiveFromStart);  // To fade in light

			_flameAnimation = Flame.GetComponent<Animation>();
			if(_flameAnimation)
			{
				if(FlameActiveFromStart)
				{
					// Animation should be randomized
					StartCoroutine(TurnOnFlameAnimation());
					AudioManager.QueueEvent(BurningSound, gameObject: gameObject);
				}
				else
				{
					_flameAnimation.Stop();
					_flameAnimation.enabled = false;
				}

				// The clip name is kept so that clip's AnimationState speed can be changed later.
				_flameAnimationClip = _flameAnimation.clip.name;
			}
		}

		private void StartUpParticles()
		{
			if(Particles == null)
			{
				// Falls back to a ParticleSystem on this object, then to one on its children.
				Particles = GetComponent<ParticleSystem>();
				if(Particles == null)
				{
					Particles = GetComponentInChildren<ParticleSystem>();
				}
			}

			if(Particles != null)
			{
				if(FlameActiveFromStart)
				{
					Particles.Play();
				}
				else
				{
					Particles.Stop();
				}
			}
		}

		private IEnumerator TurnOnFlameAnimation()
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(0f, RandomnessFactor));
			_flameAnimation.enabled = true;
			_flameAnimation.Play();
			_flameAnimationRoutine = StartCoroutine(UpdateFlameAnimation());
		}

		public virtual bool CanInteract(Director.Inventory.ItemData item)
		{
			return item == null && !IsChanging;
		}

		public bool CanInvestigate(Director.Inventory.ItemData item)
		{
			return false;
		}

		public virtual bool UseItem(Characters.Player.PlayerCamera.PlayerInteractData playerInteractData, Director.Inventory.ItemData pickedUpItem, Characters.Player.PlayerCrosshair.CrosshairType icon)
		{
			if(pickedUpItem == null && !IsChanging)
			{
				ToggleLight();

				return true;
			}

			return false;
		}

		protected void ToggleLight()
		{
			if(IsOn)
			{
				Deactivate();
			}
			else
			{
				Activate();
			}
		}

		public void Activate()
		{
			if(!IsOn)
			{
				if(Particles != null)
				{
					// FadeInParticles shrinks the particles to zero scale and grows them back
					// while they play.
					StartCoroutine(FadeInParticles());
					Particles.Play();
				}

				StartFlame();

				// Emissive
				if(EmissiveMaterial != null)
				{
					StartUpEmissive();
					// The candle starts dim: the fade copy is set to black and placed in the
					// emissive slot, then faded to the original colour, after which the original
					// material replaces the copy.
					_emissiveFadeMaterial.SetColor(EmissiveColorName, _emissiveLowestColor);      // Start by setting the material to being dim
					_currentEmissiveColor = _emissiveLowestColor;
					SetEmissiveMaterial(_emissiveFadeMaterial);

					StartEmissiveFade(_emissiveOriginalColor, EmissiveMaterial, EmissiveStartSpeed);
				}

				AudioManager.QueueEvent(TurnOnSound, gameObject: gameObject);
				AudioManager.QueueEvent(BurningSound, gameObject: gameObject);
			}

			// Because IsOn is set outside the check, calling this on a lit candle changes nothing
			// else.
			IsOn = true;
		}

		public void ActiveWithoutFeedback()
		{
			// Emissive
			if(Renderer && EmissiveMaterial != null)
			{
				// Needs _emissiveFadeMaterial to exist already; Load calls StartUpEmissive before
				// this.
				SetEmissiveMaterial(EmissiveMaterial);
				_emissiveFadeMaterial.SetColor(EmissiveColorName, _emissiveOriginalColor);
			}

			// Particles
			StartUpParticles();
			if(Particles != null)
			{
				Particles.Play();
			}

			// Flame
			if(_flameAnimation)
			{
				_flameAnimation.enabled = true;
				_flameAnimation.Play();
			}

			AudioManager.QueueEvent(BurningSound, gameObject: gameObject);

			IsOn = true;
		}

		public void Deactivate()
		{
			if(IsOn)
			{
				if(Particles != null)
				{
					Particles.Stop();
					// Clear removes particles already emitted, so the visible flame disappears at
					// once instead of dying out.
					Particles.Clear();
				}

				StopFlame();

				// Emissive
				if(EmissiveMaterial != null)
				{
					// This mirrors Activate: the colour starts at full and fades to black, ending
					// on NoEmissiveMaterial.
					_emissiveFadeMaterial.SetColor(EmissiveColorName, _emissiveOriginalColor);
					_currentEmissiveColor = _emissiveOriginalColor;
					SetEmissiveMaterial(_emissiveFadeMaterial);

					StartEmissiveFade(_emissiveLowestColor, NoEmissiveMaterial, EmissiveStopSpeed);
				}

				AudioManager.QueueEvent(BurningSound, EventAction.StopSound, gameObject);
				AudioManager.QueueEvent(TurnOffSound, gameObject: gameObject);
			}

			IsOn = false;
		}


		private IEnumerator FadeInParticles()
		{
			if(!_particleTargetScale.HasValue)
			{
				_particleTargetScale = Particles.transform.localScale;
			}
			Vector3 targetSize = _particleTargetScale.Value;
			Particles.transform.localScale = Vector3.zero;
			// The loop ends once the scale is within 0.01 of the target. MoveTowards moves it at
			// most Time.deltaTime × ParticleFadeInSpeed per frame.
			while (Vector3.Distance(Particles.transform.localScale, targetSize) > 0.01f)
			{
				Particles.transform.localScale = Vector3.MoveTowards(Particles.transform.localScale, targetSize, Time.deltaTime * ParticleFadeInSpeed);
				yield return null;
			}
		}

		private void SetEmissiveMaterial(Material material)
		{
			// Renderer.materials returns a copy, so the slot is changed in the array and the array
			// is assigned back. The same array then goes to SecondRenderer and every LOD renderer,
			// so they receive Renderer's whole material list.
			Material[] mats = Renderer.materials;
			mats[EmissiveIndex] = material;
			Renderer.materials = mats;

            if(SecondRenderer != null)
            {
				SecondRenderer.materials = mats;
            }

			foreach(Renderer otherRenderer in OtherLODs)
			{
				otherRenderer.materials = mats;
			}
		}

		private IEnumerator FadeLight(LightProxy lightToFade, float target, float speed, bool active)
		{
			IsChanging = true;

			// Switching off stops the flicker animation before the light starts to dim.
			if(_flameAnimation != null && !active)
			{
				_flameAnimation.Stop();
				_flameAnimation.enabled = false;
			}

			float startValue = lightToFade.intensity;
			float elapsedTime = 0f;
			// The fade ends within 0.05 of the target, and the exact target is assigned after the
			// loop.
			while(Mathf.Abs(lightToFade.intensity - target) > 0.05f)
			{
				if(startValue < target)
				{
					// EaseInQuad returns change × t² + start, and that value is added to the
					// intensity each frame rather than assigned. Example from StartFlame, with
					// start 0, target 1, LightFadeLevel 1, speed 8 and 0.02 s frames: t runs 0,
					// 0.16, 0.32, 0.48, 0.64. That adds 0, 0.0256, 0.1024, 0.2304 and 0.4096, so
					// the total reaches 0.768, and the next step is clamped to 1.
					lightToFade.intensity += EaseInQuad(elapsedTime, startValue, target - startValue, LightFadeLevel);
					lightToFade.intensity = Mathf.Clamp(lightToFade.intensity, 0f, target);
					elapsedTime += Time.deltaTime * speed;
				}
				else
				{   // If the light intensity is higher than the target, then an instant intensity change should happen
					// Dimming is linear at speed units per second; for example, going from 1 to 0
					// at speed 8 takes 0.125 s.
					lightToFade.intensity = Mathf.MoveTowards(lightToFade.intensity, target, Time.deltaTime * speed);
				}

				yield return null;
			}

			lightToFade.intensity = target;
			Flame.gameObject.SetActive(active);
			// IsChanging stays true through this half second. When lighting, it also stays true
			// through the extra random wait of up to one second before the flicker restarts.
			yield return new WaitForSeconds(0.5f);

			if(_flameAnimation != null && active)
			{
				yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 1f));
				_flameAnimation.enabled = true;
				_flameAnimation.Play();
				_flameAnimationRoutine = StartCoroutine(UpdateFlameAnimation());
			}

			IsChanging = false;
		}

		private void StopFlame()
		{
			if(_flameAnimation != null)
			{
				if(_flameAnimationRoutine != null)
				{
					StopCoroutine(_flameAnimationRoutine);
					_flameAnimationRoutine = null;
				}

				// The animation speed is reset so an interrupted faster phase does not carry over
				// to the next lighting.
				_flameAnimation[_flameAnimationClip].speed = 1f;  // Change to normal speed
			}

			StartCoroutine(FadeLight(Flame, 0f, LightStopSpeed, false));
		}

		private void StartFlame()
		{
			// Intensity is zeroed first so the additive ease-in in FadeLight starts from 0.
			Flame.intensity = 0;
			Flame.gameObject.SetActive(true);  // To fade in light
			StartCoroutine(FadeLight(Flame, _flameIntensity, LightStartSpeed, true));
		}

		// A fade still running is stopped, so a quick toggle never leaves two fades pulling the colour apart.
		private void StartEmissiveFade(Color target, Material finalMaterial, float speed)
		{
			if(_emissiveFadeRoutine != null)
			{
				StopCoroutine(_emissiveFadeRoutine);
			}
			_emissiveFadeRoutine = StartCoroutine(FadeEmissiveColor(target, finalMaterial, speed));
		}

		private IEnumerator FadeEmissiveColor(Color target, Material finalMaterial, float speed)
		{
			// MoveTowards treats the colour as a four-component vector and moves at most deltaTime
			// × speed along it per frame, landing exactly on the target, which ends the loop. For
			// example, from black (0,0,0,1) to (1,1,1,1) the distance is about 1.73, so at speed 5
			// the fade takes about 0.35 s.
			while(_currentEmissiveColor != target)
			{
				_currentEmissiveColor = Vector4.MoveTowards(_currentEmissiveColor, target, Time.deltaTime * speed);
				_emissiveFadeMaterial.SetColor(EmissiveColorName, _currentEmissiveColor);
				yield return null;
			}

			// Once the colour arrives, the fade copy is replaced by the final material.
			SetEmissiveMaterial(finalMaterial);
		}

		private IEnumerator UpdateFlameAnimation()
		{
			while(true)
			{
				// Each cycle waits 1 to 4 s, resets to normal speed, holds that for 5 to 20 s,
				// then switches to FlameAnimationFasterSpeed. The faster speed lasts through the
				// next 1 to 4 s wait plus one frame.
				yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 4f));
				_flameAnimation[_flameAnimationClip].speed = 1f;
				yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 20f));

				_flameAnimation[_flameAnimationClip].speed = FlameAnimationFasterSpeed;  // Change to faster speed

				yield return null;
			}
		}

        public virtual Characters.Player.PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
			return Characters.Player.PlayerCrosshair.InteractSymbol.Light;
        }

        #region AnimationEasing
        private static float EaseInOutQuad(float time, float startValue, float changeValue, float expectedEaseTime)
		{
			// Time is rescaled by half of expectedEaseTime. Values below 1 take the quadratic
			// ease-in half; the rest take the ease-out half around the midpoint.
			if((time = time / (expectedEaseTime / 2)) < 1)
			{
				return changeValue / 2 * time * time + startValue;
			}

			return -changeValue / 2 * ((--time) * (time - 2) - 1) + startValue;
		}

		private static float EaseInQuad(float time, float startValue, float changeValue, float expectedEaseTime)
		{
			return changeValue * (time /= expectedEaseTime) * time + startValue;
		}

		private static float EaseInExponent(Light lightToFade, float target, float speed)
		{
			return Mathf.Clamp(lightToFade.intensity * lightToFade.intensity, 0.1f, target) * Time.deltaTime * speed;
		}
		#endregion

		#region ISaveble
		public virtual void Save(SaveData saveData)
		{
			saveData.Put("Candle_LightIsOn", IsOn);
			// The shadow type is saved only when a SoftPointLight is assigned.
			if (SoftFlame)
			{
				saveData.Put("Candle_ShadowType", (int)SoftFlame.Shadow);
			}
		}

		public virtual void Load(SaveData saveData)
		{
			// Only a saved lit state does anything; a saved unlit state keeps what Start set up.
			// FlameActiveFromStart is set so that setup code reading it treats the candle as lit.
			if(saveData.GetBool("Candle_LightIsOn", IsOn))
			{
				FlameActiveFromStart = true;
				StartUpEmissive();
				ActiveWithoutFeedback();
				if (SoftFlame)
				{
					SoftFlame.Shadow = (SoftPointLight.PointLightShadow)saveData.GetInt("Candle_ShadowType", (int) SoftFlame.Shadow);
				}
			}
		}
		#endregion ISaveble
    }

	// In order to work with both unity light and soft point light
    public class LightProxy
    {
        private Light _unityLight;
        private SoftPointLight _softLight;


        public LightProxy(Light unityLight, SoftPointLight softPointLight)
        {
			this._softLight = softPointLight;
			// When both lights are given, only the SoftPointLight is kept, so every member works
			// on it. IsValid reports whether either light was given.
			this._unityLight = this._softLight == null ? unityLight : null;
        }

        public float intensity
        {
	        get
	        {
		        return _softLight != null ? _softLight.Intensity : _unityLight.intensity;
	        }
	        set
	        {
		        if (_softLight != null)
		        {
			        _softLight.Intensity = value;
		        }
		        else
		        {
			        _unityLight.intensity = value;
		        }
	        }
        }

        public GameObject gameObject
        {
	        get
	        {
		        return _softLight != null ? _softLight.gameObject : _unityLight.gameObject;
	        }
        }

        public bool IsValid()
        {
	        return _softLight != null || _unityLight != null;
        }

        public LightProxy Set(Light unityLight, SoftPointLight softPointLight)
        {
	        this._softLight = softPointLight;
	        this._unityLight = this._softLight == null ? unityLight : null;
	        return this;
        }

        public T GetComponent<T>()
        {
	        return _softLight != null ? _softLight.GetComponent<T>() : _unityLight.GetComponent<T>();
        }

    }
}
