/*
 * A balancing state for walking across a tree, where forward input triggers discrete, sine-shaped
 * steps along a fixed direction instead of free movement. SetDirection must be called before
 * StartState, because StartState copies that direction into the camera's look limit. FixedUpdate
 * keeps only forward input, advances the step cycle in MakeStep, and then handles grounding and
 * stopping the rigidbody, while Update adds a sideways camera sway. BreakTree pauses stepping for
 * a while and switches to the broken-tree step speed.
 */
using System;
using Rewired;
using UI;
using UnityEngine;
using Game.Options;
using Sound;

namespace Characters.Player.MovementState
{
  [Serializable]
  public class PlayerBalanceMovement : PlayerMovementState
  {
    public SoundEvent StepSound;
    private GameObject _treeObject;
    private const float MoveSpeed = 10;
    private const float StepTimeSpeed = 3f;
    private const float StepEnd = 0.4f;
    private const float StepStart = 0.5f;
    /// <summary>
    /// GameObject.Find uses this name to get the object whose Animation plays the shaking clip on
    /// each step.
    /// </summary>
    private const string _treeObjectName = "TreeWalkOver";
    private const string _treeShakingAnimation = "TreeShaking";
    public bool AutoRunAfterBreak = true;
    public float StepMovementSpeed = 0.04f;
    public float BrokenStepMovementSpeed = 0.07f;
    public float CameraAngleLimit = 60f;
    public int BeginSteps = 1;
    public float PauseAfterTreeBreak = 0.8f;
    public float ShakeSpeedMin = 0.05f;
    public float ShakeSpeedMax = 0.1f;
    public float ShakeAmountMax = 0.1f;
    public float ShakeSpeedMoving = 2f;
    public float WobbleAmount = 0.01f;
    public float WobbleChance = 50f;
    public float WobbleSpeed = 0.3f;

    private Vector3 _forward;
    private Vector3 _targetCameraPosition;
    private int _step;
    private bool _isMakingStep;
    private bool _madeStep;
    private bool _canMove = true;
    private bool _treeBroken;
    private float _stepTimer;
    private float _stepSinus;
    private float _canMoveTimer;
    private float _currentShakeSpeed;
    private float _wobblePercent;
    private float _shakeSpeedModifier;
    private float _currentStepMovementSpeed;

    public override float RotationAmount => 0;

    public override MovementState State => MovementState.Balancing;

    public override void StartState()
    {
      Debug.Log("Enter Movement State: Balancing");
      // Starting below zero makes the entry sequence run BeginSteps extra steps without input.
      // With BeginSteps at 1, _step goes from -1 to 0 after the first step and from 0 to 1 after
      // the second, which ends the sequence.
      _step = -BeginSteps;
      _isMakingStep = true;
      _treeObject = GameObject.Find(_treeObjectName);
      CameraRotator.Limit = true;
      CameraRotator.LimitForward = _forward;
      CameraRotator.LimitAngle = CameraAngleLimit;
      Rigidbody.velocity = Vector3.zero;
      PlayerCamera.Instance.TirednessModifier = -PlayerCamera.Instance.TirednessDecrease;
      _targetCameraPosition = Camera.transform.localPosition;
      _shakeSpeedModifier = 1f;
      _currentStepMovementSpeed = StepMovementSpeed;
      PlayerCamera.Instance.CurrentSpeed = MoveSpeed;
      PlayerCamera.Instance.DisableNotebook = true;
    }

    public override void EndState()
    {
      CameraRotator.Limit = false;
      var euler = WaistTransform.localEulerAngles;
      // Drops the waist's pitch and roll and keeps only its yaw.
      WaistTransform.localRotation = Quaternion.Euler(0, euler.y, 0);
      PlayerCamera.Instance.DisableNotebook = false;
    }

    public override void Update(float deltaTime)
    {
      UpdateCamera(1f, false);
      ResetSprintFOV(deltaTime);
      UpdateShake(deltaTime);
      if (!_canMove)
      {
        _canMoveTimer -= deltaTime;
        // After BreakTree, stepping resumes once PauseAfterTreeBreak seconds have counted down.
        _canMove = _canMoveTimer < 0.01f;
      }
    }

    private void UpdateShake(float deltaTime)
    {
      if (OptionsManager.UseHeadbob.Value)
      {
        // At a WobbleChance of 50 per second, the counter reaches 100 about every two seconds,
        // which adds one stronger, faster sway.
        _wobblePercent += deltaTime * WobbleChance;
        // A new random sideways target around the original camera position is chosen only after
        // the camera has reached the previous one.
        if (Vector3.Distance(_targetCameraPosition, Camera.transform.localPosition) < 0.01f)
        {
          var shakeAmount = ShakeAmountMax;
          _currentShakeSpeed = UnityEngine.Random.Range(ShakeSpeedMin, ShakeSpeedMax);
          if (_wobblePercent >= 100)
          {
            _wobblePercent = 0;
            shakeAmount += WobbleAmount;
            _currentShakeSpeed += WobbleSpeed;
          }
          var cameraPosition = PlayerCamera.Instance.CameraOriginalPosition;
          var pos = UnityEngine.Random.Range(-shakeAmount, shakeAmount);
          _targetCameraPosition = cameraPosition + pos * Transform.right;
        }
        Camera.transform.localPosition = Vector3.MoveTowards(Camera.transform.localPosition, _targetCameraPosition, deltaTime * _currentShakeSpeed * _shakeSpeedModifier);
      }
    }

    public override void OnValidate()
    {
      _currentStepMovementSpeed = _treeBroken ? BrokenStepMovementSpeed : StepMovementSpeed;
    }

    public override void FixedUpdate(float fixedDeltaTime)
    {
      var moveDir = PlayerCamera.Instance.GetMovementDirection();
      moveDir.x = 0;
      // Sideways and backward input are discarded, so only forward input starts a step.
      moveDir.z = moveDir.z > 0.0001f ? moveDir.z : 0;
      _shakeSpeedModifier = moveDir.z > 0.0001f ? ShakeSpeedMoving : 1f;
      MakeStep(fixedDeltaTime, ref moveDir);
      GroundCheck();
      UpdateRigidbody(moveDir);
    }

    private void UpdateRigidbody(Vector3 moveDir)
    {
      if (_canMove && !_isMakingStep && !WantToMove(moveDir) && PlayerCamera.Instance.IsGrounded)
      {
        Rigidbody.velocity = Vector3.zero;
        Rigidbody.Sleep();
      }
      if (PlayerCamera.Instance.IsGrounded)
      {
        Rigidbody.drag = PlayerCamera.Instance.NormalDrag;
      }
      else
      {
        Rigidbody.drag = PlayerCamera.Instance.AirDrag;
        StickToGroundHelper();
      }
    }

    private void MakeStep(float fixedDeltaTime, ref Vector3 moveDir)
    {
      if (_canMove)
      {
        if (_isMakingStep)
        {
          _stepTimer += fixedDeltaTime * StepTimeSpeed;
          _stepSinus = Mathf.Sin(_stepTimer);
          _shakeSpeedModifier = ShakeSpeedMoving;
          // Fires at the peak of the sine, once per step sequence, because _madeStep is cleared
          // only while idle.
          if (!_madeStep && Math.Abs(1f - _stepSinus) < 0.01f)
          {
            _madeStep = true;
            if (!_treeBroken)
            {
              _treeObject.GetComponent<Animation>().Play(_treeShakingAnimation);
            }
            AudioManager.QueueEvent(StepSound, camera: Camera);
          }
          // The timer restarts at StepStart 0.5, where the sine is about 0.48. It peaks at 1 near
          // 1.57 and drops below StepEnd 0.4 near 2.73, so with a StepTimeSpeed of 3 one step
          // lasts about 0.74 seconds.
          if (_stepSinus < StepEnd)
          {
            _step += 1;
            _stepTimer = StepStart;
            if (_step >= 1)
            {
              _isMakingStep = false;
              _step = 0;
            }
          }
          // Forward speed follows the sine, so the player moves fastest in the middle of a step
          // and slows near both ends.
          MoveRigidBody(Vector3.forward * _currentStepMovementSpeed * _stepSinus, _forward, Vector3.zero, 1f);
        }
        else
        {
          _shakeSpeedModifier = 1f;
          _madeStep = false;
          _step = 0;
          _stepTimer = StepStart;
          _isMakingStep = WantToMove(moveDir);
        }
      }
    }

    public void SetDirection(Transform transform)
    {
      // The object's right axis, not its forward axis, serves as the walking direction.
      _forward = transform.right;
    }

    public void BreakTree()
    {
      _canMoveTimer = PauseAfterTreeBreak;
      _canMove = false;
      Debug.Log("Tree Broken!");
      _currentStepMovementSpeed = BrokenStepMovementSpeed;
      _treeBroken = true;
    }
  }
}
