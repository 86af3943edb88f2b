/*
 * Drives a flashlight that the player toggles with the F key, switching a trigger collider on and
 * off together with the light. OnEnable caches the light and its starting intensity and registers
 * the instance as the static current flashlight, which SetFlashLightEnabled then controls from
 * outside. Enabling can delay the first switch-on by one second through WaitToTurnOn, and
 * disabling fades the light out through TurnOff. Both coroutines keep _canTurnOn false while they
 * run, which blocks the key toggle.
 */
using System.Collections;
using Characters.Monster;
using Sound;
using UI;
using UnityEngine;

namespace Characters.Player
{
  [RequireComponent(typeof(Light))]
  public class FlashLight : MonoBehaviour
  {
    private Light _flashLightLight;
    private bool _canTurnOn;
    private float _intensity;

    public string SoundEventOn = "FlashlightOn";
    public string SoundEventOff = "FlashlightOff";

    public bool EnableFlashlight;

    public Collider ConeCollider;

    /// <summary>
    /// Set to the last instance that ran OnEnable; the static setter acts only on this one.
    /// </summary>
    private static FlashLight _currentFlashLight;

    public static void SetFlashLightEnabled(bool enabled, bool startFlashlight = false)
    {
      // Nothing happens if no flashlight has been enabled yet or if the requested state already
      // matches.
      if (_currentFlashLight != null && _currentFlashLight.EnableFlashlight != enabled)
      {
        // A lit flashlight is toggled off first, which plays its off sound and disables the
        // collider; TurnOff then relights it so that it can fade.
        if (_currentFlashLight._flashLightLight.enabled)
        {
          _currentFlashLight.ToggleFlashLight();
        }
        _currentFlashLight.EnableFlashlight = enabled;
        if (enabled)
        {
          if (startFlashlight)
          {
            _currentFlashLight._canTurnOn = false;
            _currentFlashLight.StartCoroutine(_currentFlashLight.WaitToTurnOn());
          }
          else
          {
            _currentFlashLight._canTurnOn = true;
          }
        }
        else
        {
          _currentFlashLight.StartCoroutine(_currentFlashLight.TurnOff());
        }
      }
    }

    private void OnEnable()
    {
      _flashLightLight = GetComponent<Light>();
      // This is the full intensity that SetFlashlight scales on every switch-on, because TurnOff
      // fades the live value toward zero.
      _intensity = _flashLightLight.intensity;

      ConeCollider.enabled = _flashLightLight.enabled;
      _currentFlashLight = this;
    }

    private void Update()
    {
      if (!object.Equals(_flashLightLight, null) &&
          Input.GetKeyUp(KeyCode.F) &&
          _canTurnOn &&
          EnableFlashlight &&
          !PlayerCamera.Instance.HasPickupableCandle)
      {
        ToggleFlashLight();
      }
    }

    private void ToggleFlashLight()
    {
      SetFlashlight(!_flashLightLight.enabled);
      AudioManager.QueueEvent(_flashLightLight.enabled ? SoundEventOn : SoundEventOff);
      ConeCollider.enabled = _flashLightLight.enabled;
    }

    private void SetFlashlight(bool isOn, float intensityMultiplier = 1)
    {
      _flashLightLight.enabled = isOn;
      if (isOn)
      {
        _flashLightLight.intensity = (intensityMultiplier * _intensity);
      }
    }

    private IEnumerator WaitToTurnOn()
    {
      yield return new WaitForSeconds(1f);
      ToggleFlashLight();
      _canTurnOn = true;
    }

    private IEnumerator TurnOff()
    {
      _canTurnOn = false;

      if (!_flashLightLight.enabled)
      {
        ToggleFlashLight();
      }

      yield return new WaitForSeconds(0.2f);
      // At 0.5 per second, an intensity of 1 takes about two seconds to fade out, and _canTurnOn
      // stays false afterwards until the flashlight is enabled again.
      while (_flashLightLight.intensity > 0.01f)
      {
        _flashLightLight.intensity = Mathf.MoveTowards(_flashLightLight.intensity, 0f, Time.deltaTime * 0.5f);
        yield return null;
      }

      SetFlashlight(false);
      ConeCollider.enabled = false;
    }
  }
}
