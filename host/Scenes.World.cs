// The world's weather objects of "mainScene", as the scene file holds them: the UniStorm weather system that
// TimeController drives, and the image effects that ImageEffectActivator puts on the player's camera, both handed
// to the Director's Manuscriptor. Called inside Engine.Build, so that their OnEnable runs once the fields are set.
using Director;
using Rendering;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        public static void WeatherSystem(Manuscriptor director, Camera playerCamera)
        {
            var uniStorm = Make("UniStorm", null, typeof(UniStormWeatherSystem_C));
            director.TimeController = uniStorm.AddComponent<TimeController>();
            var effects = playerCamera.gameObject.AddComponent<ImageEffectActivator>();
            effects.SunShaftsShader = Shader.Find("Hidden/SunShaftsComposite");
            effects.SunShaftsClearShader = Shader.Find("Hidden/SimpleClear");
            director.ImageEffect = effects;
        }
    }
}
