/*
 * Puts the player at a cannon. StartState finds the object named CannonLoader, its CannonShooter
 * and the SteeringHandle beside it, then turns off the capsule and gravity and shows the cannon
 * help text. While the state is active, Update turns the cannon's parent with the mouse within
 * clamped angles and turns the camera toward a point ahead of the cannon. It also fires on
 * Interact after a short delay, and sets _isEndingState on Back or Cancel. FixedUpdate moves the
 * rigidbody beside the handle. Once the state is ending, FixedUpdate instead moves the rigidbody
 * to the stand's height and then switches to the FPS state.
 */
using System;
using Game;
using Game.House;
using UnityEngine;
using Util;

namespace Characters.Player.MovementState
{
	[Serializable]
	public class PlayerShootMovement : PlayerMovementState
	{
		public override MovementState State => MovementState.Shoot;

		/// <summary>
		/// GameObject.Find needs an active object with exactly this name. The handle must be a
		/// child of the loader's parent, or StartState throws.
		/// </summary>
		public const string CannonShooter = "CannonLoader";
		public const string CannonHandle = "SteeringHandle";

		public float TimeBeforeCanShoot = 0.5f;
		public float LookRotationSpeed = 10f;
		/// <summary>
		/// Distance along the loader's right axis to the point the camera turns toward.
		/// </summary>
		public float ForwardLookAmount;
		/// <summary>
		/// Degree limits applied by ClampRotationUp (local z) and ClampRotationSideways (local y).
		/// </summary>
		public float MaxRotationUpAngle;
		public float MaxRotationSidewaysAngle;

		public float DistanceToHandle = 0.5f;
		public float PlayerMoveSpeed = 5f;
		public float PlayerResetMoveSpeed = 2f;
		public float EyeHeight = 1.35f;
		public float MouseMovementMultiplier = 2f;

		GameObject _cannonShooter;
		GameObject _cannonHandle;
		CannonShooter _shooter;
		float _shootTimer;
		bool _canShoot;

		/// <summary>
		/// Once set, Update stops all cannon handling and FixedUpdate switches from following the
		/// handle to the reset movement.
		/// </summary>
		bool _isEndingState;

		public override void StartState()
		{
			Debug.Log("Enter Movement State: Shoot");
			_shootTimer = TimeBeforeCanShoot;
			_canShoot = false;
			_cannonShooter = GameObject.Find(CannonShooter);
			_shooter = _cannonShooter.GetComponent<CannonShooter>();
			_cannonHandle = _cannonShooter.transform.parent.Find(CannonHandle).gameObject;
			_isEndingState = false;
			// With the capsule and gravity off and velocity zeroed, only the direct position
			// writes in FixedUpdate move the rigidbody.
			Capsule.enabled = false;
			Rigidbody.useGravity = false;
			Rigidbody.velocity = Vector3.zero;
			PlayerCamera.Instance.TirednessModifier = -PlayerCamera.Instance.TirednessDecrease;
			Rigidbody.drag = PlayerCamera.Instance.NormalDrag;
			UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.CanonPuzzle, true);
			if(PlayerCamera.Instance.HasPickupableCandle)
			{
				PlayerCamera.Instance.PickupableCandle.SetIsInPuzzleMode(true);
			}
		}

		public override void EndState()
		{
			SetCameraRotationToPlayerRotation();
			Capsule.enabled = true;
			Rigidbody.useGravity = true;
			UI.HelpTextScreen.SetText(UI.HelpTextScreen.ScreenHelpTextType.CanonPuzzle, false);
			if (PlayerCamera.Instance.HasPickupableCandle)
			{
				PlayerCamera.Instance.PickupableCandle.SetIsInPuzzleMode(false);
			}
		}

		public override void Update(float deltaTime)
		{
			if(!_isEndingState)
			{
				ResetSprintFOV(deltaTime);
				UpdateCannonRotation();
				UpdateInteraction();
				UpdatePlayerRotation(deltaTime);
				// UpdateInteraction runs before this countdown, so a press on the frame the timer
				// expires is not counted; firing starts the next frame.
				if (!_canShoot)
				{
					_shootTimer -= deltaTime;
					_canShoot = _shootTimer <= 0f;
				}
			}
		}

		void UpdatePlayerPosition(float deltaTime)
		{
			// Example: handle at (10, 2, 0), loader right (1, 0, 0), DistanceToHandle 0.5 and
			// EyeHeight 1.35 give a target of (9.5, 0.65, 0).
			Vector3 shootPos = _cannonHandle.transform.position - _cannonShooter.transform.right * DistanceToHandle;
			shootPos.y -= EyeHeight;
			// MoveTowards caps each step and never overshoots. At speed 5 and a 0.02 s fixed step,
			// the body moves at most 0.1 units per call.
			Vector3 pos = Vector3.MoveTowards(Rigidbody.position, shootPos, deltaTime * PlayerMoveSpeed);
			Rigidbody.position = pos;
		}

		void UpdatePlayerRotation(float deltaTime)
		{
			var forwardV = _cannonShooter.transform.position + _cannonShooter.transform.right * ForwardLookAmount - PlayerCamera.Instance.Camera.transform.position;
			Quaternion lookRot = Quaternion.LookRotation(forwardV);
			// RotateTowards turns at most deltaTime × LookRotationSpeed degrees: 10 degrees per
			// second, about 0.17 per frame at 60 fps.
			Quaternion slerp = Quaternion.RotateTowards(PlayerCamera.Instance.Camera.transform.rotation, lookRot, deltaTime * LookRotationSpeed);
			CameraRotator.SetRotation(slerp);
		}

		void UpdateInteraction()
		{
			// Pressing Interact before _canShoot is set does nothing; the else branch checks only
			// Back or Cancel.
			if (LRInput.GetButtonDown(LRInput.Player.Interact.Name) && _canShoot)
			{
				_shooter.Shoot();
			}
			else if (LRInput.GetButtonDown(LRInput.Player.Back.Name) || LRInput.GetButtonDown(LRInput.Menu.Cancel.Name))
			{
				_isEndingState = true;
			}
		}

		void UpdateCannonRotation()
		{
			var mouseInput = PlayerCamera.Instance.MouseMovement();
			if (Math.Abs(mouseInput.x) > 0.0001f || Math.Abs(mouseInput.y) > 0.0001f)
			{
				mouseInput *= MouseMovementMultiplier;
				var rotateTransform = _cannonShooter.transform.parent;
				// Mouse x yaws about the camera's up axis and mouse y pitches about its left axis,
				// both in world space. The result is then rebuilt from the clamped local angles,
				// which drops any x rotation.
				rotateTransform.Rotate(Camera.transform.up, mouseInput.x, Space.World);
				rotateTransform.Rotate(-Camera.transform.right, mouseInput.y, Space.World);

				rotateTransform.localRotation = Quaternion.Euler(0, ClampRotationSideways(rotateTransform), ClampRotationUp(rotateTransform));
			}
		}

		float ClampRotationSideways(Transform cannonTransform)
		{
			// localEulerAngles run from 0 to 360, so values above 200 are treated as negative
			// turns. With a limit of 30: 350 stays 350, 300 becomes 330, and 45 becomes 30.
			return cannonTransform.localEulerAngles.y > 200 ? Mathf.Clamp(cannonTransform.localEulerAngles.y, 360 - MaxRotationSidewaysAngle, 360) : Mathf.Clamp(cannonTransform.localEulerAngles.y, 0, MaxRotationSidewaysAngle);
		}

		float ClampRotationUp(Transform cannonTransform)
		{
			return cannonTransform.localEulerAngles.z > 200f ? Mathf.Clamp(cannonTransform.localEulerAngles.z, 360 - MaxRotationUpAngle, 360) : Mathf.Clamp(cannonTransform.localEulerAngles.z, 0, MaxRotationUpAngle);
		}

		public override void FixedUpdate(float fixedDeltaTime)
		{
			if(!_isEndingState)
			{
				UpdatePlayerPosition(fixedDeltaTime);
			}
			else
			{
				UpdatePlayerResetPosition(fixedDeltaTime);
            }
		}

		void UpdatePlayerResetPosition(float fixedDeltaTime)
        {
			// Only the height changes; the current x and z are kept.
			var position = new Vector3(Rigidbody.position.x, _shooter.StandTransform.position.y, Rigidbody.position.z);
			if(Vector3.Distance(position, Rigidbody.position) > 0.01f)
			{
				Vector3 pos = Vector3.MoveTowards(Rigidbody.position, position, fixedDeltaTime * PlayerResetMoveSpeed);
				Rigidbody.position = pos;
			}
			else
			{
				// Within 0.01 units of the stand height, control returns to FPS movement and the
				// cannon leaves shoot mode.
				PlayerCamera.Instance.SetMovementState(MovementState.FPS);
				_shooter.InShootMode = false;
			}
        }
	}
}
