/*
 * Drives a guiding light's intensity and range in one of two modes. By default, both grow with the
 * camera's distance from this object between MinDistance and MaxDistance. With FadeInLight set,
 * they start at zero, wait WaitBeforeFade seconds and then rise back to their starting values.
 * FadeInLight is never cleared here, so a fading light stays in that mode and holds its values
 * after reaching them.
 */
namespace Game.TheEnd
{
  using Characters.Player;
  using UnityEngine;

  public class OutsideVisionSphere : MonoBehaviour
  {
    public Light GuidingLight;

    public float MaxDistance = 10f;

    public float MinDistance = 5f;

    public float OutsideLightIntensityMultiplier = 2f;
    public float OutsideLightRangeMultiplier = 2f;

    public bool FadeInLight;
    public float FadeInLightSpeed = 1f;
    public float WaitBeforeFade = 2f;
    
    /// <summary>
    /// Read from the light in Start; both modes treat these as the base values.
    /// </summary>
    private float _originalIntensity;
    private float _originalRange;

    private float _waitBeforeFadeTimer;

    private void Start()
    {
      this._originalIntensity = this.GuidingLight.intensity;
      this._originalRange = this.GuidingLight.range;

      if (this.FadeInLight)
      {
        this.GuidingLight.intensity = 0f;
        this.GuidingLight.range = 0f;

        this._waitBeforeFadeTimer = this.WaitBeforeFade;
      }
    }

    private void Update()
    {
      if (!this.FadeInLight)
      {
        // Get the distance from the player to the border.
        // The border has a maximum and a minimum border.
        // 1f is the value when the Player is at the maximum border.
        float distance = Vector3.Distance(PlayerCamera.Instance.Camera.transform.position, this.transform.position);
        // Example: MinDistance 5, MaxDistance 10 and a distance of 7.5 give 0.5, so with
        // multipliers of 2, intensity and range become 1.5 times their base; MaxDistance must
        // differ from MinDistance.
        var fixedDiameter = (Mathf.Clamp(distance, this.MinDistance, this.MaxDistance) - this.MinDistance) / (this.MaxDistance - this.MinDistance);
        var intensityMultiplier = Mathf.Lerp(1f, this.OutsideLightIntensityMultiplier, fixedDiameter);
        var rangeMultiplier = Mathf.Lerp(1f, this.OutsideLightRangeMultiplier, fixedDiameter);

        this.GuidingLight.intensity = this._originalIntensity * intensityMultiplier;
        this.GuidingLight.range = this._originalRange * rangeMultiplier;
      }
      else
      {
        // Both values then change by FadeInLightSpeed per second, and the last branch snaps them
        // exactly once both are within 0.01.
        if (this._waitBeforeFadeTimer > 0.001f)
        {
          this._waitBeforeFadeTimer -= Time.deltaTime;
        }
        else if (System.Math.Abs(this.GuidingLight.intensity - this._originalIntensity) > 0.01f ||
          System.Math.Abs(this.GuidingLight.range - this._originalRange) > 0.01f)
        {
          this.GuidingLight.intensity = Mathf.MoveTowards(this.GuidingLight.intensity, this._originalIntensity, Time.deltaTime * this.FadeInLightSpeed);
          this.GuidingLight.range = Mathf.MoveTowards(this.GuidingLight.range, this._originalRange, Time.deltaTime * this.FadeInLightSpeed);
        }
        else
        {
          this.GuidingLight.intensity = this._originalIntensity;
          this.GuidingLight.range = this._originalRange;
        }
      }
    }
  }
}
