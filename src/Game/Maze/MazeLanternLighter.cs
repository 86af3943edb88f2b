/*
 * Activates every candle in ExitLights when TurnOnExitLights is called.
 */
using MireVia;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Maze
{
    public class MazeLanternLighter : MonoBehaviour
    {
        public List<Candle> ExitLights;

        void Start()
        {
        }

        public void TurnOnExitLights()
        {
            foreach (var candle in ExitLights)
                candle.Activate();
        }
    }
}
