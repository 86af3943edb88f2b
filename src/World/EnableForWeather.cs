/*
 * Switches this object's direct children on or off according to the current weather, an
 * indoor/outdoor test and manuscript flags. On enable, each instance registers in a static list,
 * caches its children and applies the current weather at once. UpdateWeathers pushes a new weather
 * to every registered instance. Children are active only when the weather is in EnableFor, the
 * indoor rule passes and the flag rules pass.
 */
using System.Collections.Generic;
using System.Linq;
using Director;
using UnityEngine;

namespace World
{
    public class EnableForWeather : MonoBehaviour
    {
        public InsideCheck CheckIndoor;
        public WeatherTime[] EnableFor;

        //Set to null or length 0 to ignore flags
        public string[] RequireManuscriptFlags;

        //Set to null or length 0 to ignore flags
        public string[] BlockForManuscriptFlags;

        /// <summary>
        /// Captured in OnEnable, so children added later are not toggled. It is null while the
        /// component is disabled, which UpdateWeathers checks for.
        /// </summary>
        private List<Transform> childrens;

        /// <summary>
        /// Shared by all instances: OnEnable adds an instance and OnDisable removes it.
        /// </summary>
        private static List<EnableForWeather> WeatherDisablers = new List<EnableForWeather>(10);

        public static void UpdateWeathers(WeatherTime weatherTime)
        {
            // Iterates a snapshot, so instances added or removed during the updates don't shift
            // the walk.
            var weathers = WeatherDisablers.ToArray();
            for (int i = 0; i < weathers.Length; i++)
            {
                var weather = weathers[i];
                if(weather != null && weather.childrens != null)
                    weather.UpdateForWeather(weatherTime);
            }
        }

        public void OnEnable()
        {
            WeatherDisablers.Add(this);
            childrens = new List<Transform>();
            for (int i = 0; i < transform.childCount; i++)
            {
                childrens.Add(transform.GetChild(i));
            }

            // Applies the current weather at once, so a newly enabled object doesn't wait for the
            // next weather change.
            UpdateForWeather(Manuscriptor.GetCurrentWeather());
        }

        public void OnDisable()
        {
            if (WeatherDisablers.Contains(this))
                WeatherDisablers.Remove(this);

            childrens = null;
        }

        public void UpdateForWeather(WeatherTime weather)
        {
            var insideCheck = Rendering.InsideLightZone.IsInside;
            var shouldEnable = EnableFor.Contains(weather);

            // The outcome: Indoor passes only when InsideLightZone.IsInside is true, Outside
            // passes only when it is false, and any other setting always passes.
            if (CheckIndoor == InsideCheck.Indoor && !insideCheck)
                insideCheck = false;
            else if (CheckIndoor == InsideCheck.Outside && insideCheck)
                insideCheck = false;
            else
                insideCheck = true;

            bool allowFlags = true;
            // Any block flag that is set disables the children, and every require flag must be
            // set. Example: Block {A} and Require {B, C} with only B and C set enables them;
            // setting A as well disables them.
            if (BlockForManuscriptFlags != null && BlockForManuscriptFlags.Length > 0)
            {
                allowFlags = !BlockForManuscriptFlags.Any(Manuscriptor.GetFlag);
            }
            if (RequireManuscriptFlags != null && RequireManuscriptFlags.Length > 0)
            {
                allowFlags = allowFlags && RequireManuscriptFlags.All(Manuscriptor.GetFlag);
            }

            // All cached children get the same state.
            childrens.ForEach(
                    w => w.gameObject.SetActive(allowFlags && shouldEnable && insideCheck));
        }
    }
}
