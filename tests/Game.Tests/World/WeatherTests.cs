/*
 * Checks how weather reaches the rendered world. A story event in a chapter runs a SetWeather or
 * SetTimeNode action through Manuscriptor, and the tests then read back UniStorm, the volumetric
 * fog, the post-processing profile, the reflection probe and EnableForWeather objects. BuildWorld
 * makes the shared Director from WorldRig, starting sunny with a "Storm" event. It builds any
 * extra scene objects inside the same Engine.Build, then runs half a second so the start weather
 * is in place before any assertion. A weather change is checked twice: one frame after the event
 * shows targets and overrides, and running past the transition shows the settled values. Indoor
 * cases move a kinematic player body through trigger zones with MoveTo and read the static
 * IsInside, fog target and sky overrides.
 */
using Assets.Scripts.Director.Manuscript.Actions;
using Director;
using Director.Manuscript.Actions;
using Director.Activator;
using Rendering;
using UnityEngine;
using UnityEngine.PostProcessing;
using VolumetricFogAndMist;
using UnityStandardAssets.ImageEffects;
using World;
using Xunit;
using static Game.Tests.World.WorldRig;

namespace Game.Tests.World
{
    public class WeatherTests : EngineTest
    {
        /// <summary>
        /// Hour 12 becomes UniStorm's startTime 12 / 24 = 0.5; the fog arguments are the outdoor
        /// and indoor fog target distances.
        /// </summary>
        readonly WeatherTime _sunny = Weather("Sunny", WeatherTime.UnistormWeather.Sunny, 12, outsideFog: 8, insideFog: 27);
        /// <summary>
        /// Hour 18 gives startTime 0.75, and outdoor fog 4 is the distance the storm blends to.
        /// </summary>
        readonly WeatherTime _storm = Weather("Storm", WeatherTime.UnistormWeather.ThunderStormOrSnowStormWinterOnly, 18, outsideFog: 4, insideFog: 20);
        /// <summary>
        /// Reassigned by each test's Engine.Build, so the properties below always read the current
        /// world's objects.
        /// </summary>
        Manuscriptor _director;

        void BuildWorld(System.Action more = null)
        {
            var setWeather = ScriptableObject.CreateInstance<SetWeather>();
            setWeather.Weather = _storm;
            setWeather.TransitionTime = 5;
            // Extra objects are made inside the build callback so they already exist when the
            // Director applies the start weather.
            Engine.Build(() =>
            {
                _director = WorldRig.Director(_sunny, new[] { _sunny, _storm }, Chapter(("Storm", setWeather)));
                more?.Invoke();
            });
            Engine.Run(0.5f);
        }

        /// <summary>
        /// Returns the child, not the EnableForWeather holder, so tests see whether the holder
        /// switches its children on and off.
        /// </summary>
        static GameObject ShownFor(string name, InsideCheck where, params WeatherTime[] weathers)
        {
            var g = Host.Scenes.Make(name);
            var e = g.AddComponent<EnableForWeather>();
            e.EnableFor = weathers;
            e.CheckIndoor = where;
            return Host.Scenes.Make(name + "Child", g.transform);
        }

        /// <summary>
        /// WorldRig puts TimeController on the same object as UniStormWeatherSystem_C, so this
        /// finds the system it drives.
        /// </summary>
        UniStormWeatherSystem_C UniStorm => _director.TimeController.GetComponent<UniStormWeatherSystem_C>();
        VolumetricFog Fog => _director.ImageEffect.GetComponent<VolumetricFog>();
        PostProcessingProfile PostProfile => _director.ImageEffect.GetComponent<PostProcessingBehaviour>().profile;

        [Fact]
        public void SetWeatherNodeBlendsTheWorldToTheNewWeather()
        {
            // One-pixel textures: only their identity matters, as every check on them uses
            // Assert.Same.
            Texture sunnyProbe = new Texture2D(1, 1), stormProbe = new Texture2D(1, 1);
            ReflectionProbe probe = null;
            GameObject puddles = null, sunbeams = null;
            BuildWorld(() =>
            {
                var mapper = Host.Scenes.Make("Probe").AddComponent<ReflectionProbeMapper>();
                mapper.WeatherProbeTextures = new[] { new WeatherProbeTextures { Weather = _sunny, Texture = sunnyProbe }, new WeatherProbeTextures { Weather = _storm, Texture = stormProbe } };
                probe = mapper.gameObject.GetComponent<ReflectionProbe>() ?? mapper.gameObject.AddComponent<ReflectionProbe>();
                puddles = ShownFor("Puddles", InsideCheck.Ignore, _storm);
                sunbeams = ShownFor("Sunbeams", InsideCheck.Ignore, _sunny);
                // Moves the Birds holder (the parent of the returned child) under Sunbeams' child,
                // so one weather object sits inside another while both react to the change.
                ShownFor("Birds", InsideCheck.Ignore, _sunny).transform.parent.parent = sunbeams.transform; // nested in another
            });
            Assert.Equal((int)WeatherTime.UnistormWeather.Sunny, UniStorm.currentWeather);
            Assert.Equal(0.5f, UniStorm.startTime);
            Assert.Same(_sunny.PostProcessingProfile, PostProfile);
            Assert.Same(_sunny.FogProfile, Fog.profile);
            Assert.Same(sunnyProbe, probe.customBakedTexture);
            var shafts = _director.ImageEffect.GetComponent<SunShafts>();
            Assert.Same(_director.ImageEffect.SunShaftsShader, shafts.sunShaftsShader);
            Assert.Equal(2.5f, shafts.sunShaftBlurRadius);
            // The post-effect pass must point at the same VolumetricFog instance that gets the
            // profiles.
            Assert.Same(Fog, _director.ImageEffect.GetComponent<VolumetricFogPosT>().fog);
            Assert.False(puddles.activeSelf);
            Assert.True(sunbeams.activeSelf);

            Manuscriptor.RunEvent("Storm");
            Engine.Frame();
            Assert.Same(_storm, Manuscriptor.GetCurrentWeather());
            // The forecaster holds the target weather while currentWeather still holds the old
            // one.
            Assert.Equal((int)_storm.Weather, UniStorm.weatherForecaster);
            Assert.Equal((int)_sunny.Weather, UniStorm.currentWeather); // UniStorm blends to it
            Assert.Equal(0.75f, UniStorm.startTime);
            Assert.Same(_storm.PostProcessingProfile, PostProfile);
            // During a blend the new fog profile is only the target; Fog.profile becomes it after
            // the transition.
            Assert.Same(_storm.FogProfile, Fog.targetProfile);
            Assert.Equal(5f, Fog.transitionDuration);
            Assert.Same(stormProbe, probe.customBakedTexture);
            // The player is outdoors, so the target is the storm's outside fog distance of 4, not
            // its indoor 20.
            Assert.Equal(4f, VolumetricFog.TargetDistance);
            Assert.Equal(_storm.AmbientSkyColor, UniStormWeatherSystem_C.OverrideSkyColor);
            // Equals the SetWeather node's TransitionTime of 5 set in BuildWorld.
            Assert.Equal(5f, UniStormWeatherSystem_C.OverrideTransitionTime);
            Assert.True(puddles.activeSelf);
            Assert.False(sunbeams.activeSelf);

            // Ten seconds is well past the 5-second transition, so every blend has finished.
            Engine.Run(10f);
            Assert.Equal((int)_storm.Weather, UniStorm.currentWeather);
            Assert.Same(_storm.FogProfile, Fog.profile);
            Assert.Equal(4f, Fog.distance);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void SetTimeNodeKeepsItsHourUntilTheWeatherChanges()
        {
            var setTime = ScriptableObject.CreateInstance<SetTimeNode>();
            setTime.TimeOfDay = 6;
            var setWeather = ScriptableObject.CreateInstance<SetWeather>();
            setWeather.Weather = _storm;
            Engine.Build(() => _director = WorldRig.Director(_sunny, new[] { _sunny, _storm }, Chapter(("Dawn", setTime), ("Storm", setWeather))));
            Engine.Run(0.5f);
            Manuscriptor.RunEvent("Dawn");
            Engine.Run(0.5f);
            // SetTimeNode's hour 6 gives 6 / 24 = 0.25.
            Assert.Equal(0.25f, UniStorm.startTime);
            Manuscriptor.RunEvent("Storm");
            Engine.Frame();
            // The weather change replaces the held hour with the storm's own: 18 / 24 = 0.75.
            Assert.Equal(0.75f, UniStorm.startTime);
        }

        [Fact]
        public void EnteringAnInsideLightZoneTurnsFogAndAmbientIndoor()
        {
            GameObject player = null, lamp = null, garden = null;
            BuildWorld(() =>
            {
                // The zone's object is expected to carry a BoxCollider once InsideLightZone is
                // added; a 10-unit box at the origin spans -5 to 5 on each axis, so the player at
                // x 20 starts outside.
                var house = Host.Scenes.Make("House").AddComponent<InsideLightZone>().GetComponent<BoxCollider>();
                house.size = Vector3.one * 10;
                house.isTrigger = true;
                player = PlayerBody(new Vector3(20, 0, 0));
                lamp = ShownFor("Lamp", InsideCheck.Indoor, _sunny);
                garden = ShownFor("Garden", InsideCheck.Outside, _sunny);
            });
            Assert.False(lamp.activeSelf);
            Assert.True(garden.activeSelf);

            MoveTo(player, Vector3.zero);
            Assert.True(InsideLightZone.IsInside);
            Assert.Equal(27f, VolumetricFog.TargetDistance);
            // The lerp speed is the indoor distance over the weather's transition time, compared
            // to four decimal places.
            Assert.Equal(27f / _sunny.TransitionTime, VolumetricFog.DistanceLerpSpeed, 4);
            Assert.Equal(_sunny.IndoorAmbientSkyColor, UniStormWeatherSystem_C.OverrideSkyColor);
            Assert.Equal(3f, UniStormWeatherSystem_C.OverrideTransitionTime);
            Assert.True(lamp.activeSelf);
            Assert.False(garden.activeSelf);
            Engine.Run(_sunny.TransitionTime / 2);
            // Halfway through, the distance is only expected to be between its ends, not at the
            // target.
            Assert.InRange(Fog.distance, 12f, 15f);
            Engine.Run(_sunny.TransitionTime / 2);
            Assert.Equal(27f, Fog.distance);

            MoveTo(player, new Vector3(20, 0, 0));
            Assert.False(InsideLightZone.IsInside);
            // Leaving restores sunny's outdoor distance of 8.
            Assert.Equal(8f, VolumetricFog.TargetDistance);
            Assert.Equal(_sunny.AmbientSkyColor, UniStormWeatherSystem_C.OverrideSkyColor);
            Assert.False(lamp.activeSelf);
            Assert.True(garden.activeSelf);
            Assert.Empty(Engine.Exceptions);
        }
            [Fact]
        public void AWeatherSetBeforeTheFirstFrameShowsAtOnce()
        {
            Engine.Build(() => _director = WorldRig.Director(_sunny, new[] { _sunny, _storm }, Chapter()));
            // Runs before any frame, so the weather and fog profile must apply at once rather than
            // as a blend target.
            Manuscriptor.SetCurrentWeather(_storm, 0); // as loading a save does
            Assert.Equal((int)_storm.Weather, UniStorm.currentWeather);
            Assert.Same(_storm.FogProfile, Fog.profile);
        }

        [Fact]
        public void ReenabledImageEffectsKeepOneOfEachPass()
        {
            BuildWorld();
            // Toggling enabled runs the disable and enable paths, which must not add a second copy
            // of any pass.
            _director.ImageEffect.enabled = false;
            _director.ImageEffect.enabled = true;
            Engine.Frame();
            var camera = _director.ImageEffect.gameObject;
            Assert.Single(camera.GetComponents<SunShafts>());
            Assert.Single(camera.GetComponents<VolumetricFog>());
            Assert.Single(camera.GetComponents<VolumetricFogPosT>());
            Assert.Same(_sunny.FogProfile, Fog.profile);
        }

        [Fact]
        public void ProbeMapperPicksTheWeathersTextureOrFallsBack()
        {
            Texture sunny = new Texture2D(1, 1), fog = new Texture2D(1, 1);
            // Hour 6 and fog distances of 3; only the asset's identity is used by the probe
            // mapper.
            var foggy = Weather("Fog", WeatherTime.UnistormWeather.Foggy, 6, 3, 3);
            ReflectionProbeMapper mapper = null;
            Engine.Build(() =>
            {
                mapper = Host.Scenes.Make("Probe").AddComponent<ReflectionProbeMapper>();
                mapper.Intensity = 1.5f;
                mapper.WeatherProbeTextures = new[]
                {
                    new WeatherProbeTextures { Weather = _sunny, Texture = sunny }, new WeatherProbeTextures { Weather = foggy, Texture = fog },
                    new WeatherProbeTextures { Weather = _storm },
                };
            });
            // The mapper supplies its own probe, set to Custom mode with the configured intensity.
            var probe = mapper.CurrentReflectionProbe;
            Assert.Equal(UnityEngine.Rendering.ReflectionProbeMode.Custom, probe.mode);
            Assert.Equal(1.5f, probe.intensity);
            mapper.SwitchWeather(foggy);
            Assert.Same(fog, probe.customBakedTexture);
            mapper.SwitchWeather(_storm); // no texture of its own: the last one stays
            Assert.Same(fog, probe.customBakedTexture);
            // A new asset with the same Foggy kind still counts as unknown, so entries are matched
            // by WeatherTime asset, not by kind.
            mapper.SwitchWeather(Weather("Snow", WeatherTime.UnistormWeather.Foggy, 6, 3, 3)); // unknown: the first entry's
            Assert.Same(sunny, probe.customBakedTexture);
        }

        [Theory]
        [InlineData(true, false, true)]
        [InlineData(false, false, false)]
        [InlineData(true, true, false)]
        public void WeatherObjectsFollowTheStoryFlags(bool hasKey, bool burnt, bool shown)
        {
            GameObject child = null;
            BuildWorld(() =>
            {
                child = ShownFor("Shed", InsideCheck.Ignore, _sunny);
                var e = child.transform.parent.GetComponent<EnableForWeather>();
                e.RequireManuscriptFlags = new[] { "HasKey" };
                e.BlockForManuscriptFlags = new[] { "Burnt" };
            });
            Manuscriptor.SetFlag("HasKey", hasKey);
            Manuscriptor.SetFlag("Burnt", burnt);
            // Setting the weather again re-evaluates the objects after the flags change.
            Manuscriptor.SetCurrentWeather(_sunny);
            Assert.Equal(shown, child.activeSelf);
        }

        [Fact]
        public void OverlappingLightZonesKeepThePlayerInsideUntilTheLastIsLeft()
        {
            GameObject player = null;
            InsideLightZone hall = null;
            BuildWorld(() =>
            {
                // Rooms at x 0 and 8, each 10 wide, span -5 to 5 and 3 to 13, so they overlap from
                // 3 to 5; hall ends as the second room.
                foreach (var x in new[] { 0f, 8f })
                {
                    var zone = Host.Scenes.Make("Room").AddComponent<InsideLightZone>();
                    zone.transform.position = new Vector3(x, 0, 0);
                    zone.GetComponent<BoxCollider>().size = Vector3.one * 10;
                    zone.GetComponent<BoxCollider>().isTrigger = true;
                    hall = zone;
                }
                // At x 4 the player starts inside both rooms.
                player = PlayerBody(new Vector3(4, 0, 0));
            });
            Assert.True(InsideLightZone.IsInside);
            // At x -2 the player has left the hall's 3 to 13 span but is still within the first
            // room's -5 to 5.
            MoveTo(player, new Vector3(-2, 0, 0)); // out of the hall, still in the first room
            Assert.True(InsideLightZone.IsInside);
            MoveTo(player, new Vector3(4, 0, 0));
            hall.gameObject.SetActive(false); // a zone switched off while holding the player lets go of it
            // At x -20 the player is outside both rooms, so IsInside is false only if the disabled
            // hall released the player.
            MoveTo(player, new Vector3(-20, 0, 0));
            Assert.False(InsideLightZone.IsInside);
            Assert.Equal(_sunny.OutsideFogDistance, VolumetricFog.TargetDistance);
        }
}
}
