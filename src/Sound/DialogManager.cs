using System.Collections;
using System.Collections.Generic;
using Director.Manuscript.Actions;
using Fabric;
using UnityEngine;

namespace Sound
{
    /// <summary>
    /// Plays the spoken lines. Each line is the Fabric event named by its line path, posted through
    /// AudioManager; each speaker says one line at a time. A newer line for a speaker fades the
    /// current one out first (IsFadingVolume) and ends the node that started it. The subtitles are
    /// shown by ShowDialogNode itself.
    /// </summary>
    public static class DialogManager
    {
        private const float FadeOutTime = 0.5f;

        private class Line
        {
            public string LinePath;
            public ShowDialogNode Caller;
            public float Volume;
            public bool Posted;
        }

        private static readonly Dictionary<DialogSpeaker, Line> Lines = new Dictionary<DialogSpeaker, Line>();
        private static int _fadesRunning;
        private static bool _isPaused;

        public static bool IsFadingVolume
        {
            get { return _fadesRunning > 0; }
        }

        /// <summary>
        /// Starts the line for the speaker. Returns true when it plays at once, false when it waits
        /// for the speaker's current line to fade out.
        /// </summary>
        public static bool PlayDialog(DialogSpeaker speaker, string linePath, ShowDialogNode caller = null, float volume = 1f)
        {
            Line previous;
            Lines.TryGetValue(speaker, out previous);
            var line = new Line { LinePath = linePath, Caller = caller, Volume = volume };
            Lines[speaker] = line;

            if (previous != null && previous.Caller != null && previous.Caller != caller)
            {
                previous.Caller.InterruptDialog();
            }

            if (previous != null && !previous.Posted)
            {
                // A fade for this speaker is already running; it starts the newest line when done.
                return false;
            }
            if (previous == null || AudioManager.Instance == null)
            {
                if (previous != null)
                {
                    AudioManager.QueueEvent(previous.LinePath, EventAction.StopSound);
                }
                Post(line);
                return true;
            }

            _fadesRunning++;
            AudioManager.Instance.StartCoroutine(FadeOutThenPlay(speaker, previous));
            return false;
        }

        public static void StopDialog(DialogSpeaker speaker)
        {
            Line line;
            if (Lines.TryGetValue(speaker, out line))
            {
                Lines.Remove(speaker);
                if (line.Posted)
                {
                    AudioManager.QueueEvent(line.LinePath, EventAction.StopSound);
                }
            }
        }

        public static void PauseDialog()
        {
            if (_isPaused)
            {
                return;
            }
            _isPaused = true;
            foreach (var line in Lines.Values)
            {
                if (line.Posted)
                {
                    AudioManager.QueueEvent(line.LinePath, EventAction.PauseSound);
                }
            }
        }

        public static void UnPauseDialog()
        {
            if (!_isPaused)
            {
                return;
            }
            _isPaused = false;
            foreach (var line in Lines.Values)
            {
                if (line.Posted)
                {
                    AudioManager.QueueEvent(line.LinePath, EventAction.UnpauseSound);
                }
            }
        }

        /// <summary>
        /// True while Marie (in the present or in retrospect) says or is about to say this line.
        /// </summary>
        public static bool IsPlayingMarieLine(string linePath)
        {
            Line line;
            return (Lines.TryGetValue(DialogSpeaker.Marie, out line) && line.LinePath == linePath)
                || (Lines.TryGetValue(DialogSpeaker.MarieRetrospec, out line) && line.LinePath == linePath);
        }

        private static void Post(Line line)
        {
            line.Posted = true;
            AudioManager.QueueEvent(line.LinePath, EventAction.PlaySound);
            AudioManager.QueueEvent(line.LinePath, EventAction.SetVolume, null, line.Volume);
        }

        private static IEnumerator FadeOutThenPlay(DialogSpeaker speaker, Line previous)
        {
            // Unscaled time, held while the dialog is paused.
            for (float t = 0f; t < FadeOutTime; )
            {
                if (!_isPaused)
                {
                    t += Time.unscaledDeltaTime;
                    AudioManager.QueueEvent(previous.LinePath, EventAction.SetVolume, null, previous.Volume * Mathf.Clamp01(1f - t / FadeOutTime));
                }
                yield return null;
            }
            AudioManager.QueueEvent(previous.LinePath, EventAction.StopSound);
            _fadesRunning--;

            Line next;
            if (Lines.TryGetValue(speaker, out next) && !next.Posted)
            {
                Post(next);
            }
        }
    }
}
