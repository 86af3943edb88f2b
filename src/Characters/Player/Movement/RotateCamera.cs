/*
 * Turns look input into a pitch-and-yaw camera rotation, clamping pitch to plus or minus 85
 * degrees in a signed range and keeping roll at zero, and forwards every change to an
 * ICameraRotator. An optional cone limit rejects input that would point the view LimitAngle
 * degrees or more away from LimitForward.
 */
using Characters.Player.Movement;
using Rewired;
using UI;
using UnityEngine;

namespace Characters.Player.Movement
{
  public class RotateCamera
  {
    private ICameraRotator _cameraRotater;
    /// <summary>
    /// x holds the pitch and y holds the yaw, both in degrees.
    /// </summary>
    private Vector2 _eulerRotation;

    public RotateCamera(ICameraRotator cameraRotater, Quaternion startRotation)
    {
      _cameraRotater = cameraRotater;
      SetRotation(startRotation);
    }

    public bool Limit { get; set; }
    public Vector3 LimitForward { get; set; }
    public float LimitAngle { get; set; }

    public Quaternion Rotation { get; private set; }
    public Vector3 Forward => Rotation * Vector3.forward;
    public Vector3 Up => Rotation * Vector3.up;
    public Vector3 Right => Rotation * Vector3.right;

    public void CameraRotate(Vector2 moveAxis, bool invertedCamera, float deltaTime)
    {
      var rotation = _eulerRotation;

      rotation.y += moveAxis.x * deltaTime;
      // Non-inverted input is negated because in Unity a positive x rotation tilts the view down.
      rotation.x = Mathf.Clamp(rotation.x + moveAxis.y * deltaTime * (invertedCamera ? 1 : -1), -85f, 85f);

      var newRotation = Quaternion.Euler(rotation.x, rotation.y, 0);
      var newForward = newRotation * Vector3.forward;

      var cameraMove = true;
      if (Limit)
      {
        var angle = Vector3.Angle(newForward, LimitForward);
        if (angle >= LimitAngle)
        {
          cameraMove = false;
        }
      }
      if (cameraMove)
      {
        _eulerRotation = rotation;
        Rotation = newRotation;
        _cameraRotater.SetRotation(Rotation);
      }
      else
      {
        // If the view already lies outside the cone, for example after LimitForward has moved, it
        // turns back toward LimitForward at 20 degrees per second and the stored angles are
        // rebuilt from the result.
        var angle = Vector3.Angle(Forward, LimitForward);
        if (angle >= LimitAngle)
        {
          Rotation = Quaternion.RotateTowards(Rotation, Quaternion.LookRotation(LimitForward), Time.deltaTime * 20f);
          _cameraRotater.SetRotation(Rotation);
          _eulerRotation = Rotation.eulerAngles;
          if (_eulerRotation.x > 180) _eulerRotation.x -= 360;
        }        
      }
    }

    public void SetRotation(Quaternion rotation)
    {
      var euler = rotation.eulerAngles;
      _eulerRotation = new Vector2(euler.x, euler.y);
      Rotation = Quaternion.Euler(_eulerRotation.x, _eulerRotation.y, 0);
      // eulerAngles returns values from 0 to 360, so a slight upward look of 350 becomes -10 here
      // to match the clamp range.
      if (_eulerRotation.x > 180)
      {
        _eulerRotation.x = -(360 - _eulerRotation.x);
      }
      _cameraRotater.SetRotation(Rotation);
    }
  }
}
