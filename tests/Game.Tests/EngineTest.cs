// The base of every test: a fresh stand-in engine, and a save folder of its own (GAME_DATA_PATH).
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
            Debug.Enabled = false;
            Engine.Reset();
        }

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(DataPath, true);
        }

        /// <summary>Runs frames of 1/60 s until the given seconds of real time have passed.</summary>
        protected static void Run(float seconds) => Engine.Run(seconds);
    }
}
