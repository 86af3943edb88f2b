/*
 * A cutscene state that holds the player still: every physics step zeroes the velocity, and
 * collision and gravity stay off unless EnableCollision was set before StartState. Meanwhile,
 * Update restores the camera and capsule height once CanResetHeight allows it. EndState turns
 * collision and gravity back on and aligns the camera with the player.
 */
using System;
using UI;
using UnityEngine;
using Game.Options;

namespace Characters.Player.MovementState
{
  [Serializable]
  public class PlayerCutsceneMovement : PlayerMovementState
  {
    public float ResetCapsuleHeightSpeed = 5f;

    public bool EnableCollision { get; set; }

    public override MovementState State => MovementState.Cutscene;

    public override void StartState()
    {
      Debug.Log("Enter Movement State: Cutscene");
      Capsule.enabled = EnableCollision;
      Rigidbody.useGravity = EnableCollision;
      Rigidbody.velocity = Vector3.zero;
      PlayerCamera.Instance.TirednessModifier = -PlayerCamera.Instance.TirednessDecrease;
      Rigidbody.drag = PlayerCamera.Instance.NormalDrag;
    }

    public override void EndState()
    {
      SetCameraRotationToPlayerRotation();
      Capsule.enabled = true;
      Rigidbody.useGravity = true;
    }

    public override void Update(float deltaTime)
    {
      ResetSprintFOV(deltaTime);
      if (CanResetHeight())
      {
        ResetCameraHeight(2f);
        ResetCapsuleHeight(deltaTime, ResetCapsuleHeightSpeed);     
      }
    }

    public override void FixedUpdate(float fixedDeltaTime)
    {      
      // We can set velocity to zero since input can not effect the camera in this state
      Rigidbody.velocity = Vector3.zero;
    }
  }
}
