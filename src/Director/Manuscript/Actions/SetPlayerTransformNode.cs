/*
 * Walks the player to a named target in the scene and turns its waist and camera to match the
 * target before finishing. EnterNode looks up the player, waist, camera and target by name and
 * caches their transforms and target angles. Each Process call then steps the position and both
 * rotations a little, and the first call reports output 0 (Output) through
 * ProcessWithoutDeactivate. Once all three are within tolerance, or after ten seconds of summed
 * frame time, a call reports output 1 (Wait), passes the target's rotation to the camera rotater,
 * optionally restores the FPS state and calls base.Process.
 */
using UnityEngine;
using Characters.Player;
using Characters.Player.MovementState;
using Sirenix.OdinInspector;

namespace Director.Manuscript.Actions
{
    /// <summary>
    /// Actions specific for player movement and rotation.
    /// </summary>
    public class SetPlayerTransformNode : ManuscriptAction
    {
        /// <summary>
        /// The name of the target object to try and find in the level.
        /// </summary>
        public string TargetName;

        /// <summary>
        /// Speed for rotation.
        /// </summary>
        public float RotationSpeed;

        /// <summary>
        /// Speed of movemnent to the position
        /// </summary>
        public float MovementSpeed;

        /// <summary>
        /// Set player state to cutscene or back to fps.
        /// </summary>
        public bool SetCutsceneState;

        /// <summary>
        /// enable player and camera collsion.
        /// </summary>
        public bool EnableCollsion;

        private const string _playerName = "Player";

        private const string _waistName = "Waist";

        private const string _cameraName = "Camera";

        /// <summary>
        /// Upper limit in seconds, summed from Time.deltaTime, after which the node finishes even
        /// if the targets are not reached.
        /// </summary>
        private const float _maxTime = 10f;

        private GameObject _player;

        private Transform _playerTransform;

        private Transform _waistTransform;

        private Transform _cameraTransform;

        private Transform _targetTransform;

        private Vector3 _targetPosition;

        /// <summary>
        /// Only the target's yaw goes to the waist. A target with euler angles (20, 90, 0) gives
        /// (0, 90, 0) here and (20, 0, 0) for the camera, so the body turns and the camera pitches.
        /// </summary>
        private Vector3 _targetWaistEuler;

        private Vector3 _targetCameraEuler;

        private float _timeInNode;

        /// <summary>
        /// Index into OutputNames reported by ActiveOutput: 0 on the first call, 1 on the finishing
        /// call.
        /// </summary>
        private int _returnValue;

        /// <summary>
        /// Set by EnterNode so that the first Process call after entry takes the Output branch,
        /// whatever the motion state.
        /// </summary>
        private bool _firstProcess;

        public override Vector2 NodeDrawSize
        {
            get
            {
                return base.NodeDrawSize + (Vector2.right * 20f) + (Vector2.up * 100f);
            }
        }

        public override string Identifier
        {
            get
            {
                return "Player/Set Player Transform";
            }
        }

        public override string[] OutputNames
        {
            get
            {
                return new string[] { "Output", "Wait" };
            }
        }

        public override int ActiveOutput
        {
            get
            {
                return _returnValue;
            }
        }

        public override void Process( ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript )
        {
            // Starts true and is cleared by any step that still has distance left. If the player
            // or the target is missing, nothing clears it, so the second call finishes at once.
            bool shouldProcess = true;

            _timeInNode += Time.deltaTime;

            if( _playerTransform != null && _targetTransform != null )
            {
                // Moves the Rigidbody position by at most MovementSpeed * deltaTime per call. With
                // speed 2 and a 0.02 s frame that is 0.04 units, and stepping stops once the
                // player is within 0.1 of the target.
                if( Vector3.Distance( _playerTransform.position, _targetPosition ) > 0.1f )
                {
                    _player.GetComponent<Rigidbody>().position = Vector3.MoveTowards( _player.GetComponent<Rigidbody>().position, _targetPosition, Time.deltaTime * MovementSpeed );
                    shouldProcess = false;
                }

                // The check compares rotations, as the step does, so an angle that wraps, such as
                // 359 against -1, counts as close.
                if( Quaternion.Angle( _waistTransform.localRotation, Quaternion.Euler( _targetWaistEuler ) ) > 0.1f )
                {
                    Quaternion targetWaistRotaiton = Quaternion.Euler( _targetWaistEuler );
                    // Each call turns at most RotationSpeed * deltaTime degrees. At 90 degrees per
                    // second and a 0.02 s frame that is 1.8 degrees.
                    _waistTransform.localRotation = Quaternion.RotateTowards( _waistTransform.localRotation, targetWaistRotaiton, Time.deltaTime * RotationSpeed );
                    shouldProcess = false;
                }

                if( Quaternion.Angle( _cameraTransform.localRotation, Quaternion.Euler( _targetCameraEuler ) ) > 0.1f )
                {
                    Quaternion targetCameraRotaiton = Quaternion.Euler( _targetCameraEuler );
                    _cameraTransform.localRotation = Quaternion.RotateTowards( _cameraTransform.localRotation, targetCameraRotaiton, Time.deltaTime * RotationSpeed );
                    shouldProcess = false;
                }
            }

            // Jump if it takes to long.
            if( !shouldProcess && _timeInNode >= _maxTime )
            {
                shouldProcess = true;
            }

            // The first call always takes this branch, even if the player is already in place, so
            // completion comes no earlier than the second call.
            if( _firstProcess )
            {
                _returnValue = 0;
                _firstProcess = false;

                ProcessWithoutDeactivate( manuscriptHandler, currentManuscript );
            }
            else if( shouldProcess )
            {
                _returnValue = 1;

                if( _targetTransform != null )
                {
                    // Passes the target's full world rotation to the camera's Rotater once the
                    // motion has ended.
                    _player.GetComponent<PlayerMovement>()._playerCamera.Rotater.SetRotation( _targetTransform.rotation );
                }

                // This runs whether or not the target was found on entry, while EnterNode switches
                // to Cutscene only when it was.
                if( SetCutsceneState )
                {
                    // Set cutoscene to false
                    GameObject player = GameObject.Find( _playerName );

                    if( player != null )
                    {
                        PlayerCamera playerCam = player.GetComponent<PlayerMovement>()._playerCamera;

                        if( playerCam != null )
                        {
                            playerCam.SetMovementState( PlayerMovementState.MovementState.FPS, null );
                        }
                    }
                }

                base.Process( manuscriptHandler, currentManuscript );
            }
        }

        /// <summary>
        /// The cached transforms and targets are fetched fresh on each entry. If a lookup fails,
        /// the field keeps its value from the previous entry, except the target, which is cleared.
        /// </summary>
        public override void EnterNode( ManuscriptHandler manuscriptHandler, ManuscriptData currentManuscript )
        {
            base.EnterNode( manuscriptHandler, currentManuscript );

            // Reset on every entry so that a second entry starts with a fresh Output call and a
            // fresh ten-second limit.
            _firstProcess = true;
            _returnValue = 0;
            _timeInNode = 0f;

            _player = GameObject.Find( _playerName );

            if( _player != null )
            {
                _playerTransform = _player.transform;
            }

            GameObject waist = GameObject.Find( _waistName );

            if( waist != null )
            {
                _waistTransform = waist.transform;
            }

            GameObject camera = GameObject.Find( _cameraName );

            if( camera != null )
            {
                _cameraTransform = camera.transform;
            }

            GameObject target = GameObject.Find( TargetName );

            if( target != null )
            {
                _targetTransform = target.transform;
                _targetPosition = target.transform.position;
                _targetWaistEuler = new Vector3( 0f, target.transform.eulerAngles.y, 0f );
                _targetCameraEuler = new Vector3( target.transform.eulerAngles.x, 0f, 0f );

                if( SetCutsceneState )
                {
                    // Set cutoscene to true
                    GameObject player = GameObject.Find( _playerName );

                    if( player != null )
                    {
                        PlayerCamera playerCam = player.GetComponent<PlayerMovement>()._playerCamera;

                        if( playerCam != null )
                        {
                            playerCam.SetMovementState( PlayerMovementState.MovementState.Cutscene, EnableCollsion );
                        }
                    }
                }
            }
            else
            {
                // Clearing the target makes Process skip the motion steps, so the node finishes on
                // its second call.
                _targetTransform = null;
                Debug.LogError( string.Format( "Target object not found in SetPlayerTransformNode '{0}'!", TargetName ) );
            }
        }
    }
}
