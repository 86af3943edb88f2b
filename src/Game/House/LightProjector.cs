/*
 * Drives a projector whose light depends on two parts the player fits: a lens (the grid cylinder)
 * and a picture disc. With both fitted, each light under Pictures is one picture; OnlyGridPicture
 * is used with only the lens, BlurredPicture with only the disc, and EmptyPicture with neither.
 * Turning on and off, switching pictures and adding or removing parts all change _currentLight and
 * fade light intensities in coroutines, while IsSwitching tells callers that a fade is running.
 * The box's first material is swapped for a copy whose emissive color also fades. The on state,
 * both parts and the picture index are saved.
 */
using Director;
using SaveGame;
using Sound;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.House
{
    public class LightProjector : UnityEngine.MonoBehaviour, ISaveble
    {
        /// <summary>
        /// Shader property name, also used by LightProjectorCylinder for its emissive fades.
        /// </summary>
        public const string EmissiveColorName = "_EmissiveColor";

        public GameObject Pictures;
        public Light EmptyPicture;
        public Light BlurredPicture;
        public Light OnlyGridPicture;
        public Material BoxEmissiveMaterial;
        public Material LensEmissiveMaterial;

        public float LightFadeSpeed = 3f;
        public float LightStartupFadeSpeed = 1f;
        public float LightEndFadeSpeed = 1f;
        /// <summary>
        /// Intensity given to the three fixed lights and to whichever light SwitchCurrentLight
        /// picks; the fades aim at _targetLightIntensity instead.
        /// </summary>
        public float LightIntensity = 3f;
        public bool IsSwitching { get; private set; }
        public bool IsOn { get; private set; }
        public bool HasLens { get; private set; }
        public bool HasPictures { get; private set; }
        public LightProjectorCylinder Lens { get; set; }

        private List<Light> _pictures;
        private Material _originalMaterial;
        private Material _emissiveFadeMaterial;

        private int _currentPicture;
        /// <summary>
        /// Target for every fade-in and switch. It is private and set to 2, so faded lights end at
        /// 2, while lights set by SwitchCurrentLight take LightIntensity.
        /// </summary>
        private float _targetLightIntensity = 2f;
        private Light _currentLight;
        private Color _emissiveOriginalColor, _currentEmissiveColor;

        public SoundEvent LightOnSound;
        public SoundEvent RunningSound;
        public SoundEvent PictureSwitchSound;
        public SoundEvent PlaceCylinderSound;

        // Use this for initialization
        void Start()
        {
            // Every Light under Pictures, in hierarchy order, goes into the list that
            // _currentPicture indexes; all of them start dark and disabled.
            _pictures = Pictures.GetComponentsInChildren<Light>().ToList();

            foreach (var picture in _pictures)
            {
                picture.intensity = 0;
                picture.enabled = false;
            }
            BlurredPicture.intensity = LightIntensity;
            BlurredPicture.enabled = false;
            EmptyPicture.intensity = LightIntensity;
            EmptyPicture.enabled = false;
            OnlyGridPicture.intensity = LightIntensity;
            OnlyGridPicture.enabled = false;

            _currentLight = EmptyPicture;
            // A copy, so fading its emissive color doesn't change the shared BoxEmissiveMaterial
            // asset.
            _emissiveFadeMaterial = new Material(BoxEmissiveMaterial);
            _emissiveOriginalColor = BoxEmissiveMaterial.GetColor(EmissiveColorName);
            // Kept so FadeOutEmmisive can put this material back in slot 0.
            _originalMaterial = GetComponent<Renderer>().materials[0];
        }

        public void SwitchPicture()
        {
            // With a lens fitted, the next picture light is faded in. Without a lens every picture
            // looks blurred, so only the index advances and BlurredPicture dips and returns.
            if (HasLens)
            {
                // The old light is read before the index advances, so the coroutine can fade it
                // out.
                var currentPicture = _pictures[_currentPicture];

                SetNextPictureIndex();
                _currentLight = _pictures[_currentPicture];

                if (IsOn)
                {
                    IsSwitching = true;
                    // While the projector is off, only _currentLight changes; the next TurnOnLight
                    // fades it in.
                    StartCoroutine(SwitchBetweenLights(currentPicture, _currentLight));
                }

                AudioManager.QueueEvent(PictureSwitchSound, gameObject: gameObject);
            }
            else
            {
                SetNextPictureIndex();

                if (IsOn)
                {
                    IsSwitching = true;
                    StartCoroutine(SwitchBetweenLights(BlurredPicture, BlurredPicture));
                }

                AudioManager.QueueEvent(PictureSwitchSound, gameObject: gameObject);
            }
        }

        /// <summary>
        /// Moves through the picture list and wraps around: with 3 pictures the index goes 0, 1, 2,
        /// 0.
        /// </summary>
        private void SetNextPictureIndex()
        {
            _currentPicture++;

            if (_currentPicture >= _pictures.Count)
            {
                _currentPicture = 0;
            }
        }

        public void TurnOnLight()
        {
            if (!IsOn)
            {
                // Stops any fade-out from TurnOffLight so it can't keep dimming the lights being
                // brought up.
                StopAllCoroutines();
                IsSwitching = true;
                IsOn = true;

                // Picks the light that matches the fitted parts, by the same rule
                // SwitchCurrentLight uses. _currentLight is then faded too; when both are the same
                // light, two coroutines drive it toward the same target.
                if (HasLens && HasPictures)
                {
                    StartCoroutine(FadeInLight(_pictures[_currentPicture], LightStartupFadeSpeed));
                }
                else if (HasLens)
                {
                    StartCoroutine(FadeInLight(OnlyGridPicture, LightStartupFadeSpeed));
                }
                else if (HasPictures)
                {
                    StartCoroutine(FadeInLight(BlurredPicture, LightStartupFadeSpeed));
                }
                else
                {
                    StartCoroutine(FadeInLight(EmptyPicture, LightStartupFadeSpeed));
                }

                StartCoroutine(FadeInLight(_currentLight, LightStartupFadeSpeed));
                // The running sound starts one second after the light-on sound.
                StartCoroutine(WaitBeforeSound());
                StartCoroutine(FadeEmissive());

                if (HasLens)
                {
                    // Lens is set by LightProjectorCylinder in its OnEnable; it must be set
                    // whenever HasLens is true.
                    Lens.StartFade();
                }
            }

            // Queued even when the light was already on.
            AudioManager.QueueEvent(LightOnSound, gameObject: gameObject);
        }

        public void TurnOffLight()
        {
            // Stopping everything first ends any fade-in that is still raising the lights or the
            // emissive color.
            StopAllCoroutines();
            IsSwitching = true;
            IsOn = false;
            foreach (var picture in _pictures)
            {
                // Any other picture light that is still enabled, for example one left by an
                // interrupted switch, is faded out along with _currentLight.
                if (picture.enabled && picture != _currentLight)
                {
                    StartCoroutine(FadeOutLight(picture));
                }
            }
            StartCoroutine(FadeOutLight(_currentLight));
            StartCoroutine(FadeOutEmmisive());
            // The running sound stops at once, while the lights and the emissive color fade out
            // over time.
            AudioManager.QueueEvent(RunningSound, Fabric.EventAction.StopSound, gameObject: gameObject);
        }

        public void AddGrid()
        {
            HasLens = true;
            SwitchCurrentLight();
        }

        /// <summary>
        /// Hides the old light, picks the new one by the parts rule and sets it to LightIntensity
        /// at once, with no fade. The new light is enabled only if the projector is on.
        /// </summary>
        private void SwitchCurrentLight()
        {
            _currentLight.enabled = false;

            if (HasLens && HasPictures)
            {
                _currentLight = _pictures[_currentPicture];
            }
            else if (HasLens && !HasPictures)
            {
                _currentLight = OnlyGridPicture;
            }
            else if (!HasLens && HasPictures)
            {
                _currentLight = BlurredPicture;
            }
            else
            {
                _currentLight = EmptyPicture;
            }

            _currentLight.intensity = LightIntensity;

            if (IsOn)
            {
                _currentLight.enabled = true;
            }
        }

        public void AddPictureDisc()
        {
            HasPictures = true;
            SwitchCurrentLight();
        }

        /// <summary>
        /// Puts the fade copy into material slot 0 and raises its emissive color from black to the
        /// original value, moving 5 units of color distance per second.
        /// </summary>
        private System.Collections.IEnumerator FadeEmissive()
        {
            _emissiveFadeMaterial.SetColor(EmissiveColorName, Color.black);
            _currentEmissiveColor = Color.black;

            var materialArray = GetComponent<Renderer>().materials;
            materialArray[0] = _emissiveFadeMaterial;
            GetComponent<Renderer>().materials = materialArray;

            while (_currentEmissiveColor != _emissiveOriginalColor)
            {
                // MoveTowards returns the exact target on its last step, so the equality test ends
                // the loop.
                _currentEmissiveColor = Vector4.MoveTowards(_currentEmissiveColor, _emissiveOriginalColor, Time.deltaTime * 5f);
                _emissiveFadeMaterial.SetColor(EmissiveColorName, _currentEmissiveColor);
                yield return null;
            }
        }

        /// <summary>
        /// Runs the emissive fade in reverse, then restores the material kept in Start so the box
        /// looks as it did before being lit.
        /// </summary>
        private System.Collections.IEnumerator FadeOutEmmisive()
        {
            while (_currentEmissiveColor != Color.black)
            {
                _currentEmissiveColor = Vector4.MoveTowards(_currentEmissiveColor, Color.black, Time.deltaTime * 5f);
                _emissiveFadeMaterial.SetColor(EmissiveColorName, _currentEmissiveColor);
                yield return null;
            }

            _emissiveFadeMaterial.SetColor("_EmissiveColor", Color.black);
            _currentEmissiveColor = Color.black;

            var materialArray = GetComponent<Renderer>().materials;
            materialArray[0] = _originalMaterial;
            GetComponent<Renderer>().materials = materialArray;
        }

        /// <summary>
        /// Fades fromLight down, then raises toLight from zero to _targetLightIntensity, both at
        /// LightFadeSpeed. Passing the same light twice, as with BlurredPicture, makes it dip to
        /// dark and come back. For example, with speed 3 and target 2 the rise takes about two
        /// thirds of a second.
        /// </summary>
        System.Collections.IEnumerator SwitchBetweenLights(Light fromLight, Light toLight)
        {
            // The loop stops just above zero; the lines after it force the light fully off.
            while (fromLight.intensity > 0.001f)
            {
                fromLight.intensity = Mathf.MoveTowards(fromLight.intensity, 0f, Time.deltaTime * LightFadeSpeed);
                yield return null;
            }

            fromLight.enabled = false;
            fromLight.intensity = 0;

            toLight.intensity = 0;
            toLight.enabled = true;

            while (toLight.intensity < _targetLightIntensity)
            {
                toLight.intensity = Mathf.MoveTowards(toLight.intensity, _targetLightIntensity, Time.deltaTime * LightFadeSpeed);
                yield return null;
            }

            toLight.intensity = _targetLightIntensity;

            IsSwitching = false;
        }

        /// <summary>
        /// Used at turn-on with the given speed. The first of these fades to finish clears
        /// IsSwitching.
        /// </summary>
        System.Collections.IEnumerator FadeInLight(Light fadeLight, float speed)
        {
            fadeLight.intensity = 0;
            fadeLight.enabled = true;

            while (fadeLight.intensity < _targetLightIntensity)
            {
                fadeLight.intensity = Mathf.MoveTowards(fadeLight.intensity, _targetLightIntensity, Time.deltaTime * speed);
                yield return null;
            }

            fadeLight.intensity = _targetLightIntensity;

            IsSwitching = false;
        }

        /// <summary>
        /// Fades the light at LightEndFadeSpeed, then disables it.
        /// </summary>
        System.Collections.IEnumerator FadeOutLight(Light fadeLight)
        {
            while (fadeLight.intensity > 0.001f)
            {
                fadeLight.intensity = Mathf.MoveTowards(fadeLight.intensity, 0f, Time.deltaTime * LightEndFadeSpeed);
                yield return null;
            }

            fadeLight.intensity = 0;
            fadeLight.enabled = false;

            IsSwitching = false;
        }

        private System.Collections.IEnumerator WaitBeforeSound()
        {
            yield return new WaitForSeconds(1);
            AudioManager.QueueEvent(RunningSound, gameObject: transform.gameObject);
        }

        public void RemoveGrid()
        {
            HasLens = false;
            SwitchCurrentLight();
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("LightProjector_IsOn", IsOn);
            saveData.Put("LightProjector_HasLens", HasLens);
            saveData.Put("LightProjector_HasPictures", HasPictures);
            saveData.Put("LightProjector_CurrentPicture", _currentPicture);
        }

        /// <summary>
        /// Restores the flags and the picture index, lights the saved picture, and then lets
        /// SwitchCurrentLight pick the light that fits the restored parts. When IsOn is true that
        /// light is enabled at LightIntensity, but no fades or emissive material changes run; only
        /// the running sound is queued.
        /// </summary>
        public void Load(SaveData saveData)
        {
            IsOn = saveData.GetBool("LightProjector_IsOn", IsOn);
            HasLens = saveData.GetBool("LightProjector_HasLens", HasLens);
            HasPictures = saveData.GetBool("LightProjector_HasPictures", HasPictures);
            _currentPicture = saveData.GetInt("LightProjector_CurrentPicture", _currentPicture);

            // _pictures must already have been built by Start, and the saved index must be within
            // its range.
            _currentLight = _pictures[_currentPicture];

            if (_currentLight != EmptyPicture)
            {
                EmptyPicture.intensity = 0;
                EmptyPicture.enabled = false;

                _currentLight.enabled = true;
                _currentLight.intensity = _targetLightIntensity;
            }

            SwitchCurrentLight();

            if (IsOn)
            {
                AudioManager.QueueEvent(RunningSound, gameObject: gameObject);
            }
        }
    }
}
