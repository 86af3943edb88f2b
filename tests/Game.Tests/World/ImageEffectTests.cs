/*
 * Tests for camera image effects and rendering helpers: gradient fog, atmosphere refraction,
 * terrain PBS maps, a material that follows a reflection probe, and colour filters. OnCamera puts
 * an effect on a MainCamera, and after a frame runs, MaterialOf reads the effect's private
 * material through reflection to check the shader inputs it set. The terrain and probe tests hold
 * their own material and read it directly. The filter theory needs no scene: each filter processes
 * a single colour.
 */
using System.Reflection;
using Rendering;
using Rendering.ColorCorrection;
using Rendering.ColorCorrection.Filters;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

namespace Game.Tests.World
{
    public class ImageEffectTests : EngineTest
    {
        // The material an effect keeps to itself: what its shader would read.
        static Material MaterialOf(object effect, string field) =>
            (Material)effect.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(effect);

        /// <summary>
        /// Builds a MainCamera at the given point. A fog effect also gets a shader, a red-to-blue
        /// gradient and a start distance of 3, so it has a shader, a ramp source and a start
        /// distance to work from.
        /// </summary>
        static T OnCamera<T>(Vector3 at) where T : MonoBehaviour
        {
            T effect = null;
            Engine.Build(() =>
            {
                var camera = Host.Scenes.Make("PlayerCamera", null, typeof(Camera));
                camera.tag = "MainCamera";
                camera.transform.position = at;
                effect = camera.AddComponent<T>();
                if (effect is GradientFog fog)
                {
                    fog.fogShader = Shader.Find("Hidden/GradientFog");
                    fog.gradient = new Gradient();
                    fog.gradient.SetKeys(new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.blue, 1) }, new[] { new GradientAlphaKey(1, 0) });
                    fog.startDistance = 3;
                }
            });
            return effect;
        }

        [Fact]
        public void GradientFogSetsItsMaterialForEachFrame()
        {
            // Linear scene fog from 10 to 110 gives the inputs behind _SceneFogParams below.
            RenderSettings.fogMode = FogMode.Linear;
            RenderSettings.fogStartDistance = 10;
            RenderSettings.fogEndDistance = 110;
            var fog = OnCamera<GradientFog>(new Vector3(0, 5, 0));
            Engine.Frame();

            var material = MaterialOf(fog, "_fogMaterial");
            Assert.Same(fog.fogShader, material.shader);
            // The camera's world position, with w = 0.
            Assert.Equal(new Vector4(0, 5, 0, 0), material.GetVector("_CameraWS"));
            Assert.Equal(new Vector4(1, 4, 0, 1), material.GetVector("_HeightParams"));
            // The x component is the negated fog start distance: a start of 3 gives -3.
            Assert.Equal(new Vector4(-3, 0, 0, 0), material.GetVector("_DistanceParams"));
            // z = -1 / (110 - 10) = -0.01 and w = 110 / 100 = 1.1. x and y are 0.01 / sqrt(ln 2)
            // and 0.01 / ln 2, from a fog density of 0.01 that the test never sets. The values are
            // compared by distance because of float rounding.
            Assert.True((new Vector4(0.012011224f, 0.01442695f, -0.01f, 1.1f) - material.GetVector("_SceneFogParams")).magnitude < 1e-6f);
            Assert.Equal(new Vector4((int)FogMode.Linear, 0, 0, 0), material.GetVector("_SceneFogMode"));
            var ramp = (Texture2D)material.GetTexture("_Ramp");
            // The gradient is baked into the _Ramp texture: pixel 0 is the gradient's start colour
            // and pixel 128 its value at 0.5. Clamping stops the ends from wrapping.
            Assert.Equal(Color.red, ramp.GetPixel(0, 0));
            Assert.Equal(fog.gradient.Evaluate(0.5f), ramp.GetPixel(128, 0));
            Assert.Equal(TextureWrapMode.Clamp, ramp.wrapMode);
            // With the switches as built, pass 0 is drawn; the theory below covers the other
            // combinations.
            Assert.Equal(0, material.lastPass);
            var corners = material.GetMatrix("_FrustumCornersWS");
            Assert.Equal(1000f, ((Vector3)corners.GetRow(0)).z, 0); // the far plane's corners, straight ahead
            Assert.Empty(Engine.Exceptions);
        }

        [Theory]
        [InlineData(true, false, 1)]
        [InlineData(false, true, 2)]
        [InlineData(false, false, -1)]
        public void GradientFogPassFollowsItsSwitches(bool distance, bool height, int pass)
        {
            var fog = OnCamera<GradientFog>(Vector3.zero);
            fog.distanceFog = distance;
            fog.heightFog = height;
            Engine.Frame();
            var material = MaterialOf(fog, "_fogMaterial");
            Assert.Equal(pass, material.lastPass);
            Assert.Equal(pass >= 0, material.HasProperty("_Ramp"));
        }

        [Fact]
        public void AtmosphereRefractionScrollsItsNoise()
        {
            var refraction = OnCamera<AtmosphereRefraction>(Vector3.zero);
            refraction.NoiseTexture = new Texture2D(8, 8);
            refraction.Intensity = 0.005f;
            Engine.Run(2f);
            var material = MaterialOf(refraction, "material");
            Assert.Equal("Hidden/AtmosphereRefraction", material.shader.name);
            Assert.Equal(0.005f, material.GetFloat("_intensity"));
            // The shader's time is timeSinceLevelLoad divided by 100, checked to 4 decimal places.
            Assert.Equal(Time.timeSinceLevelLoad / 100f, material.GetFloat("_time"), 4);
            Assert.Same(refraction.NoiseTexture, material.GetTexture("_NoiseTex"));

            refraction.Intensity = 0; // off: the frame passes through the effect untouched
            Engine.Run(1f);
            // Still 0.005: with the intensity at 0 the material is not updated.
            Assert.Equal(0.005f, material.GetFloat("_intensity"));
        }

        [Fact]
        public void TerrainPbsPutsEachLayersMetallicMapOnTheTerrainMaterial()
        {
            var metal = new Texture2D(4, 4);
            Material material = new Material(Shader.Find("Nature/Terrain/PBS"));
            Engine.Build(() =>
            {
                var terrain = Host.Scenes.Make("Terrain", null, typeof(Terrain));
                terrain.GetComponent<Terrain>().materialTemplate = material;
                // The null first layer is skipped, so only layer index 1 writes _Roughness1 and
                // _RoughnessMult1 = (metallic, shiny, 1, 1), and _Roughness0 never appears.
                terrain.AddComponent<TerrainPBS>().metallnessTextures = new[]
                {
                    null, new PBSInformation { metallnessTexture = metal, metalicMultiplyer = 0.5f, shinyMultiplyer = 2f }
                };
            });
            Engine.Frame();
            Assert.Same(metal, material.GetTexture("_Roughness1"));
            Assert.Equal(new Vector4(0.5f, 2f, 1f, 1f), material.GetVector("_RoughnessMult1"));
            Assert.False(material.HasProperty("_Roughness0"));
        }

        [Fact]
        public void MaterialFollowsItsReflectionProbesTexture()
        {
            ReflectionProbe probe = null;
            var material = new Material(Shader.Find("Water"));
            Engine.Build(() =>
            {
                probe = Host.Scenes.Make("Probe", null, typeof(ReflectionProbe)).GetComponent<ReflectionProbe>();
                probe.mode = ReflectionProbeMode.Custom;
                probe.customBakedTexture = new Cubemap(16, TextureFormat.RGBA32, false);
                var update = Host.Scenes.Make("Lake").AddComponent<UpdateMaterialFromReflectionProbe>();
                update.Probe = probe;
                update.Material = material;
                update.VaribleName = "_ReflectionTex";
            });
            Engine.Frame();
            Assert.Same(probe.customBakedTexture, material.GetTexture("_ReflectionTex"));
            // Swapping the probe's cubemap and running another frame shows the material is
            // re-pointed each frame, not just once at start.
            probe.customBakedTexture = new Cubemap(16, TextureFormat.RGBA32, false);
            Engine.Frame();
            Assert.Same(probe.customBakedTexture, material.GetTexture("_ReflectionTex"));
        }

        /// <summary>
        /// Makes one filter from a name. Dodge raises red and lowers blue by value, Curves maps
        /// 0..1 linearly onto 0..value, and any unmatched name, such as "Saturation", becomes a
        /// saturation change.
        /// </summary>
        static ColorFilter Filter(string kind, float value)
        {
            switch (kind)
            {
                case "Dodge": { var f = ScriptableObject.CreateInstance<ColorDodge>(); f.Red = value; f.Blue = -value; return f; }
                case "Darken": { var f = ScriptableObject.CreateInstance<DarkenColor>(); f.Darken = value; return f; }
                case "Curves": { var f = ScriptableObject.CreateInstance<Curves>(); f.AnimationCurve = AnimationCurve.Linear(0, 0, 1, value); return f; }
                case "Hue": { var f = ScriptableObject.CreateInstance<HueSaturation>(); f.Hue = value; return f; }
                default: { var f = ScriptableObject.CreateInstance<HueSaturation>(); f.Saturation = value; return f; }
            }
        }

        /// <summary>
        /// Dodge 0.5 on (0.8, 0.4, 0.2) gives red 1.3, clamped to 1, and blue -0.3, clamped to 0.
        /// Darken 0.5 and a curve ending at 0.5 both halve each channel. Hue ±120 turns pure red
        /// into green or blue. Saturation -100 leaves every channel at the largest one, 0.8.
        /// </summary>
        [Theory]
        [InlineData("Dodge", 0.5f, 0.8f, 0.4f, 0.2f, 1f, 0.4f, 0f)]
        [InlineData("Darken", 0.5f, 0.8f, 0.4f, 0.2f, 0.4f, 0.2f, 0.1f)]
        [InlineData("Curves", 0.5f, 0.8f, 0.4f, 0.2f, 0.4f, 0.2f, 0.1f)]
        [InlineData("Hue", 120f, 1f, 0f, 0f, 0f, 1f, 0f)]
        [InlineData("Hue", -120f, 1f, 0f, 0f, 0f, 0f, 1f)]
        [InlineData("Saturation", -100f, 0.8f, 0.4f, 0.2f, 0.8f, 0.8f, 0.8f)]
        public void ColorFiltersChangeAColour(string kind, float value, float r, float g, float b, float r2, float g2, float b2)
        {
            var color = new Color(r, g, b);
            Filter(kind, value).Process(ref color);
            Assert.Equal(r2, color.r, 3);
            Assert.Equal(g2, color.g, 3);
            Assert.Equal(b2, color.b, 3);
        }
    }
}
