/*
 * Applies a look rotation by splitting it: the pitch goes to the camera's local rotation, and the
 * yaw goes to the waist, which keeps the x and z angles read from its eulerAngles.
 */
using Rewired;
using UI;
using UnityEngine;

namespace Characters.Player.Movement
{
  public class CameraRotatorUnity : ICameraRotator
  {
    private readonly Transform _cameraTransform;
    private readonly Transform _waistTransform;

    public CameraRotatorUnity(Transform cameraTransform, Transform waistTransform)
    {
      _cameraTransform = cameraTransform;
      _waistTransform = waistTransform;
    }

    public void SetRotation(Quaternion rotation)
    {
      var euler = rotation.eulerAngles;
      var waistEuler = _waistTransform.eulerAngles;
      _cameraTransform.localRotation = Quaternion.Euler(euler.x, 0, 0);
      _waistTransform.localRotation = Quaternion.Euler(waistEuler.x, euler.y, waistEuler.z);
    }
  }
}
