/*
 * Applies a full-screen distortion as a post-process by blitting each frame through a material
 * built from the Hidden/AtmosphereRefraction shader, fed Intensity, a slowed time value and
 * NoiseTexture.
 */
using UnityEngine;

public class AtmosphereRefraction : MonoBehaviour
{
    public Texture2D NoiseTexture;
    [Range(0f, 0.01f)] public float Intensity = 1.0f;

    Material material;

    // Creates a private material used to the effect
    void Awake()
    {
        material = new Material(Shader.Find("Hidden/AtmosphereRefraction"));
    }

    // Postprocess the image
    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // An intensity within 1e-06 of zero copies the frame unchanged and skips the shader pass.
        if (System.Math.Abs(Intensity) < 1e-06f)
        {
            Graphics.Blit(source, destination);
            return;
        }

        material.SetFloat("_intensity", Intensity);
        // Time is scaled down a hundredfold, so 50 seconds after the level loads the shader gets
        // 0.5.
        material.SetFloat("_time", Time.timeSinceLevelLoad / 100f);
        material.SetTexture("_NoiseTex", NoiseTexture);

        Graphics.Blit(source, destination, material);
    }
}
