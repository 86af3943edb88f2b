// The start: does the Unity engine's part for the game's scripts. It registers what the first scenes hold (as Unity
// would load them from the scene files), loads "mainMenu" and runs the frame loop: the given number of frames (300 by
// default; 60 a second), then each step given after it, until the game quits. A step is a number (run that many more frames),
// "click <path>" (a mouse click on the button or toggle at that path, through the event system), "set <path> <value>"
// (the slider's value, the dropdown's item or the toggle's state there), "press <action>" (an input action held for
// one frame, e.g. Cancel) or "hold <key>" (a key held down from then on, e.g. F8). "-dev" is the game's own developer
// switch. It prints what each scene brings and each step does, then what the scenes hold. Nothing of the game's logic
// lives here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var steps = new Queue<string>(args.Where(a => a != "-dev"));
            if (steps.Count == 0 || !int.TryParse(steps.Peek(), out _)) steps = new Queue<string>(steps.Prepend("300"));
            Scenes.Register();
            SceneManager.sceneLoaded += (scene, mode) =>
                Console.WriteLine($"Loaded scene '{scene.name}' ({mode}): {string.Join(", ", scene.GetRootGameObjects().Select(g => g.name))}");
            SceneManager.LoadScene("mainMenu");

            // Frames run at 60 a second, as the game's frame loop would.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (steps.Count > 0 && !Engine.QuitRequested)
            {
                var step = steps.Dequeue();
                if (int.TryParse(step, out var frames))
                    for (int i = 0; i < frames && !Engine.QuitRequested; i++)
                    {
                        Engine.Frame();
                        var wait = Time.frameCount * 1000L / 60 - clock.ElapsedMilliseconds;
                        if (wait > 0) System.Threading.Thread.Sleep((int)wait);
                    }
                else if (steps.Count == 0) Console.WriteLine($"'{step}' needs a value");
                else Console.WriteLine(Do(step, steps));
            }
            Console.WriteLine($"Ran {Time.frameCount} frames ({Time.time:0.00} s of game time){(Engine.QuitRequested ? ", the game quit" : "")}.");
            Scenes.Report();
            return Engine.Exceptions.Count == 0 ? 0 : 1;
        }

        /// <summary>Takes one step that needs values (click, set, press, hold) and says what it did.</summary>
        public static string Do(params string[] words) => Do(words[0], new Queue<string>(words.Skip(1)));

        static string Do(string step, Queue<string> steps)
        {
            var argument = steps.Dequeue();
            switch (step)
            {
                case "press":
                    Rewired.ReInput.SetButton(argument, true);
                    Engine.Frame();
                    Rewired.ReInput.SetButton(argument, false);
                    return $"Pressed {argument} for a frame";
                case "hold":
                    Input.SetKey(Enum.Parse<KeyCode>(argument), true);
                    return $"Holding {argument}";
            }
            var value = step == "set" && steps.Count > 0 ? steps.Dequeue() : null;
            var target = GameObject.Find(argument);
            if (target == null) return $"{step}: nothing active at {argument}";
            var control = target.GetComponent<Selectable>();
            var state = control != null && !control.IsInteractable() ? " (not interactable)" : "";
            if (step == "click")
            {
                ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                return $"Clicked {argument}{state}";
            }
            if (step != "set" || value == null) return $"Unknown step '{step}'";
            if (control is Slider slider) slider.value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            else if (control is Dropdown dropdown) dropdown.value = int.Parse(value);
            else if (control is Toggle toggle) toggle.isOn = bool.Parse(value);
            else return $"set: {argument} is no slider, dropdown or toggle";
            return $"Set {argument} to {value}{state}";
        }
    }
}
