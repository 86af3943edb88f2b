/*
 * Controls the lamp that lights the spirit trap box: empty-handed use switches it on, and the grid
 * projector lens item can be added before or after. Two lights stand for the two states, one with
 * the lens and one without. Each fades in from zero to the intensity set in the editor, while the
 * lens model's emissive color fades up from black on a private material copy. After each change
 * the box's grid is shown only if the lamp is on and the lens is in place, and Load restores the
 * visuals without animation.
 */
using System;
using Characters.Player;
using Director;
using Director.Inventory;
using MireVia;
using Sound;
using UnityEngine;
using SaveGame;
using Logger = Director.Logger;
using Math = System.Math;

namespace Game.House
{
    public class SpiritTrapBoxLight : MonoBehaviour, IInteractable, ISaveble
    {
        public SpiritTrapBox SpiritTrapBox;
        public ItemData GridProjectorItem;
        public GameObject GridProjectorModel;
        public Light LightWithGrid;
        public Light LightWithoutGrid;
        public Candle Lamp;
        public float LightFadeSpeed;
        public string NeedLensEvent;
        public Material LensEmissiveMaterial;
        
        /// <summary>
        /// Once on, the lamp is never switched off by use, and CanInteract then refuses empty
        /// hands.
        /// </summary>
        private bool _isOn;
        private bool _hasLens;
        private float _targetIntensityGrid;
        private float _targetIntensityNoGrid;

        private Material _emissiveFadeMaterial;
        private Color _emissiveOriginalColor;
        private Color _currentEmissiveColor;
        
        private void Start()
        {
            LightWithGrid.gameObject.SetActive(false);
            LightWithoutGrid.gameObject.SetActive(false);
            // The intensities set in the editor are kept as fade targets before any fade sets the
            // lights to zero.
            _targetIntensityGrid = LightWithGrid.intensity;
            _targetIntensityNoGrid = LightWithoutGrid.intensity;
            Lamp.Deactivate();
            
            // A copy of the lens material is faded so the shared material asset keeps its emissive
            // color.
            _emissiveFadeMaterial = new Material(LensEmissiveMaterial);
            _emissiveOriginalColor = LensEmissiveMaterial.GetColor("_EmissiveColor");
        }

        public bool CanInteract(ItemData item)
        {
            // Any held item is accepted while the lens is missing, but UseItem only takes
            // GridProjectorItem.
            return (item == null && !_isOn) || (item != null && !_hasLens);
        }

        public bool CanInvestigate(ItemData item)
        {
            return (item == null && _isOn && !_hasLens);
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (pickedUpItem == null && !_isOn)
            {
                _isOn = true;
                if (_hasLens)
                {
                    StartCoroutine(FadeInLight(LightWithGrid, _targetIntensityGrid));
                    StartFade();
                }
                else
                {
                    StartCoroutine(FadeInLight(LightWithoutGrid, _targetIntensityNoGrid));
                }
                SpiritTrapBox.SetGrid(_hasLens && _isOn);
                return true;
            }

            if (pickedUpItem == GridProjectorItem)
            {
                GridProjectorModel.SetActive(true);
                _hasLens = true;
                AudioManager.QueueEvent(SpiritTrapBox.PlaceLensSound, gameObject: gameObject);
                if (_isOn)
                {
                    // The grid light still has its editor intensity, so swapping the lights shows
                    // it at full brightness without a fade.
                    LightWithGrid.gameObject.SetActive(true);
                    LightWithoutGrid.gameObject.SetActive(false);
                    StartFade();
                }
                SpiritTrapBox.SetGrid(_hasLens && _isOn);
                return true;
            }
            
            if (icon == PlayerCrosshair.CrosshairType.Investigate)
            {
                Manuscriptor.RunEvent(NeedLensEvent);
                return true;
            }

            // Reached for a held item other than the lens, or for empty-handed use on a lit lamp
            // that is not an investigation.
            return false;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Light;
        }

        private System.Collections.IEnumerator FadeInLight(Light lightToFade, float target, bool skipAnimation = false)
        {
            lightToFade.intensity = 0;
            lightToFade.gameObject.SetActive(true);
            Lamp.Activate();
            if (skipAnimation)
            {
                // With skipAnimation the coroutine never yields, so it completes inside the
                // StartCoroutine call.
                lightToFade.intensity = target;
            }
            else
            {
                // MoveTowards moves LightFadeSpeed units per second, so a target of 2 with speed 1
                // takes about two seconds.
                while (Math.Abs(lightToFade.intensity - target) > 0.001f)
                {
                    lightToFade.intensity = Mathf.MoveTowards(lightToFade.intensity, target, Time.deltaTime * LightFadeSpeed);
                    yield return null;
                }
            }
        }

        public void StartFade()
        {
            StartCoroutine(FadeEmissive());
        }

        private System.Collections.IEnumerator FadeEmissive(bool skipAnimation = false)
        {
            _emissiveFadeMaterial.SetColor("_EmissiveColor", Color.black);
            _currentEmissiveColor = Color.black;
            // Renderer.materials returns a copy of the array, so the edited array must be assigned
            // back for the first slot to change.
            var materials = GridProjectorModel.GetComponent<Renderer>().materials;
            materials[0] = _emissiveFadeMaterial;
            GridProjectorModel.GetComponent<Renderer>().materials = materials;

            if (skipAnimation)
            {
                _currentEmissiveColor = _emissiveOriginalColor;
                _emissiveFadeMaterial.SetColor("_EmissiveColor", _currentEmissiveColor);
            }
            else
            {
                while (_currentEmissiveColor != _emissiveOriginalColor)
                {
                    // The color moves as a four-component vector at 5 units per second.
                    // MoveTowards lands exactly on the target, which ends the loop.
                    _currentEmissiveColor = Vector4.MoveTowards(_currentEmissiveColor, _emissiveOriginalColor, Time.deltaTime * 5);
                    _emissiveFadeMaterial.SetColor("_EmissiveColor", _currentEmissiveColor);
                    yield return null;

                }
            }
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("SpiritTrapBoxLight_IsOn", _isOn);
            saveData.Put("SpiritTrapBoxLight_HasLens", _hasLens);
        }

        /// <summary>
        /// The lights are restored at full intensity. The lens model, emissive material and box
        /// grid are restored to match.
        /// </summary>
        public void Load(SaveData saveData)
        {
            _isOn = saveData.GetBool("SpiritTrapBoxLight_IsOn", _isOn);
            _hasLens = saveData.GetBool("SpiritTrapBoxLight_HasLens", _hasLens);
            // The lens model is shown even when the lamp is off.
            if (_hasLens)
            {
                GridProjectorModel.SetActive(true);
            }

            if (_isOn)
            {
                if (_hasLens)
                {
                    StartCoroutine(FadeInLight(LightWithGrid, _targetIntensityGrid, true));
                    LightWithGrid.gameObject.SetActive(true);
                    LightWithoutGrid.gameObject.SetActive(false);
                    StartCoroutine(FadeEmissive(true));
                }
                else
                {
                    StartCoroutine(FadeInLight(LightWithoutGrid, _targetIntensityNoGrid, true));
                }
            }
            SpiritTrapBox.SetGrid(_hasLens && _isOn);
        }
    }
}
