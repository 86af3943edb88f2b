/*
 * Tests for soft point and spot lights, which draw into cameras through command buffers at
 * CameraEvent.AfterLighting. Build helpers make cameras and lamps. Read helpers pick a camera's
 * buffer and find commands by name and first argument, and Fade reads the z of
 * _AttenuationSettings (1 is fully shown, 0 faded out). Tests cover light colour and position,
 * cube and 2D shadow maps from each light's own disabled camera, fading by distance and inside a
 * light zone, and switching a light by intensity.
 */
using System.Linq;
using Rendering;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using static Game.Tests.World.WorldRig;

namespace Game.Tests.World
{
    public class SoftLightTests : EngineTest
    {
        /// <summary>
        /// The tag matters: the player's MainCamera gets different fade handling than other
        /// cameras.
        /// </summary>
        static Camera MakeCamera(string name, Vector3 at, string tag = "MainCamera")
        {
            var c = Host.Scenes.Make(name, null, typeof(Camera));
            c.tag = tag;
            c.transform.position = at;
            return c.GetComponent<Camera>();
        }

        /// <summary>
        /// Makes a lamp with the meshes, proxy shader, colour and intensity its light type needs; a
        /// spot keeps its default colour.
        /// </summary>
        static T MakeLight<T>(Vector3 at) where T : MonoBehaviour
        {
            var g = Host.Scenes.Make("Lamp", null, typeof(MeshFilter), typeof(MeshRenderer));
            g.transform.position = at;
            var light = g.AddComponent<T>();
            if (light is SoftPointLight p)
            {
                p.Sphere = new Mesh { name = "Sphere" };
                p.PointLightMesh = new Mesh();
                p.ProxyShader = Shader.Find("Hidden/PointLightProxy");
                p.Color = new Color(1f, 0.5f, 0.25f);
                p.Intensity = 2;
            }
            else if (light is SoftSpotLight s)
            {
                s.ProxyShader = Shader.Find("Hidden/SpotLightProxy");
                s.Intensity = 2;
            }
            return light;
        }

        /// <summary>
        /// Assert.Single fails unless the camera holds exactly one AfterLighting buffer, one per
        /// light in these tests.
        /// </summary>
        static CommandBuffer Buffer(Camera camera) => Assert.Single(camera.GetCommandBuffers(CameraEvent.AfterLighting));
        /// <summary>
        /// Returns an argument of the last matching command. With a name, the first argument must
        /// equal it and the second argument is returned; without one, the first argument is
        /// returned.
        /// </summary>
        static object Arg(CommandBuffer b, string command, string name = null) =>
            b.commands.Last(c => c.name == command && (name == null || Equals(c.args[0], name))).args[name == null ? 0 : 1];
        static bool Has(CommandBuffer b, string command, object arg) => b.commands.Any(c => c.name == command && Equals(c.args[0], arg));
        static float Fade(Camera camera) => Fade(Buffer(camera));
        static float Fade(CommandBuffer b) => ((Vector4)Arg(b, "SetGlobalVector", "_AttenuationSettings")).z;
        /// <summary>
        /// Index 1 is the spot light's buffer only in the test that builds the point light first.
        /// </summary>
        static CommandBuffer Spot(Camera camera) => camera.GetCommandBuffers(CameraEvent.AfterLighting)[1];

        [Fact]
        public void SoftPointLightDrawsInEachCameraWithItsCubeShadowMap()
        {
            SoftPointLight light = null;
            Camera main = null, reflection = null;
            Engine.Build(() =>
            {
                light = MakeLight<SoftPointLight>(new Vector3(0, 2, 0));
                light.Shadow = SoftPointLight.PointLightShadow.ShadowMap;
                main = MakeCamera("PlayerCamera", new Vector3(0, 2, -10));
                reflection = MakeCamera("ReflectionCamera", new Vector3(0, 2, -50), "Untagged");
            });
            Engine.Run(0.1f);

            var buffer = Buffer(main);
            Assert.Equal("/Lamp", buffer.name);
            // The light switches on the camera's depth texture.
            Assert.True((main.depthTextureMode & DepthTextureMode.Depth) != 0);
            // The light colour is multiplied by its intensity of 2.
            Assert.Equal((Vector4)(light.Color * 2), Arg(buffer, "SetGlobalVector", "_LightColor"));
            Assert.Equal(new Vector4(0, 2, 0, 1f / 64), Arg(buffer, "SetGlobalVector", "_LightPos"));
            Assert.Equal(1f, Fade(main));
            Assert.Same(light.Sphere, Arg(buffer, "DrawMesh"));
            Assert.True(Has(buffer, "EnableShaderKeyword", "SHADOWS_CUBE"));
            var cube = light._shadowCubemap;
            Assert.Equal(TextureDimension.Cube, cube.dimension);
            Assert.Equal(RenderTextureFormat.RFloat, cube.format);
            Assert.Equal(new RenderTargetIdentifier(cube), Arg(buffer, "SetGlobalTexture", "_ShadowMapTexture"));
            Assert.Equal(0f, Fade(reflection)); // past its visible distance, but only the player's camera skips it

            var shadowCamera = light.GetComponent<Camera>();
            // The shadow camera stays disabled and is rendered on demand, with a far plane of 8.
            Assert.False(shadowCamera.enabled);
            Assert.Equal(8f, shadowCamera.farClipPlane);
            Assert.Equal(1, shadowCamera.renderCount); // rendered once, again only when the light moves
            light.transform.position += Vector3.up;
            Engine.Run(0.1f);
            // Moving the light up by one unit triggers a second render, and the shadow camera
            // never gains a command buffer of its own.
            Assert.Equal(2, shadowCamera.renderCount);
            Assert.Equal(0, shadowCamera.commandBufferCount);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SoftSpotLightDrawsWithA2DShadowMapFromItsOwnCamera()
        {
            SoftSpotLight light = null;
            Camera main = null;
            Engine.Build(() =>
            {
                light = MakeLight<SoftSpotLight>(new Vector3(0, 3, 0));
                light.Shadow = SoftSpotLight.SpotLightShadow.ShadowMap;
                light.Angle = 60;
                main = MakeCamera("PlayerCamera", new Vector3(0, 2, -4));
            });
            Engine.Run(0.1f);

            var buffer = Buffer(main);
            Assert.True(Has(buffer, "EnableShaderKeyword", "SPOT"));
            Assert.True(Has(buffer, "EnableShaderKeyword", "SHADOWS_DEPTH"));
            Assert.Equal(new RenderTargetIdentifier(light._shadowTexture), Arg(buffer, "SetGlobalTexture", "_ShadowMapTexture"));
            // The spot keeps its default white colour, scaled by intensity 2 and by 1.5.
            Assert.Equal((Vector4)(Color.white * 2 * 1.5f), Arg(buffer, "SetGlobalVector", "_LightColor"));
            Assert.Equal(1f, Fade(main));
            Assert.Equal(RenderTextureFormat.Shadowmap, light._shadowTexture.format);
            var shadowCamera = light.GetComponent<Camera>();
            Assert.Same(light._shadowTexture, shadowCamera.targetTexture);
            // The shadow camera's field of view follows the spot's 60° angle and renders into the
            // light's shadow texture.
            Assert.Equal(60f, shadowCamera.fieldOfView);
            Assert.Equal(1, shadowCamera.renderCount);
            Assert.Equal(0, shadowCamera.commandBufferCount);
            Assert.Empty(Engine.Exceptions);
        }

        /// <summary>
        /// At distance 10 the light shows fully, and at 30 half. At 50 a "Player"-tagged camera
        /// gets an empty buffer, while an untagged camera keeps its commands with a fade of 0.
        /// </summary>
        [Theory]
        [InlineData(10f, "MainCamera", 1f)]
        [InlineData(30f, "MainCamera", 0.5f)]
        [InlineData(50f, "Player", -1f)]
        [InlineData(50f, "Untagged", 0f)]
        public void PointLightFadesBetweenItsVisibleDistances(float distance, string tag, float fade)
        {
            Camera camera = null;
            Engine.Build(() =>
            {
                MakeLight<SoftPointLight>(Vector3.zero);
                camera = MakeCamera("Camera", new Vector3(0, 0, -distance), tag);
            });
            Engine.Run(0.1f);
            // A negative expected fade marks the case where the buffer is emptied instead.
            if (fade < 0) Assert.Empty(Buffer(camera).commands);
            else Assert.Equal(fade, Fade(camera), 4);
        }

        [Fact]
        public void IndoorLightsFadeInInsideALightZone()
        {
            SoftPointLight point = null;
            SoftSpotLight spot = null;
            Camera main = null, other = null;
            GameObject player = null;
            Engine.Build(() =>
            {
                point = MakeLight<SoftPointLight>(Vector3.zero);
                spot = MakeLight<SoftSpotLight>(Vector3.zero);
                // Both light types use SoftPointLight's FadeIndoor setting.
                point.WorldFade = spot.WorldFade = SoftPointLight.FadeIndoor.Indoor;
                main = MakeCamera("PlayerCamera", new Vector3(0, 0, -5));
                other = MakeCamera("Other", new Vector3(0, 0, -5), "Untagged");
                // The zone object carries a BoxCollider, which is made a 10-unit trigger around
                // the origin; the player starts at x = 20, outside it.
                var zone = Host.Scenes.Make("House").AddComponent<InsideLightZone>().GetComponent<BoxCollider>();
                zone.size = Vector3.one * 10;
                zone.isTrigger = true;
                player = PlayerBody(new Vector3(20, 0, 0));
            });
            // Outside the zone the point light fades to 0. The spot empties its buffer for the
            // player's camera but keeps fade 0 for the other camera.
            Engine.Run(0.5f);
            var pointBuffer = main.GetCommandBuffers(CameraEvent.AfterLighting)[0];
            Assert.Equal(0f, Fade(pointBuffer));
            Assert.Empty(Spot(main).commands); // a faded-out spot skips the player's camera
            Assert.Equal(0f, Fade(Spot(other)));

            // Once the player is inside, the fade rises over FadeTime: midway after half of it,
            // and fully shown for both lights after the rest.
            MoveTo(player, Vector3.zero);
            Engine.Run(point.FadeTime / 2);
            Assert.InRange(Fade(pointBuffer), 0.3f, 0.7f);
            Engine.Run(point.FadeTime / 2);
            Assert.Equal(1f, Fade(pointBuffer));
            Assert.Equal(1f, Fade(Spot(main)));
        }

        [Fact]
        public void SetIntensityTurnsTheLightOffAndOn()
        {
            SoftPointLight light = null;
            Camera main = null;
            Engine.Build(() =>
            {
                light = MakeLight<SoftPointLight>(Vector3.zero);
                main = MakeCamera("PlayerCamera", new Vector3(0, 0, -5));
            });
            Engine.Run(0.1f);
            // An intensity of 0.005 deactivates the lamp and removes its buffer from the camera.
            light.SetIntensity(0.005f);
            Assert.False(light.gameObject.activeSelf);
            Assert.Empty(main.GetCommandBuffers(CameraEvent.AfterLighting));

            // At 0.5 the lamp comes back after a frame, and its colour is scaled by the new
            // intensity.
            light.SetIntensity(0.5f);
            Engine.Frame();
            Assert.True(light.gameObject.activeSelf);
            Assert.Equal((Vector4)(light.Color * 0.5f), Arg(Buffer(main), "SetGlobalVector", "_LightColor"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
