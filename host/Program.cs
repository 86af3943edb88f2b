// The start: does the Unity engine's part for the game's scripts. It registers what the first scene holds
// (as Unity would load it from the scene file), loads "mainMenu" and runs the frame loop until the game quits
// or the frame count given on the command line is reached. Nothing of the game's logic lives here.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = args.Length > 0 && int.TryParse(args[0], out var n) ? n : 300;
            Scenes.Register();
            SceneManager.sceneLoaded += (scene, mode) =>
                Console.WriteLine($"Loaded scene '{scene.name}' ({mode}): {string.Join(", ", scene.GetRootGameObjects().Select(g => g.name))}");
            SceneManager.LoadScene("mainMenu");

            int frame = 0;
            while (frame < frames && !Engine.QuitRequested)
            {
                Engine.Frame();
                frame++;
            }
            Console.WriteLine($"Ran {frame} frames ({Time.time:0.00} s of game time){(Engine.QuitRequested ? ", the game quit" : "")}.");
            Scenes.Report();
            return Engine.Exceptions.Count == 0 ? 0 : 1;
        }
    }
}
