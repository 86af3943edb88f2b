/*
 * Lights the candles in LanternsToLight one after another in list order when LightGardenLanterns
 * is called, waiting TimeBetweenLights seconds after each.
 */
using System.Collections;
using System.Collections.Generic;
using MireVia;
using UnityEngine;

namespace Game.TheFire
{
    public class GardenLanternLighter : MonoBehaviour
    {

        public List<Candle> LanternsToLight;
        public float TimeBetweenLights = 4f;

        public void LightGardenLanterns()
        {
            StartCoroutine(LightLanterns());
        }

        private IEnumerator LightLanterns()
        {
            foreach (var candle in LanternsToLight)
            {
                candle.Activate();
                // The wait also follows the last candle, so the routine ends TimeBetweenLights
                // after it.
                yield return new WaitForSeconds(TimeBetweenLights);
            }
        }
    }
}
