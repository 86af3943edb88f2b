/*
 * Averages the last few frame times in a ring buffer to give a smoothed value. Smooth clamps each
 * sample to maxTime, writes it at _currentIndex, averages all slots and then advances the index.
 * While paused, and for PauseSkipFrameCount frames after UnPause, samples are not stored, so
 * frames around a pause leave the buffer unchanged.
 */
using UnityEngine;

namespace Util
{
    public class SmoothTime
    {
        private readonly float[] _values;
        private int _currentIndex;
        private bool _isPaused;

        public SmoothTime(float defaultTime = 0, int numberOfValues = 4)
        {
            // All slots start at defaultTime, so early averages lean toward it. Example: four zero
            // slots and one 0.02 sample give 0.005.
            _values = new float[numberOfValues];
            for (int i = 0; i < _values.Length; i++)
                _values[i] = defaultTime;
        }

        private const int PauseSkipFrameCount = 2;
        /// <summary>
        /// The start value lets frame 0 and the default -1 through: -7 + 2 = -5, which is not
        /// greater than either.
        /// </summary>
        private int _unPauseFrame = -PauseSkipFrameCount - 5;

        public bool IsPaused
        {
            get { return _isPaused; }
        }

        public void Pause()
        {
            _isPaused = true;
        }

        public void UnPause(int frameNumber)
        {
            _isPaused = false;
            _unPauseFrame = frameNumber;
        }

        public float Smooth(float time, float maxTime, int frameNr = -1)
        {
            // Once UnPause has stored a frame number, callers must pass frame numbers as well,
            // since the default -1 then always falls below the skip limit.
            var useFrame = !SkipFrame(frameNr);

            // make sure time is below or eq max value
            time = Mathf.Min(time, maxTime);

            if (useFrame)
                _values[_currentIndex] = time;

            // The average is still computed on skipped frames, returning the mean of the samples
            // already stored.
            var retVal = SampleTimes();

            if (useFrame)
                _currentIndex = (_currentIndex + 1) % _values.Length;

            return retVal;
        }

        private bool SkipFrame(int frameNr)
        {
            // Example: after UnPause(100), frames up to 101 are skipped, and frame 102 is the
            // first one stored.
            var test = _unPauseFrame + PauseSkipFrameCount > frameNr;
            return _isPaused || test;
        }

        private float SampleTimes()
        {
            // Every slot is summed exactly once, starting at _currentIndex and then walking
            // backwards through the rest.
            var totalTime = _values[_currentIndex];

            for (int i = 1; i < _values.Length; i++)
                totalTime += GetValueWithOffset(i);

            var average = totalTime*(1f/_values.Length);
            return average;
        }

        private float GetValueWithOffset(int offset)
        {
            // Wraps negative indices: with 4 slots and _currentIndex 1, offset 3 gives -2, which
            // is read as slot 2.
            var valueIndex = _currentIndex - offset;
            var lookIndex = (valueIndex < 0)
                ? _values.Length + valueIndex
                : valueIndex%_values.Length;
            var time = _values[lookIndex];
            return time;
        }
    }
}
