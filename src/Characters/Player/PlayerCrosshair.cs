/*
 * Drives the on-screen crosshair icon each frame. Update re-finds the UI window handler while it
 * is missing, then UpdateHandIcon hides the icon while HideCrosshair is set, a window is open, an
 * item is held, the player camera is inactive, or the player camera holds a pickupable. Otherwise
 * it asks PlayerCamera.HoverInteractable what lies under the crosshair and picks the sprite, scale
 * and offset from the returned CrosshairType. While an inventory item is held, the icon shows that
 * item's sprite at the mouse and the system cursor is hidden. Two coroutines animate the icon's
 * colour: a fade-in after Start and a red flash on request.
 */
using Game;
using UnityEngine;
using UnityEngine.UI;
using UI;
using Director.Inventory;

namespace Characters.Player
{
    public class PlayerCrosshair : MonoBehaviour
    {
        /// <summary>
        /// Scale used for every type other than Interact or Investigate, unless ShowPuzzleCursor is
        /// set. By default it is 0.1 against 0.8 for interact.
        /// </summary>
        public float AimIconSizeMultiplier = .1f;
        public float InteractSizeMultiplier = .8f;
        public float ItemSizeMultiplier = .8f;
        public float ItemInteractSizeMultiplier = 1f;

        public float StartFadeInSpeed = 2f;
        public float StartPause = 1f;
        public float RedIconSpeed = 3f;

        public GameObject AimIcon;
        public Sprite InvestigateTexture = null;
        public Sprite AimTexture = null;
        public Sprite CursorTexture = null;
        public Sprite InteractFootstepsTexture = null;
        public Sprite InteractHandTexture = null;
        public Sprite InteractLightTexture = null;
        public Sprite InteractUpArrowTexture = null;
        public Sprite InteractDownArrowTexture = null;
        public Sprite InteractLeftArrowTexture = null;
        public Sprite InteractRightArrowTexture = null;
        public Sprite InteractSidewaysArrowsTexture = null;
        public Sprite InteractRotationTexture = null;
        public Sprite InteractRotationRightTexture = null;
        public Sprite InteractRotationLeftTexture = null;
        public Vector3 HandIconOffset;
        public Vector3 InvestigateIconOffset;

        /// <summary>
        /// When true, the icon keeps its current local position instead of snapping back to the
        /// start position, and no per-type offset is added.
        /// </summary>
        public bool CanMoveMouseFreely { get; set; }
        public bool ShowPuzzleCursor { get; set; }

        /// <summary>
        /// Static, so it is shared by every crosshair instance; Start resets it to false.
        /// </summary>
        public static bool HideCrosshair;

        private GUIWindowHandler _windowHandler;
        private Camera _playerCamera;
        private Sprite _interactTexture;
        private Image _aimImage;
        /// <summary>
        /// Captured in Start and used as the base position every frame unless CanMoveMouseFreely is
        /// set. Because of this, icon offsets are re-added to a fixed base and never accumulate.
        /// </summary>
        private Vector3 _originalPosition;
        /// <summary>
        /// Lets the cursor visibility switch only on the frame an item is first held or first
        /// released, not on every frame.
        /// </summary>
        private bool _hadItemLastFrame;

        /// <summary>
        /// Added to the icon's world position to give RaycastPosition.
        /// </summary>
        public Vector3 InteractRaycastOffset;

        /// <summary>
        /// Awake runs before Start, so the window handler lookup has already been tried here.
        /// AimIcon must carry an Image, because every other method reads _aimImage.
        /// </summary>
        private void Start()
        {
            _aimImage = AimIcon.GetComponent<Image>();
            _playerCamera = GetComponentInChildren<Camera>();
            _originalPosition = _aimImage.transform.localPosition;

            StartCoroutine(FadeInCursor());

            HideCrosshair = false;
        }

        public ItemData PickedUpItem { get; set; }

        public Vector3 RaycastPosition
        {
            get { return AimIcon.transform.position + InteractRaycastOffset; }
        }

        private void Awake()
        {
            // The window handler is optional at this point. Update keeps retrying the lookup each
            // frame until it is found.
            FindAndSetWindowManager();
            CanMoveMouseFreely = false;
        }

        private void FindAndSetWindowManager()
        {
            // Lookup by hierarchy path. If nothing matches, _windowHandler stays null and
            // UpdateHandIcon does nothing.
            var windowManager = GameObject.Find("UI/");
            if (windowManager)
                _windowHandler = windowManager.GetComponent<GUIWindowHandler>();
        }

        private void Update()
        {
            if (_windowHandler == null) FindAndSetWindowManager();

            UpdateHandIcon();
        }

        private void UpdateHandIcon()
        {
            // Nothing is updated until both the icon and the window handler exist.
            if (AimIcon && _windowHandler)
            {
                // PlayerCamera.Instance is static and must already be set; PlayerMovement.OnEnable
                // registers it.
                var showIcon = !HideCrosshair && !_windowHandler.HasWindowOpen && PickedUpItem == null && _playerCamera.gameObject.activeInHierarchy && !PlayerCamera.Instance.HasPickupable;

                // Starts each frame from the hand sprite. SetInteractSymbol replaces it when the
                // hover result is Interact.
                _interactTexture = InteractHandTexture;

                // Base position first, then UpdateShowIcon may add the offset through the ref
                // argument before it is applied.
                var position = GetCrosshairPosition();
                if (showIcon)
                    showIcon = UpdateShowIcon(ref position);

                _aimImage.transform.localPosition = position;
                // When an item is held, showIcon is false here, but UpdatePickepUpIcon re-enables
                // the icon right after.
                AimIcon.SetActive(showIcon);

                if (PickedUpItem != null) UpdatePickepUpIcon();
                else if (_hadItemLastFrame) Cursor.visible = true;

                _hadItemLastFrame = PickedUpItem != null;
            }
        }

        private void UpdatePickepUpIcon()
        {
            // Only on the first frame of holding an item, which pairs with the restore in
            // UpdateHandIcon.
            if (!_hadItemLastFrame) Cursor.visible = false;

            RaycastHit hit;
            Vector3 hitDir;
            GameObject cursorTarget;
            IInteractable interactable;
            CrosshairType type;
            // Passes the held item to the hover query. Only the returned type is used here, to
            // choose the scale.
            PlayerCamera.HoverInteractable(_playerCamera, PickedUpItem, out hit, out hitDir, out interactable, out cursorTarget, out type);

            AimIcon.SetActive(true);
            _aimImage.overrideSprite = PickedUpItem.InventorySprite;
            // The icon follows the mouse screen position instead of the fixed crosshair position.
            AimIcon.transform.position = Input.mousePosition;

            // With the defaults, the icon grows from 0.8 to 1 while the held item hovers something
            // interactable.
            AimIcon.transform.localScale = Vector3.one * (type == CrosshairType.Interact ? ItemInteractSizeMultiplier : ItemSizeMultiplier);
        }

        /// <summary>
        /// Sets the sprite and scale for the hover result, adds the type's offset to position
        /// unless the mouse moves freely, and returns false only for None, which hides the icon.
        /// </summary>
        private bool UpdateShowIcon(ref Vector3 position)
        {
            RaycastHit hit;
            Vector3 hitDir;
            GameObject cursorTarget;
            IInteractable interactable;
            CrosshairType type;
            PlayerCamera.HoverInteractable(_playerCamera, null, out hit, out hitDir, out interactable, out cursorTarget, out type);
            
            // Non-interact types pass Hand into GetIconOffset. This is harmless, because that
            // method uses the symbol only for Interact.
            var interactSymbol = InteractSymbol.Hand;

            if(type == CrosshairType.Interact)
            {
                // The interactable picks its symbol from the hit direction and point, so one
                // object can show different arrows depending on where it is aimed at.
                interactSymbol = interactable.GetInteractSymbol(hitDir, hit.point);
                SetInteractSymbol(interactSymbol);
            }
            
            _aimImage.overrideSprite = GetCrosshairTexture(type);
            // Interact, Investigate or puzzle mode use InteractSizeMultiplier; every other type
            // uses AimIconSizeMultiplier.
            _aimImage.transform.localScale = type == CrosshairType.Interact || type == CrosshairType.Investigate || ShowPuzzleCursor
                ? Vector3.one * InteractSizeMultiplier
                : Vector3.one * AimIconSizeMultiplier;

            if (!CanMoveMouseFreely) position += GetIconOffset(type, interactSymbol);

            return type != CrosshairType.None;
        }

        private Vector3 GetCrosshairPosition()
        {
            return CanMoveMouseFreely ? _aimImage.transform.localPosition : _originalPosition;
        }

        /// <summary>
        /// Item, Pickupable and None fall through to AimTexture. None is hidden anyway by
        /// UpdateShowIcon returning false.
        /// </summary>
        private Sprite GetCrosshairTexture(CrosshairType type)
        {
            switch (type)
            {
                case CrosshairType.Aim:
                    return ShowPuzzleCursor ? CursorTexture : AimTexture;
                case CrosshairType.Interact:
                    return _interactTexture;
                case CrosshairType.Investigate:
                    return InvestigateTexture;
            }

            return AimTexture;
        }

        /// <summary>
        /// Maps each InteractSymbol to its sprite field and stores it for GetCrosshairTexture. An
        /// enum value with no case throws.
        /// </summary>
        private void SetInteractSymbol(InteractSymbol symbol)
        {
            Sprite sprite;
            switch (symbol)
            {
                case InteractSymbol.Footsteps:
                    sprite = InteractFootstepsTexture;
                    break;
                case InteractSymbol.Light:
                    sprite = InteractLightTexture;
                    break;
                case InteractSymbol.UpArrow:
                    sprite = InteractUpArrowTexture;
                    break;
                case InteractSymbol.DownArrow:
                    sprite = InteractDownArrowTexture;
                    break;
                case InteractSymbol.LeftArrow:
                    sprite = InteractLeftArrowTexture;
                    break;
                case InteractSymbol.RightArrow:
                    sprite = InteractRightArrowTexture;
                    break;
                case InteractSymbol.SidewaysArrows:
                    sprite = InteractSidewaysArrowsTexture;
                    break;
                case InteractSymbol.Hand:
                    sprite = InteractHandTexture;
                    break;
                case InteractSymbol.Rotation:
                    sprite = InteractRotationTexture;
                    break;
                case InteractSymbol.RotationRight:
                    sprite = InteractRotationRightTexture;
                    break;
                case InteractSymbol.RotationLeft:
                    sprite = InteractRotationLeftTexture;
                    break;
                case InteractSymbol.Magnifier:
                    // No sprite field of its own: shows the investigate sprite.
                    sprite = InvestigateTexture;
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(symbol), symbol, null);
            }

            _interactTexture = sprite;
        }

        /// <summary>
        /// Only the Hand symbol of Interact gets HandIconOffset, and Investigate gets
        /// InvestigateIconOffset. All other cases stay centred with a zero offset.
        /// </summary>
        private Vector3 GetIconOffset(CrosshairType type, InteractSymbol interactSymbol)
        { 
            switch (type)
            {
                case CrosshairType.Interact:
                    if(interactSymbol == InteractSymbol.Hand) return HandIconOffset;
                    break;
                case CrosshairType.Investigate:
                    return InvestigateIconOffset;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// After StartPause seconds, alpha moves toward 1 at StartFadeInSpeed per second. Starting
        /// from 0 at speed 2, this takes about 0.5 s. The loop stops within 0.001 of 1, so the last
        /// line snaps alpha to exactly 1.
        /// </summary>
        private System.Collections.IEnumerator FadeInCursor()
        {
            yield return new WaitForSeconds(StartPause);

            while (System.Math.Abs(_aimImage.color.a - 1f) > .001f)
            {
                _aimImage.color = new Color(_aimImage.color.r, _aimImage.color.g, _aimImage.color.b, Mathf.MoveTowards(_aimImage.color.a, 1, Time.deltaTime * StartFadeInSpeed));
                yield return null;
            }

            _aimImage.color = new Color(_aimImage.color.r, _aimImage.color.g, _aimImage.color.b, 1);
        }

        /// <summary>
        /// Stopping all coroutines also cancels a fade-in still running. ShowRedCursor ends on
        /// opaque white, so the icon still finishes fully visible.
        /// </summary>
        public void StartNoInteractAnimation()
        {
            StopAllCoroutines();
            StartCoroutine(ShowRedCursor());
        }

        private System.Collections.IEnumerator ShowRedCursor()
        {
            // The alpha defaults to 1. Vector4.MoveTowards moves all four channels as one vector,
            // so from white the distance is about 0.71, and at speed 3 each leg takes about 0.24
            // s.
            Color targetColor = new Color(1, .5f, .5f);
            while (_aimImage.color != targetColor)
            {
                _aimImage.color = Vector4.MoveTowards(_aimImage.color, targetColor, Time.deltaTime * RedIconSpeed);
                yield return null;
            }

            targetColor = Color.white;
            while (_aimImage.color != targetColor)
            {
                _aimImage.color = Vector4.MoveTowards(_aimImage.color, targetColor, Time.deltaTime * RedIconSpeed);
                yield return null;
            }

            _aimImage.color = targetColor;
        }

        /// <summary>
        /// Returned by PlayerCamera.HoverInteractable. None hides the icon, and Interact is the
        /// only type that reads an InteractSymbol.
        /// </summary>
        public enum CrosshairType
        {
            Aim,
            Interact,
            Investigate,
            Item,
            Pickupable,
            None
        }

        /// <summary>
        /// Each value needs a case in SetInteractSymbol, or that method throws.
        /// </summary>
        public enum InteractSymbol
        {
            Hand,
            Footsteps,
            Light,
            UpArrow,
            DownArrow,
            LeftArrow,
            RightArrow,
            SidewaysArrows,
            Rotation,
            RotationRight,
            RotationLeft,
            Magnifier
        }
    }
}
