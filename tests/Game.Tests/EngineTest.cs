// The base of every test: a fresh stand-in engine and game, and a save folder of its own (GAME_DATA_PATH).
using System;
using System.IO;
using Characters.Player;
using Director;
using SaveGame;
using Sound;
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
            // What a fresh start of the program has: no save in memory, no chapter asked for, no scenes streamed in,
            // no player yet, no dialogue, sound not muted.
            SaveGameManager.ClearSave();
            SceneLoader.ResetLoadedScenes();
            ToggableGameObject.Clear();
            Manuscriptor.OverrideStartChapterName = null;
            Manuscriptor.WasLoaded = false;
            Manuscriptor.RunStartNode = true;
            AudioManager.Mute = false;
            PlayerCamera.Instance = null;
            foreach (DialogSpeaker speaker in Enum.GetValues(typeof(DialogSpeaker))) DialogManager.StopDialog(speaker);
            DialogManager.UnPauseDialog();
        }

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(DataPath, true);
        }

        /// <summary>Runs frames of 1/60 s until the given seconds of game time have passed.</summary>
        protected static void Run(float seconds) => Engine.Run(seconds);

        /// <summary>Runs frames until the condition holds, for at most 10 s of real time (the save game writes its
        /// file on a worker thread, which takes real time, not frames).</summary>
        protected static void WaitFor(Func<bool> done)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 10000)
            {
                Engine.Frame();
                System.Threading.Thread.Sleep(1);
            }
            Assert.True(done());
        }

        /// <summary>Runs a frame (a save node starts in it), then frames until the save that runs has been written.</summary>
        protected static void WaitForSave()
        {
            Engine.Frame();
            WaitFor(() => !(UnityEngine.Object.FindObjectOfType<SaveGameManager>()?.IsSaving ?? false));
        }
    }
}
