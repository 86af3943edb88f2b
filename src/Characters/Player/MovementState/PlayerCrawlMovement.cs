/*
 * A crawling state in which the capsule first shrinks to crawl height while the waist tilts
 * forward; only then does forward input move the player with a headbob. The headbob timer drives
 * the camera bob in Update and, in FixedUpdate, the step rhythm that slows movement and plays one
 * step sound per swing. The look is confined to a cone around the view direction, and the cone is
 * re-centred while the player moves.
 */
using System;
using Rewired;
using UI;
using UnityEngine;
using Sound;

namespace Characters.Player.MovementState
{
  [Serializable]
  public class PlayerCrawlMovement : PlayerMovementState
  {
    public float MoveSpeed = 10;

    public float CapsuleHeight = 0.5f;

    public float HeightChangeSpeed = 3;

    public float HeadbobSpeed = 5;
    public float HeadbobSidewaysAmount = 0.007f;
    public float HeadbobUpwardsAmount = 0.02f;

    public float ForwardRotationAmount = 20f;
    public float ForwardRotationSpeed = 40f;
    public float StandToCrawlIdealRotation;
    public float CrawlToStandIdealRotation;

    public float CapsuleRadiusMultiplier = 0.5f;

    public float SpeedChangeSpeed = 10;

    public float CameraAngleLimit = 40;

    public float HeadbobStopAt = 0.1f;
    public float CameraHeightOffset = -0.5f;
    public float CameraResetHeightSpeed = 8f;
    public float CameraStartChangeSpeed = 4;
    public float BetweenStepsSpeed = 0.35f;
    public float CameraMovementMultiplier = 0.5f;
    public SoundEvent StepSound;

    private bool _canWalk;
    private bool _wantMove;
    private bool _hasPlayedStepSound;

    public override MovementState State => MovementState.Crawl;


    public override void StartState()
    {      
      Debug.Log("Enter Movement State: Crawl");
      Rigidbody.velocity = Vector3.zero;
      PlayerCamera.Instance.TirednessModifier = -PlayerCamera.Instance.TirednessDecrease;
      CameraRotator.Limit = true;
      CameraRotator.LimitForward = CameraRotator.Forward;
      CameraRotator.LimitAngle = CameraAngleLimit;
      CameraHeadbobHeightOffset = CameraHeightOffset;
      _hasPlayedStepSound = false;
      PlayerCamera.Instance.DisableNotebook = true;
    }

    public override void EndState()
    {      
      CameraRotator.Limit = false;
      var euler = WaistTransform.localEulerAngles;
      WaistTransform.localRotation = Quaternion.Euler(0, euler.y, 0);
      // Clears the forward tilt that UpdateCrawling built up.
      PlayerCamera.Instance.CurrentForwardRotation = 0;
      PlayerCamera.Instance.DisableNotebook = false;
    }

    public override void Update(float deltaTime)
    {
      ResetSprintFOV(deltaTime);
      
      if (_canWalk)
      {
        if (_wantMove)
        {
          _headbobTimer += deltaTime * HeadbobSpeed;
          UpdateHeadbobWithTimer(_headbobTimer, HeadbobSidewaysAmount, HeadbobUpwardsAmount, -1f + HeadbobStopAt, 1f - HeadbobStopAt, 1f);
          // Re-centring the cone each frame while moving lets the player turn gradually; while
          // idle, the cone stays where it was.
          CameraRotator.LimitForward = CameraRotator.Forward;
        }
        else
        {
          // While idle, the camera eases back to the top of the crawl capsule plus
          // CameraHeightOffset.
          Camera.transform.localPosition = Vector3.MoveTowards(Camera.transform.localPosition, new Vector3(0f, Capsule.height - WaistTransform.localPosition.y + CameraHeightOffset, 0), Time.deltaTime * CameraResetHeightSpeed);
          _headbobTimer = 0f;
        }
      }

      UpdateCamera(CameraMovementMultiplier, false);
    }

    public override void FixedUpdate(float fixedDeltaTime)
    {
      var moveDir = PlayerCamera.Instance.GetMovementDirection();
      moveDir.x = 0;
      moveDir.y = 0;
      moveDir.z = moveDir.z < 0.0001f ? 0 : moveDir.z;
      _wantMove = (moveDir.z > 0.0001f);
      var stepSpeed = 1f;

      var step = Mathf.Sin(_headbobTimer); 
      // With HeadbobStopAt at 0.1, a sine beyond plus or minus 0.9 counts as between steps: the
      // speed drops to BetweenStepsSpeed and the sound flag clears. The sound therefore plays once
      // each time the sine swings through the middle, which is once per half cycle.
      if (step < -1f + HeadbobStopAt || step > 1f - HeadbobStopAt)
      {
        stepSpeed = BetweenStepsSpeed;
        _hasPlayedStepSound = false;
      }
      else if (_wantMove && !_hasPlayedStepSound)
      {
        _hasPlayedStepSound = true;
        AudioManager.QueueEvent(StepSound, camera: Camera);
      }
      GroundCheck();
      UpdateCrawling(fixedDeltaTime);
      UpdateMoveSpeedCrawling();
      MoveRigidBody(moveDir, CameraRotator.Forward, CameraRotator.Right, stepSpeed);
      
      // Stops the player from sliding when grounded with no forward input.
      if (!_wantMove && PlayerCamera.Instance.IsGrounded)
      {
        Rigidbody.velocity = Vector3.zero;
        Rigidbody.Sleep();
      }
    }

    private void UpdateCrawling(float deltaTime)
    {
      _canWalk = true;
      // While the capsule is above crawl height, walking is blocked for this step. At a
      // HeightChangeSpeed of 3 per second, shrinking from 1.5 to 0.5 takes about a third of a
      // second.
      if (Capsule.height > CapsuleHeight)
      {
        Capsule.height = Mathf.MoveTowards(Capsule.height, CapsuleHeight, deltaTime * HeightChangeSpeed);
        Capsule.radius = PlayerCamera.Instance.OriginalCapsuleRadius * CapsuleRadiusMultiplier;
        // Centring the capsule at half its new height keeps its bottom in place.
        Capsule.center = new Vector3(Capsule.center.x, Capsule.height / 2, Capsule.center.z);
        Camera.transform.localPosition = Vector3.MoveTowards(Camera.transform.localPosition, new Vector3(0f, Capsule.height - WaistTransform.localPosition.y + CameraHeightOffset, 0), Time.deltaTime * CameraStartChangeSpeed);
        _canWalk = false;
      }
      if (PlayerCamera.Instance.CurrentForwardRotation < ForwardRotationAmount)
      {
        // Holds the view at StandToCrawlIdealRotation relative to the waist's pitch, facing the
        // waist's yaw, while the waist tilts until CurrentForwardRotation reaches
        // ForwardRotationAmount.
        CameraRotator.SetRotation(Quaternion.Euler(StandToCrawlIdealRotation - WaistTransform.localRotation.eulerAngles.x, WaistTransform.eulerAngles.y, 0));
        UpdateWaistForwardRotation(deltaTime, ForwardRotationAmount, ForwardRotationSpeed);
      }
    }

    private void UpdateMoveSpeedCrawling()
    {
      // Eases the speed toward MoveSpeed by SpeedChangeSpeed per second, so going from 20 to 10 at
      // 10 per second takes one second.
      PlayerCamera.Instance.CurrentSpeed = Mathf.MoveTowards(PlayerCamera.Instance.CurrentSpeed, MoveSpeed, Time.fixedDeltaTime * SpeedChangeSpeed);
    }
  }
}
