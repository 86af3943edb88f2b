/*
 * Drives the player's movement and look. Init builds every movement-state object around one shared
 * camera rotator and starts in FPS. Each frame, Update and FixedUpdate forward to whichever state
 * is active. SetMovementState only queues a new state, and the switch happens near the end of the
 * next Update. Mouse, controller and keyboard input are read through the methods at the bottom;
 * each can be averaged over a time window using ring buffers that Update fills once per frame. A
 * static Instance, set by SetInstance, backs the static camera, raycast and frame-update helpers,
 * so both Init and SetInstance must run before the first Update.
 */
using System;
using UI;
using Characters.Player.Movement;
using Director.Inventory;
using Game;
using Build;
using Game.CampFire;
using Game.House;
using Game.Lake;
using Game.Options;
using Game.PuzzleBox;
using Game.RootCellar;
using Game.TheEnd;
using Game.Well;
using Rendering;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using Sirenix.Utilities;
using Util;
using Characters.Player.MovementState;
using MireVia;
using UnityEngine;
using UnityEngine.Profiling;

namespace Characters.Player
{
    /// <summary>
    /// The movement states declared here without an initializer must be assigned from outside,
    /// because Init calls Init on each of them and would fail on a null one.
    /// </summary>
    [Serializable]
    public class PlayerCamera
    {
        /// <summary>
        /// Pairs a raycast hit with the point its ray started from.
        /// </summary>
        public struct PlayerInteractData
        {
            public RaycastHit hit;
            public Vector3 rayStart;
        }
        
        /// <summary>
        /// One mouse-look sample for the smoothing ring buffer: the look delta already scaled by
        /// that frame's deltaTime, and the Time.time at which it was recorded.
        /// </summary>
        private struct MouseInputData
        {
            public Vector2 InputMovement;
            public float InputTime;
        }

        /// <summary>
        /// One keyboard-movement sample for the movement ring buffer, holding a local-space
        /// direction scaled by deltaTime and its Time.time stamp.
        /// </summary>
        private struct MovementInputData
        {
            public Vector3 InputMovement;
            public float InputTime;
        }
        
        /// <summary>
        /// Set by SetInstance, and the last call wins. The static camera getters and
        /// ForceUpdateFrame tolerate a null Instance, but HoverInteractable and UpdateTiredness
        /// dereference it directly.
        /// </summary>
        public static PlayerCamera Instance;

        public float MouseSensitivity = 160f;
        public float GroundCheckDistance = 0.2f;
        public float MinAllowedWalkAngle = 90f;
        public float NormalDrag = 15f;
        public float TirednessIncrease = 0.5f;
        public float TirednessDecrease = 4f;
        /// <summary>
        /// Upper bound for Tiredness; UpdateTiredness clamps the value to the range 0 to
        /// MaxTiredness every frame.
        /// </summary>
        public float MaxTiredness = 10f;
        public float TirednessAmountToHear = 5f;
        public float SmoothMovementOverTime;
        public float PipePuzzleDistance = 0.08f;
        public float AirDrag;
        public bool ShowRaycastName;

        public PlayerPickupableData PickupableData;
        public PlayerPickupableCandleData PlayerPickupableCandleData;
        public PlayerMovableData MovableData;
        public PlayerPickupablePlankData PickupablePlankData;
        public PlayerPuzzleModeData PuzzleModeData;

        public PlayerFPSMovement PlayerFPSMovement;
        public PlayerBalanceMovement PlayerBalanceMovement;

        public PlayerCutsceneMovement PlayerCutsceneMovement;
        public PlayerCrawlMovement PlayerCrawlMovement;
        public PlayerShootMovement PlayerShootMovement;
        public PlayerLadderMovement PlayerLadderMovement;
        public PlayerScreenshotMovement PlayerScreenshotMovement;
        public PlayerInMenuState PlayerInMenuState;
        public PlayerPlacePipeMovement PlayerPlacePipeMovement = new PlayerPlacePipeMovement();
        public PlayerPlaceCogMovement PlayerPlaceCogMovement = new PlayerPlaceCogMovement();
        public PlayerPuzzleBoxMovement PlayerPuzzleBoxMovement = new PlayerPuzzleBoxMovement();
        public PlayerSafeMovement PlayerSafeMovement = new PlayerSafeMovement();
        public PlayerSpiritBoxMovement PlayerSpiritBoxMovement = new PlayerSpiritBoxMovement();
        public PlayerEndStoneMovement PlayerEndStoneMovement = new PlayerEndStoneMovement();
        public PlayerRotatingBoxMovement PlayerRotatingBoxMovement = new PlayerRotatingBoxMovement();
        public PlayerFollowGameObjectMovement PlayerFollowGameObject = new PlayerFollowGameObjectMovement();
        public PlayerInvestigateMovement PlayerInvestigateMovement = new PlayerInvestigateMovement();
        public PlayerPuzzleDialMovement PlayerPuzzleDialMovement = new PlayerPuzzleDialMovement();
        public PlayerLockerDialMovement PlayerLockerDialMovement = new PlayerLockerDialMovement();
        public PlayerMusicBoxMovement PlayerMusicBoxMovement = new PlayerMusicBoxMovement();

        /// <summary>
        /// The FPS movement's own sub-state, read even while another movement state is active.
        /// </summary>
        public PlayerFPSMovement.FPSMovementState CurrentState => PlayerFPSMovement.CurrentState;
        /// <summary>
        /// Written in every Update with the state that ran that frame, before a queued switch is
        /// applied. Right after a switch it still names the old state until the next Update.
        /// </summary>
        public PlayerMovementState.MovementState PreviousMovementState;
        
        /// <summary>
        /// Forward and RotationAmount come from whichever state is active, so they change source
        /// when the state switches.
        /// </summary>
        public Vector3 Forward => _currentMovementState.CameraRotator.Forward;
        public float RotationAmount => _currentMovementState.RotationAmount;
        public bool
            JumpedThisFrame => _currentMovementState
                .
                JumpedThisFrame; // Needed to prevent auto landing effect when player has just jumpded the same frame
        
        public bool IsMoving {get; private set;}
        public bool IsGrounded {get; set;}
        /// <summary>
        /// Reads true only while FPS is the active state and FPS allows jumping. The setter writes
        /// to the FPS movement whatever state is active.
        /// </summary>
        public bool AllowJump
        {
            get => CurrentMovementState == PlayerMovementState.MovementState.FPS && PlayerFPSMovement.AllowJump;
            set => PlayerFPSMovement.AllowJump = value;
        }
        public float InAirTime {get; set;}
        public float Tiredness {get; set;}
        public bool HeadbobAtMax {get; set;}
        public Vector3 GroundContactNormal {get; set;}
        public float CurrentSpeed {get; set;}

        public bool PreviouslyGrounded {get; set;}
        public float CurrentForwardRotation {get; set;}

        /// <summary>
        /// Reports None while no state is active, for example before Init has run.
        /// </summary>
        public PlayerMovementState.MovementState CurrentMovementState => _currentMovementState != null ? _currentMovementState.State : PlayerMovementState.MovementState.None;
        /// <summary>
        /// The state queued by SetMovementState, or None once Update has applied or cleared it.
        /// </summary>
        public PlayerMovementState.MovementState NextMovementState => _nextMovementState != null ? _nextMovementState.State : PlayerMovementState.MovementState.None;
        /// <summary>
        /// NormalFOV, StandingHeight and OriginalCapsuleRadius are captured once in Init from the
        /// camera and collider, before any state has changed them.
        /// </summary>
        public float NormalFOV { get; private set; }
        public float StandingHeight { get; private set; }
        public float OriginalCapsuleRadius { get; private set; }
        public float FOVResetSpeed => PlayerFPSMovement.Sprint.ResetFOVSpeed;
        public GameObject Camera {get; private set;}
        public RotateCamera Rotater {get; private set;}
        public float TirednessModifier {get; set;}
        public Vector3 CameraOriginalPosition {get; private set;}
        public PhysicMaterial GroundMaterial {get; set;}
        public bool HasPickupable {get; set;}
        public bool IsRotatingPickupable { get; set; }
        public IPickupable Pickupable {get; set; }
        public Rigidbody Rigidbody {get; private set;}
        public bool HasPickupableCandle { get; set; }
        public PickupableCandle PickupableCandle { get; set; }
        /// <summary>
        /// A count rather than a flag, so overlapping areas nest: entering two and leaving one
        /// still leaves the player inside. Init resets it to zero.
        /// </summary>
        public bool InLightableArea => NumberOfLightableArea > 0;

        public int NumberOfLightableArea {get; set; }
        public bool HasMovable { get; set; }
        public bool HasPickupablePlank { get; set; }
        public PickupablePlank PickupablePlank { get; set; }

        public bool HasAnythingPickupable => HasPickupable || HasPickupableCandle || HasPickupablePlank;
        /// <summary>
        /// Taken from the active state, so HoverInteractable aims its ray from that state's
        /// crosshair position.
        /// </summary>
        public PlayerCrosshair Crosshair => _currentMovementState.PlayerCrosshair;
        public Game.Well.PipePiece PickedUpPipe { get; set; }
        public bool CanMoveUpAndDown {get; set;}
        /// <summary>
        /// PauseInput silences both mouse and keyboard reads. PauseMouseInput and
        /// PauseKeyboardInput each silence only their own channel.
        /// </summary>
        public bool PauseInput {get; set;}
        public bool PauseMouseInput { get; set; }
        public bool PauseKeyboardInput { get; set; }
        public CogWheel PickedUpCog { get; set; }
        public bool HasItem { get; set; }
        public bool DisableNotebook {get; set;}
        /// <summary>
        /// These three smoothers are created in Init; the look methods use them directly, so they
        /// are null until Init runs.
        /// </summary>
        public SmoothTime MouseFrameSmoothing { get; set; }
        public SmoothTime ControllerLookXSmoothing { get; set; }
        public SmoothTime ControllerLookYSmoothing { get; set; }

        private PlayerMovementState _currentMovementState;
        /// <summary>
        /// The pending state; Update compares it with _currentMovementState by reference and then
        /// clears it.
        /// </summary>
        private PlayerMovementState _nextMovementState;
        
        private MouseInputData[] _mouseInputs;
        private MovementInputData[] _movementInputs;
        /// <summary>
        /// Each write index points at the slot the next sample goes into, so the newest stored
        /// sample sits one slot behind it.
        /// </summary>
        private int _currentMouseInputIndex;
        private int _currentMovementInputIndex;

        /// <summary>
        /// Size of both ring buffers. GetPreviousSmoothIndex wraps to the literal 99, so that
        /// literal and this size have to stay in step.
        /// </summary>
        private const int MaxSmoothingInputs = 100;
        private const int playerInteractLayer = 8;
        private const int playerInteractPhysicsLayer = 9;
        private const int playerTriggerLayer = 11;
        private const int pickupableLayer = 13;
        private const int ignoreRaycastLayer = 2;
        private const int invisibleWallsLayer = 14;
        private const int nonPlayerPhysicsLayer = 15;
        private const int nonPlayerTriggerLayer = 16;
        /// <summary>
        /// Ray mask that drops layers 2, 11, 14, 15 and 16. Their bits add up to 4 + 2048 + 16384 +
        /// 32768 + 65536 = 116740, and the mask is the bitwise complement of that.
        /// </summary>
        public const int mask = ~((1 << ignoreRaycastLayer) |  (1 << invisibleWallsLayer) | (1 << playerTriggerLayer) | (1 << nonPlayerPhysicsLayer) | (1 << nonPlayerTriggerLayer));
        /// <summary>
        /// Maximum reach, in world units, of the interaction ray in HoverInteractable.
        /// </summary>
        public const float InteractDistance = 1.8f;
        /// <summary>
        /// Passed as the second argument to MouseFrameSmoothing.Smooth in MouseMovement.
        /// </summary>
        private const float MaxFrameTime = 100f;
        
        /// <summary>
        /// Sets up the look smoothers, builds a RotateCamera from the camera and the child
        /// transform named "Waist", records the collider and FOV values, and initialises every
        /// movement state. Then it starts FPS and allocates the ring buffers. Every later method
        /// relies on this having run.
        /// </summary>
        public void Init(Rigidbody rigidbody, Camera playerCameraComponent, CapsuleCollider playerCollider, PlayerCrosshair crosshair, Transform transform)
        {
            MouseFrameSmoothing = new SmoothTime(0f, 4);
            ControllerLookXSmoothing = new SmoothTime(0f, 8);
            ControllerLookYSmoothing = new SmoothTime(0f, 8);
            
            NumberOfLightableArea = 0;
            
            Rigidbody = rigidbody;
            // transform.Find looks only among the player's children for an object named "Waist";
            // if none exists, null is passed on to the rotator.
            CameraRotatorUnity rotator = new CameraRotatorUnity(playerCameraComponent.transform, transform.Find("Waist"));
           
            // The same RotateCamera instance is handed to every state below, so all states act on
            // one rotator.
            Rotater = new RotateCamera(rotator, playerCameraComponent.transform.rotation);

            rigidbody.drag = 5f;
            StandingHeight = playerCollider.height;
            OriginalCapsuleRadius = playerCollider.radius;
            NormalFOV = playerCameraComponent.fieldOfView;
            
            CanMoveUpAndDown = false;
            Camera = playerCameraComponent.gameObject;
            // Recorded before any state starts, so it is the camera's local offset as placed on
            // the object.
            CameraOriginalPosition = Camera.transform.localPosition;
            
            PlayerFPSMovement.Init( playerCameraComponent,  rigidbody,  playerCollider,  transform, Rotater, crosshair);
            PlayerBalanceMovement.Init( playerCameraComponent,  rigidbody,  playerCollider,  transform, Rotater, crosshair);
            PlayerCutsceneMovement.Init( playerCameraComponent,  rigidbody,  playerCollider,  transform, Rotater, crosshair);
            PlayerCrawlMovement.Init( playerCameraComponent,  rigidbody,  playerCollider,  transform, Rotater, crosshair);
            PlayerShootMovement.Init( playerCameraComponent,  rigidbody,  playerCollider,  transform, Rotater, crosshair);
            PlayerLadderMovement.Init( playerCameraComponent,  rigidbody,  playerCollider,  transform, Rotater, crosshair);
            PlayerScreenshotMovement.Init(playerCameraComponent, rigidbody, playerCollider, transform, Rotater, crosshair);
            PlayerInMenuState.Init(playerCameraComponent, rigidbody, playerCollider, transform, Rotater, crosshair);
            
            PlayerPlacePipeMovement.Init(playerCameraComponent, rigidbody, playerCollider, transform, Rotater, crosshair);
            PlayerPlaceCogMovement.Init(playerCameraComponent, rigidbody, playerCollider, transform, Rotater, crosshair);
            PlayerPuzzleBoxMovement.Init(playerCameraComponent, rigidbody, playerCollider, transform, Rotater, crosshair);
            PlayerSafeMovement.Init(playerCameraComponent, rigidbody, playerCollider, transform, Rotater, crosshair);
            PlayerSpiritBoxMovement.Init(playerCameraComponent, rigidbody, playerCollider, transform, Rotater, crosshair);
            PlayerEndStoneMovement.Init(playerCameraComponent, rigidbody, playerCollider, transform, Rotater, crosshair);
            PlayerRotatingBoxMovement.Init(playerCameraComponent, rigidbody, playerCollider, transform, Rotater, crosshair);
            PlayerFollowGameObject.Init(playerCameraComponent, rigidbody, playerCollider, transform, Rotater, crosshair);
            PlayerInvestigateMovement.Init(playerCameraComponent, rigidbody, playerCollider, transform, Rotater, crosshair);
            PlayerPuzzleDialMovement.Init(playerCameraComponent, rigidbody, playerCollider, transform, Rotater, crosshair);
            PlayerLockerDialMovement.Init(playerCameraComponent, rigidbody, playerCollider, transform, Rotater, crosshair);
            PlayerMusicBoxMovement.Init(playerCameraComponent, rigidbody, playerCollider, transform, Rotater, crosshair);

            // FPS is started directly instead of through the queue, so no EndState call happens
            // here and NextMovementState stays None.
            _currentMovementState = PlayerFPSMovement;
            _currentMovementState.StartState();
            
            // Freshly allocated entries have InputTime 0. The 0.1 s floor on minTime in the
            // averaging methods makes those never-written slots end the backward walk.
            _mouseInputs = new MouseInputData[MaxSmoothingInputs];
            _movementInputs = new MovementInputData[MaxSmoothingInputs];
            
            PlayerFPSMovement.MovementMultiplier = 1.0f;
        }

        /// <summary>
        /// Falls back to the world origin when there is no instance or camera yet, so callers never
        /// see a null reference from this helper.
        /// </summary>
        public static Vector3 GetCameraPosition()
        {
            if (Instance != null && Instance.Camera != null)
            {
                return Instance.Camera.transform.position;
            }
            return Vector3.zero;
        }

        /// <summary>
        /// Same fallback as GetCameraPosition, returning identity rotation when no camera is
        /// available.
        /// </summary>
        public static Quaternion GetCameraOrientation()
        {
            if (Instance != null && Instance.Camera != null)
            {
                return Instance.Camera.transform.rotation;
            }
            return Quaternion.identity;
        }

        /// <summary>
        /// Only the active state is validated; inactive states are left alone.
        /// </summary>
        public void OnValidate()
        {
            if (_currentMovementState != null)
            {
                _currentMovementState.OnValidate();
            }
        }

        /// <summary>
        /// While a GUI window is open, the active state is not stepped. A grounded player is
        /// stopped and the body put to sleep, and an airborne one keeps only its vertical speed, so
        /// it still falls while horizontal motion is cut.
        /// </summary>
        public void FixedUpdate(float deltaTime)
        {
            if (!GUIWindowHandler.Instance.HasWindowOpen)
            {
                _currentMovementState.FixedUpdate(deltaTime);
            }
            else if (IsGrounded)
            {
                Rigidbody.velocity = new Vector3(0,0,0);
                Rigidbody.Sleep();
            }
            else
            {
                Rigidbody.velocity = new Vector3(0, Rigidbody.velocity.y, 0);
            }
        }

        /// <summary>
        /// Always read from the FPS movement's rotator, even while another state is active.
        /// </summary>
        public Quaternion CameraRotation => PlayerFPSMovement.CameraRotator.Rotation;

        /// <summary>
        /// Moves the rigidbody directly rather than the transform and turns the view through the
        /// active state's rotator. FPS then gets a forced frame update, and reflection-probe
        /// culling is refreshed for the new position.
        /// </summary>
        public void Teleport(Vector3 position, Quaternion rotation)
        {
            _currentMovementState.Rigidbody.position = position;
            // SetRotation takes its argument by ref, so a local copy is what gets passed.
            Quaternion temp = rotation;
            SetRotation(ref temp);
            
            if (CurrentMovementState == PlayerMovementState.MovementState.FPS)
            {
                PlayerFPSMovement.ForceUpdateFrame();
            }
            
            ReflectionProbeCulling.RefreshAllReflectionProbeCulling();
        }

        public void Teleport(Transform destination)
        {
            Teleport(destination.position, destination.rotation);
        }

        /// <summary>
        /// The ref is only passed through to the active state's rotator; this method does not
        /// change the value.
        /// </summary>
        public void SetRotation(ref Quaternion rotation)
        {
            _currentMovementState.CameraRotator.SetRotation(rotation);
        }
        
        /// <summary>
        /// Order matters here. The active state updates first, then PreviousMovementState is
        /// recorded, then any queued switch is applied, and finally tiredness and the smoothing
        /// buffers are updated. Because samples are recorded last, a call to MouseMovement or
        /// GetMovementDirection earlier in the frame sees samples only up to the previous frame.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (Developer.IsDeveloper && Input.GetKeyDown(KeyCode.F11))
            {
                // F11 toggles screenshot mode. Leaving it goes back to the state saved in
                // LastMovement when screenshot mode was entered.
                if (_currentMovementState == PlayerScreenshotMovement)
                {
                    SetMovementState(PlayerScreenshotMovement.LastMovement);
                }
                else
                {
                    SetMovementState(PlayerMovementState.MovementState.Screenshot);
                }
            }
            // The threshold is on squared speed, so 0.001 corresponds to a speed of about 0.0316
            // units per second.
            IsMoving = _currentMovementState.Rigidbody.velocity.sqrMagnitude > 0.001f;
            
            if (!GUIWindowHandler.Instance.HasWindowOpen)
            {
                _currentMovementState.Update(deltaTime);
            }

            PreviousMovementState = _currentMovementState.State;
            
            if (_nextMovementState != null)
            {
                // A request for the state already running is dropped without restarting it, so
                // StartState and EndState are not called again.
                if (_currentMovementState != _nextMovementState)
                {
                    _currentMovementState.EndState();
                    _currentMovementState = _nextMovementState;
                    _currentMovementState.StartState();
                }

                _nextMovementState = null;
            }
            
            // A Return key press in the editor queues FPS after the switch step has run, so it
            // takes effect at the next Update.
            if (Application.isEditor && Input.GetKey(KeyCode.Return))
            {
                _nextMovementState = PlayerFPSMovement;
            }

            UpdateTiredness(deltaTime);
            UpdateMouseSmoothing(deltaTime);
            UpdateMovementSmoothing(deltaTime);
        }

        /// <summary>
        /// A positive TirednessModifier raises tiredness and a negative one lowers it. For example,
        /// a modifier of 0.5 with deltaTime 0.02 adds 0.01, and with default settings the result is
        /// kept between 0 and 10. It writes through Instance rather than this.
        /// </summary>
        private void UpdateTiredness(float deltaTime)
        {
            Instance.Tiredness += deltaTime * TirednessModifier;
            Instance.Tiredness = Mathf.Clamp(Instance.Tiredness, 0f, Instance.MaxTiredness);
        }

        /// <summary>
        /// Casts from the active state's crosshair position through the mask, up to
        /// InteractDistance. A hit counts only on layer 8, 9 or 13 and only if its object has an
        /// IInteractable that accepts itemData. Investigate is checked before Interact, so an
        /// object allowing both shows Investigate. interactionPoint is the ray origin, not the hit
        /// point.
        /// </summary>
        public static bool HoverInteractable(Camera camera, ItemData itemData, out RaycastHit hit, out Vector3 interactionPoint, out IInteractable interactable, out GameObject gameObject, out PlayerCrosshair.CrosshairType icon )
        {
            if (!Instance._currentMovementState.ShowCrosshair)
            {
                hit = new RaycastHit();
                interactionPoint = Vector3.zero;
                interactable = null;
                gameObject = null;
                icon = PlayerCrosshair.CrosshairType.None;
                return false;
            }
            // Stays Aim on every false return below, so the crosshair still shows when the ray
            // misses.
            icon = PlayerCrosshair.CrosshairType.Aim;
            Ray ray = camera.ScreenPointToRay(Instance.Crosshair.RaycastPosition);
            interactionPoint = ray.origin;
                
            bool raycast = Physics.Raycast(ray, out hit, InteractDistance, mask);
            // -1 marks "nothing hit", so it fails the layer test below.
            int layer = hit.transform != null ? hit.transform.gameObject.layer : -1;
                
            if (Application.isEditor && Instance.ShowRaycastName && raycast)
            {
                Debug.Log("Raycast Item: " + hit.collider.gameObject.name);
            }
            if(!raycast || (layer != playerInteractLayer && layer != playerInteractPhysicsLayer && layer != pickupableLayer))
            {
                interactable = null;
                gameObject = null;
                return false;
            } 

            // RaycastHit.transform is the attached rigidbody's transform when the collider has
            // one, so the component and the layer tested above belong to that object.
            gameObject = hit.transform.gameObject;
            interactable = gameObject.GetComponent<IInteractable>();
            if (interactable !=  null)
            {
                if (interactable.CanInvestigate(itemData))
                {
                    icon = PlayerCrosshair.CrosshairType.Investigate;
                    return true;
                }
                if (interactable.CanInteract(itemData))
                {
                    icon = PlayerCrosshair.CrosshairType.Interact;
                    return true;
                }    
            }

            return false;
        }

        /// <summary>
        /// Only queues the target state; the switch happens in Update, and if this is called twice
        /// before then, the last call wins. Each target is taken from parameter with an "as" cast,
        /// so null or a wrong type leaves the state's earlier target in place. Enum values without
        /// a case leave the queue unchanged.
        /// </summary>
        public void SetMovementState(PlayerMovementState.MovementState state, object parameter = null)
        {
            switch (state)
            {
                case PlayerMovementState.MovementState.FPS:
                    _nextMovementState = PlayerFPSMovement;
                    break;
                case PlayerMovementState.MovementState.Balancing:
                    _nextMovementState = PlayerBalanceMovement;
                    GameObject myDirection = parameter as GameObject;
                    if (myDirection!= null)
                    {
                        PlayerBalanceMovement.SetDirection(myDirection.transform);
                    }
                    break;
                case PlayerMovementState.MovementState.Cutscene:
                    _nextMovementState = PlayerCutsceneMovement;
                    // The parameter must be null or a boxed bool here; null disables collision,
                    // and any other type makes the cast throw.
                    PlayerCutsceneMovement.EnableCollision = parameter != null && (bool)parameter;
                    break;
                case PlayerMovementState.MovementState.Crawl:
                    _nextMovementState = PlayerCrawlMovement;
                    break;
                case PlayerMovementState.MovementState.Shoot:
                    _nextMovementState = PlayerShootMovement;
                    break;
                case PlayerMovementState.MovementState.Ladder:
                    _nextMovementState = PlayerLadderMovement;
                    GameObject ladder = parameter as GameObject;
                    if (ladder != null)
                    {
                        PlayerLadderMovement.SetLadder(ladder);
                    }
                    break;
                case PlayerMovementState.MovementState.Screenshot:
                    _nextMovementState = PlayerScreenshotMovement;
                    // Saves the state that is running now, not any queued one, so F11 can return
                    // to it.
                    PlayerScreenshotMovement.LastMovement = _currentMovementState.State;
                    break;
                case PlayerMovementState.MovementState.PlacePipe:
                    _nextMovementState = PlayerPlacePipeMovement;
                    PipePuzzle pipePuzzle = parameter as PipePuzzle;
                    if (pipePuzzle != null)
                    {
                        PlayerPlacePipeMovement.PipePuzzle = pipePuzzle;
                    }
                    break;
                case PlayerMovementState.MovementState.PlaceCog:
                    _nextMovementState = PlayerPlaceCogMovement;
                    CogPuzzle cogPuzzle = parameter as CogPuzzle;
                    if (cogPuzzle != null)
                    {
                        PlayerPlaceCogMovement.CogPuzzle = cogPuzzle;
                    }
                    break;
                case PlayerMovementState.MovementState.PuzzleBox:
                    _nextMovementState = PlayerPuzzleBoxMovement;
                    PuzzleBox puzzleBox = parameter as PuzzleBox;
                    if (puzzleBox != null)
                    {
                        PlayerPuzzleBoxMovement.PuzzleBox = puzzleBox;
                    }
                    break;
                case PlayerMovementState.MovementState.Safe:
                    _nextMovementState = PlayerSafeMovement;
                    AtticSafe atticSafe  = parameter as AtticSafe;
                    if (atticSafe != null)
                    {
                        PlayerSafeMovement.AtticSafe = atticSafe;
                    }
                    break;
                case PlayerMovementState.MovementState.SpiritBox:
                    _nextMovementState = PlayerSpiritBoxMovement;
                    SpiritTrapBox spiritTrapBox  = parameter as SpiritTrapBox;
                    if (spiritTrapBox != null)
                    {
                        PlayerSpiritBoxMovement.SpiritTrapBox = spiritTrapBox;
                    }

                    break;
                case PlayerMovementState.MovementState.EndStone:
                    _nextMovementState = PlayerEndStoneMovement;
                    EndStone endStone  = parameter as EndStone;
                    if (endStone != null)
                    {
                        PlayerEndStoneMovement.EndStone = endStone;
                    }

                    break;
                case PlayerMovementState.MovementState.RotatingBox:
                    _nextMovementState = PlayerRotatingBoxMovement;
                    RotatingBox rotatingBox  = parameter as RotatingBox;
                    if (rotatingBox != null)
                    {
                        PlayerRotatingBoxMovement.RotatingBox = rotatingBox;
                    }

                    break;
                case PlayerMovementState.MovementState.Follow:
                    _nextMovementState = PlayerFollowGameObject;
                    Transform target  = parameter as Transform;
                    if (target != null)
                    {
                        PlayerFollowGameObject.Parent = target;
                    }
                    break;
                case PlayerMovementState.MovementState.Investigate:
                    _nextMovementState = PlayerInvestigateMovement;
                    InvestigatePoint investigatePoint = parameter as InvestigatePoint;
                    if (investigatePoint != null)
                    {
                        PlayerInvestigateMovement.InvestigatePoint = investigatePoint;
                    }
                    break;
                case PlayerMovementState.MovementState.PuzzleDial:
                    _nextMovementState = PlayerPuzzleDialMovement;
                    PuzzleDial puzzleDial = parameter as PuzzleDial;
                    if (puzzleDial != null)
                    {
                        PlayerPuzzleDialMovement.PuzzleDial = puzzleDial;
                    }
                    break;
                case PlayerMovementState.MovementState.InMenu:
                    _nextMovementState = PlayerInMenuState;
                    break;
                case PlayerMovementState.MovementState.LockerDial:
                    _nextMovementState = PlayerLockerDialMovement;
                    LockerDial lockerDial = parameter as LockerDial;
                    if (lockerDial != null)
                    {
                        PlayerLockerDialMovement.LockerDial = lockerDial;
                    }
                    break;
                case PlayerMovementState.MovementState.MusicBox:
                    _nextMovementState = PlayerMusicBoxMovement;
                    MusicBox musicBox = parameter as MusicBox;
                    if (musicBox != null)
                    {
                        PlayerMusicBoxMovement.MusicBox = musicBox;
                    }
                    break;
            }
        }

        /// <summary>
        /// Does nothing unless an instance exists and FPS is the active state.
        /// </summary>
        public static void ForceUpdateFrame()
        {
            if (Instance != null && Instance.CurrentMovementState == PlayerMovementState.MovementState.FPS)
            {
                Instance.PlayerFPSMovement.ForceUpdateFrame();
            }
        }

        /// <summary>
        /// The ladder flags are written to the ladder state whether or not it is active.
        /// </summary>
        public void SetLadderTop(bool isAtTop)
        {
            PlayerLadderMovement.IsAtTop = isAtTop;
        }
        
        public void SetLadderBottom(bool isAtBottom)
        {
            PlayerLadderMovement.IsAtBottom = isAtBottom;
        }

        /// <summary>
        /// Drops the held pickupable and plank only when their flags are set. The Has flags
        /// themselves are not cleared here, and a held candle is not touched.
        /// </summary>
        public void DropAllPickupables()
        {
            if (HasPickupable)
            {
                Pickupable.Drop(false);
            }

            if (HasPickupablePlank)
            {
                PickupablePlank.Drop();
            }
        }
        /// <summary>
        /// Returns zero while input is paused. Without smoothing, the raw axis is scaled by the
        /// frame smoother's factor; with smoothing, it is the average of the buffered per-frame
        /// samples inside the option's time window.
        /// </summary>
        public Vector2 MouseMovement()
        {
            if (PauseInput || PauseMouseInput)
            {
                return Vector2.zero;     
            }
            
            if (!HasMouseSmoothing())
            {
                return GetMoveAxis() * MouseFrameSmoothing.Smooth(Time.deltaTime, MaxFrameTime, Time.frameCount);
            }

            return (Vector2)CalculateMouseSmoothing();
        }

        /// <summary>
        /// Controller look wins whenever its magnitude reaches 0.0001; otherwise mouse axes are
        /// used. Both are scaled by the sensitivity from OptionsManager.
        /// </summary>
        private Vector2 GetMoveAxis()
        {
            float sensitivity = OptionsManager.MouseSensitity.Value;
            
            Vector2 returnX = GetControllerLook(sensitivity);

            if (returnX.magnitude >= 0.0001f)
            {
                return returnX;
            }
            
            Vector2 result = new Vector2(LRInput.GetAxis("Mouse X") * sensitivity, LRInput.GetAxis("Mouse Y") * sensitivity);
            return result;
        }

        /// <summary>
        /// Returns zero when no controller is present. In puzzle mode the UI axes stand in when the
        /// stick is idle. Each axis is then cubed, smoothed, scaled by sensitivity, and, in puzzle
        /// mode outside Shoot, multiplied by the puzzle cursor speed.
        /// </summary>
        private Vector2 GetControllerLook(float sensitivity)
        {
            if (!LRInput.HasController())
            {
                return Vector2.zero;
            }

            bool inPuzzleMode = GUIWindowHandler.InPuzzleMode();
            
            Vector2 result = new Vector2(LRInput.GetAxis("Controller X"), LRInput.GetAxis("Controller Y"));
            
            if (inPuzzleMode && result.magnitude < 0.0001f)
            {
                result = new Vector2(LRInput.GetAxis("UIHorizontal"), LRInput.GetAxis("UIVertical"));
            }

            // Dividing by 1 leaves the value unchanged, so each axis becomes its cube with the
            // sign kept. For example, 0.5 gives 0.125, -0.5 gives -0.125 and 1 stays 1, which
            // gives finer control near the centre of the stick.
            result.x = (result.x / 1f)  * (result.x * result.x);
            result.y = (result.y / 1f) * (result.y * result.y); 

            result.x = ControllerLookXSmoothing.Smooth(result.x, 1f) * sensitivity;
            result.y = ControllerLookYSmoothing.Smooth(result.y, 1f) * sensitivity;

            if (inPuzzleMode && CurrentMovementState != PlayerMovementState.MovementState.Shoot)
            {
                result *= PuzzleModeData.ControllerCursorPuzzleSpeed;
            }
            

            return result;
        }

        private bool HasMouseSmoothing()
        {
            return OptionsManager.SmoothMouseOverTime.Value > 0.0001f;
        }
        
        /// <summary>
        /// Records only while smoothing is on. Writing and then advancing keeps the index on the
        /// next slot to overwrite, which holds the oldest sample once the ring is full.
        /// </summary>
        private void UpdateMouseSmoothing(float deltaTime)
        {
            if (HasMouseSmoothing())
            {
                _mouseInputs[_currentMouseInputIndex].InputMovement = GetMoveAxis() * deltaTime;
                _mouseInputs[_currentMouseInputIndex].InputTime = Time.time;
                _currentMouseInputIndex = GetNextSmoothIndex(_currentMouseInputIndex);
            }
        }

        /// <summary>
        /// Walks backwards from the newest sample and sums those no older than the window, then
        /// divides by their count. For example, a 0.1 s window at 60 fps averages about six
        /// per-frame deltas. The floor of 0.1 on minTime stops the walk at never-written slots, and
        /// during the first 0.1 s of play the method returns zero.
        /// </summary>
        private Vector3 CalculateMouseSmoothing()
        {
            Vector2 total = Vector2.zero;
            int inputsUsed = 0;
            float minTime = System.Math.Max(Time.time - OptionsManager.SmoothMouseOverTime.Value, 0.1f);
            int index = GetPreviousSmoothIndex(_currentMouseInputIndex);
            // The count limit stops the walk after one full lap when every stored sample is
            // recent.
            while (_mouseInputs[index].InputTime >= minTime && inputsUsed < MaxSmoothingInputs)
            {
                total += _mouseInputs[index].InputMovement;
                inputsUsed++;
                index = GetPreviousSmoothIndex(index);
            }   
            if (inputsUsed == 0)
            {
                return Vector3.zero;
            }
            // The z component is zero; MouseMovement casts the result back to Vector2.
            return (Vector3)(total / inputsUsed);
        }
        
        /// <summary>
        /// Wraps from the last slot back to slot 0.
        /// </summary>
        private int GetNextSmoothIndex(int currentIndex)
        {
            int index = currentIndex;
            index++;
            if (index >= MaxSmoothingInputs)
            {
                index = 0;
            }  

            return index;
        }
        
        /// <summary>
        /// Wraps from slot 0 to slot 99, the last slot of a 100-entry ring.
        /// </summary>
        private int GetPreviousSmoothIndex(int currentIndex)
        {
            int index = currentIndex;
            index--;
            if (index < 0)
            {
                index = 99;
            }
            return index;
        }
        
        /// <summary>
        /// Returns a local-space direction (z forward, x right). Without smoothing it is the
        /// normalised input times Time.deltaTime; with smoothing it is the average of recent
        /// per-frame samples. Paused input returns Vector2.zero, which converts to a zero Vector3.
        /// </summary>
        public Vector3 GetMovementDirection()
        {
            if (PauseInput || PauseKeyboardInput)
            {
                return Vector2.zero;
            }
            
            if (!HasMovementSmoothing())
            {
                return  GetMoveDirection() * Time.deltaTime;
            }

            return CalculateMovementSmoothing();
        }
        
        /// <summary>
        /// Same ring-buffer pattern as mouse smoothing, driven by the SmoothMovementOverTime value
        /// from OptionsManager.
        /// </summary>
        private void UpdateMovementSmoothing(float deltaTime)
        {
            if (HasMovementSmoothing())
            {
                _movementInputs[_currentMovementInputIndex].InputMovement = GetMoveDirection() * deltaTime;
                _movementInputs[_currentMovementInputIndex].InputTime = Time.time;
                _currentMovementInputIndex = GetNextSmoothIndex(_currentMovementInputIndex);
            }
        }
        
        /// <summary>
        /// Mirrors CalculateMouseSmoothing for movement, with the same 0.1 s floor and 100-sample
        /// limit, and returns zero when no sample falls inside the window.
        /// </summary>
        private Vector3 CalculateMovementSmoothing()
        {
            Vector3 total = Vector3.zero;
            int inputsUsed = 0;
            float minTime = System.Math.Max(Time.time - OptionsManager.SmoothMovementOverTime.Value, 0.1f);
            int index = GetPreviousSmoothIndex(_currentMovementInputIndex);
            while (_movementInputs[index].InputTime >= minTime && inputsUsed < MaxSmoothingInputs)
            {
                total += _movementInputs[index].InputMovement;
                inputsUsed++;
                index = GetPreviousSmoothIndex(index);
            }   
            if (inputsUsed == 0)
            {
                return Vector3.zero;
            }
            return  total / inputsUsed;
        }

        private bool HasMovementSmoothing()
        {
            return OptionsManager.SmoothMovementOverTime.Value > 0.0001f;
        }

        /// <summary>
        /// Vertical drives forward and Horizontal drives right. Q and E add down and up only when
        /// CanMoveUpAndDown is set. Normalising keeps diagonals from being faster, so (1, 0, 1)
        /// becomes about (0.707, 0, 0.707). It also raises a partial stick push to full length:
        /// Vertical 0.3 gives (0, 0, 1).
        /// </summary>
        private Vector3 GetMoveDirection()
        {
            Vector3 result = Vector3.forward * LRInput.GetAxis("Vertical");
            result += Vector3.right * LRInput.GetAxis("Horizontal");
            if (CanMoveUpAndDown)
            {
                result += Input.GetKey(KeyCode.Q) ? Vector3.down : Vector3.zero;
                result += Input.GetKey(KeyCode.E) ? Vector3.up : Vector3.zero;
            }
            
            return result.normalized;
        }
        

        /// <summary>
        /// Makes this object the target of every static helper above; calling it on another
        /// PlayerCamera replaces the earlier one.
        /// </summary>
        public void SetInstance()
        {
            Instance = this;
        }
        
    }
}
