/*
 * A carriable lantern that starts dark, fades its emissive colour and light up when lit, and
 * follows the player camera every frame once picked up. Start caches the light's inspector
 * intensity as the flame target, swaps a black copy of the emissive material into the renderers,
 * and lights at once if LitOnStart is set. PickUp stops any running follow routines and restarts
 * UpdateCandle, which moves and turns ParentObject toward a point offset from the camera along the
 * waist transform's axes; one second later WatiForPickup ends the quick catch-up phase and
 * switches to steady following. Save and Load keep only the pickup flag and, when carried, the
 * pose; loading a carried lantern re-attaches it instantly and sets IsLit and LitOnStart.
 */
using System.Collections;
using Characters.Player;
using UnityEngine;
using Director;
using Director.Inventory;
using JetBrains.Annotations;
using SaveGame;
using static Characters.Player.PlayerCrosshair;

namespace Game.TheEnd
{
    public class SpiritLantern : MonoBehaviour, IInteractable, ISaveble
    {
        public GameObject ParentObject;
        public GameObject EffectArea;
        public Vector3 CandlePosition;

        public Light Light;
        public MeshRenderer Renderer;
        public MeshRenderer SecondRenderer;
        public Material EmissiveMaterial;
        public int EmissiveIndex;

        public float EmissiveFadeSpeed = 1f;
        public float LightFadeSpeed = 1f;

        public string OnPickupEvent;
        public bool LitOnStart;

        private const int nonPlayerPhysicsLayer = 15;
        private Color _currentEmissiveColor;
        private Color _emissiveOriginalColor;
        private Color _emissiveLowestColor = Color.black;
        private const string EmissiveColorName = "_EmissiveColor";
        private Material _emissiveFadeMaterial;
        private Vector3 _originalRotation;
        private Vector3 _originalCameraRotation;
        private Transform _cameraTransform;
        private Transform _waitTransform;
        private bool _pickupStart;
        private Coroutine _updateCandleRoutine;
        private Coroutine _waitForPickupRoutine;
        private float _currentPositionSpeed;
        private float _flameIntensity;

        public bool IsPickuped { get; private set; }
        public bool IsLit { get; private set; }
        
        
        private void Start()
        {
            // The inspector intensity becomes the target TurnOnLantern fades to, while the light
            // itself starts at zero.
            _flameIntensity = Light.intensity;
            Light.intensity = 0;
            // A private copy, so fading its colour leaves the shared EmissiveMaterial untouched;
            // it starts black.
            _emissiveFadeMaterial = new Material(EmissiveMaterial);
            _emissiveFadeMaterial.SetColor(EmissiveColorName, _emissiveLowestColor);
            SetEmissiveMaterial(_emissiveFadeMaterial);
            EffectArea.SetActive(false);
            IsLit = false;

            // Read from the unmodified source material, this is the colour a lit lantern fades up
            // to.
            _emissiveOriginalColor = EmissiveMaterial.GetColor(EmissiveColorName);
            if (LitOnStart)
            {
                TurnOnLantern();
            }
        }

        private void SetEmissiveMaterial(Material material)
        {
            // Renderer.materials hands back an array, so the slot change only takes effect once
            // the array is assigned back; both renderers need a slot at EmissiveIndex.
            Material[] materials = Renderer.materials;
            materials[EmissiveIndex] = material;
            Renderer.materials = materials;
            if (SecondRenderer != null)
            {
                materials = SecondRenderer.materials;
                materials[EmissiveIndex] = material;
                SecondRenderer.materials = materials;
            }
        }

        private IEnumerator FadeEmissiveColor(Color target, Material finalMaterial, float speed)
        {
            // _currentEmissiveColor is never set before the first fade, so it starts at (0,0,0,0);
            // MoveTowards treats the colour as a 4D vector and clamps on the target, so the loop
            // ends on exact equality.
            while (_currentEmissiveColor != target)
            {
                _currentEmissiveColor = Vector4.MoveTowards(_currentEmissiveColor, target, Time.deltaTime * speed);
                _emissiveFadeMaterial.SetColor(EmissiveColorName, _currentEmissiveColor);
                yield return null;
            }

            // TurnOnLantern passes the fade copy itself as the final material, so the lit colour
            // stays on that copy.
            SetEmissiveMaterial(finalMaterial);
        }

        /// <summary>
        /// Runs until stopped, which PickUp does before starting it again.
        /// </summary>
        private IEnumerator UpdateCandle()
        {
            while (true)
            {
                UpdatePosition();
                UpdateRotation();
                yield return null;
            }
        }
        
        private void UpdateRotation()
        {
            // In the start phase the lantern is levelled to yaw only at RotationSpeed degrees per
            // second, and its rotation and the camera's are re-recorded each frame, so the later
            // phase starts from the last levelled pose.
            if (_pickupStart)
            {
                Vector3 euler = ParentObject.transform.eulerAngles;
                ParentObject.transform.rotation = Quaternion.RotateTowards(ParentObject.transform.rotation, Quaternion.Euler(0, euler.y, 0), Time.deltaTime * PlayerCamera.Instance.PlayerPickupableCandleData.RotationSpeed);
                _originalRotation = ParentObject.transform.rotation.eulerAngles;
                _originalCameraRotation = _cameraTransform.eulerAngles;
            }
            else
            {
                // Afterwards only the camera's yaw change since that record is added, e.g.
                // recorded lantern yaw 30 and camera yaw 100, camera now at 130, gives lantern yaw
                // 60 with the recorded pitch and roll kept.
                ParentObject.transform.rotation = Quaternion.Euler(_originalRotation + new Vector3(0, _cameraTransform.rotation.eulerAngles.y - _originalCameraRotation.y, 0));
            }
        }
        
        private void UpdatePosition()
        {
            Vector3 originPosition = GetCameraPositionWithOffset();
            // The distance is measured from this component's own transform while ParentObject is
            // what moves; under 0.001 no step is taken.
            float dist = Vector3.Distance(transform.position, originPosition);
            if (dist > 0.001f)
            {
                Vector3 position = Vector3.MoveTowards(ParentObject.transform.position, originPosition, Time.deltaTime * _currentPositionSpeed);
                ParentObject.transform.transform.position = position;
            }

            // In the start phase, coming within 0.1 switches from PositionSpeedStart to
            // PositionSpeed early; WatiForPickup does the same after one second in any case.
            if (_pickupStart && dist < 0.1f)
            {
                _currentPositionSpeed = PlayerCamera.Instance.PlayerPickupableCandleData.PositionSpeed;
            }
        }

        private Vector3 GetCameraPositionWithOffset()
        {
            // The camera position plus two offsets, the shared PositionOffset and this lantern's
            // CandlePosition, each taken along the waist transform's right, up and forward axes;
            // e.g. z values 0.5 and 0.2 place the lantern 0.7 units ahead along the waist's
            // forward.
            return _cameraTransform.position + _waitTransform.forward * PlayerCamera.Instance.PlayerPickupableCandleData.PositionOffset.z + _waitTransform.forward * CandlePosition.z + 
                   _waitTransform.up * PlayerCamera.Instance.PlayerPickupableCandleData.PositionOffset.y + _waitTransform.up * CandlePosition.y + 
                   _waitTransform.right * PlayerCamera.Instance.PlayerPickupableCandleData.PositionOffset.x + _waitTransform.right * CandlePosition.x;
        }

        private IEnumerator WatiForPickup()
        {
            yield return new WaitForSeconds(1f);
            // Ends the start phase, so UpdateRotation switches to following the camera's yaw.
            _pickupStart = false;
            _currentPositionSpeed = PlayerCamera.Instance.PlayerPickupableCandleData.PositionSpeed;
        }
        
        public bool CanInteract(ItemData item)
        {
            return item == null;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        /// <summary>
        /// When instant, as on load, the pickup event and the drop of another held candle are
        /// skipped.
        /// </summary>
        public void PickUp(bool instant = false)
        {
            // Stopping both routines first makes a repeated PickUp restart the start phase instead
            // of running two follow loops at once.
            if (_updateCandleRoutine != null)
            {
                StopCoroutine(_updateCandleRoutine);
            }
            if (_waitForPickupRoutine != null)
            {
                StopCoroutine(_waitForPickupRoutine);
            }
            if (!instant)
            {
                // OnPickupEvent must not be null; an empty string skips the event.
                if (OnPickupEvent.Length > 0)
                {
                    Manuscriptor.RunEvent(OnPickupEvent);
                }
                // Any candle the camera reports as held is dropped before this one takes over.
                if (PlayerCamera.Instance.HasPickupableCandle)
                {
                    PlayerCamera.Instance.PickupableCandle.Drop(false);
                }
            }
            IsPickuped = true;
            gameObject.layer = nonPlayerPhysicsLayer;
            // Cached here and read every frame by UpdateCandle, so they are set before that
            // routine starts.
            _cameraTransform = PlayerCamera.Instance.Camera.transform;
            _waitTransform = PlayerCamera.Instance.PlayerFPSMovement.WaistTransform;
            _pickupStart = true;
            _currentPositionSpeed = PlayerCamera.Instance.PlayerPickupableCandleData.PositionSpeedStart;
            _waitForPickupRoutine = StartCoroutine(WatiForPickup());
            _updateCandleRoutine = StartCoroutine(UpdateCandle());
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, CrosshairType icon)
        {
            PickUp();
            return true;
        }

        public InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return InteractSymbol.Hand;
        }

        public void TurnOnLantern()
        {
            StartCoroutine(FadeEmissiveColor(_emissiveOriginalColor, _emissiveFadeMaterial, EmissiveFadeSpeed));
            // The light restarts from zero and is enabled; FadeLight raises it to the cached flame
            // intensity and leaves it active.
            Light.intensity = 0;
            Light.gameObject.SetActive(true);
            StartCoroutine(FadeLight(_flameIntensity, LightFadeSpeed, true));
            EffectArea.SetActive(true);
            IsLit = true;
        }

        IEnumerator FadeLight(float target, float speed, bool active)
        {
            // Stops once within 0.05 of the target, then snaps to it and sets the light object's
            // active state from the flag.
            while (Mathf.Abs(Light.intensity - target) > 0.05f)
            {
                Light.intensity = Mathf.MoveTowards(Light.intensity, target, Time.deltaTime * speed);
                yield return null;
            }

            Light.intensity = target;
            Light.gameObject.SetActive(active);
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("SpiritLantern_IsPickuped", IsPickuped);
            // Pose is stored only when carried, since only then does the lantern move.
            if (IsPickuped)
            {
                saveData.Put("SpiritLantern_Position", ParentObject.transform.transform.position);
                saveData.Put("SpiritLantern_Rotation", ParentObject.transform.rotation);
            }
        }

        public void Load(SaveData saveData)
        {
            // Missing keys fall back to the current values.
            IsPickuped = saveData.GetBool("SpiritLantern_IsPickuped", IsPickuped);
            if (IsPickuped)
            {
                ParentObject.transform.transform.position = saveData.GetVector3("SpiritLantern_Position", ParentObject.transform.transform.position);
                ParentObject.transform.rotation = saveData.GetQuaternion("SpiritLantern_Rotation", ParentObject.transform.rotation);
                // Instant pickup skips the event and the drop of another candle; following resumes
                // from the loaded pose.
                PickUp(true);
                IsLit = true;
                LitOnStart = true;
            }
        }
    }
}
