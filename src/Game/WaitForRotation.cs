/*
 * A coroutine yield that turns a transform toward a target rotation, in local or world space, by
 * at most maxDegreesDelta degrees per second. The turn happens inside keepWaiting, so each poll of
 * the getter rotates the transform one step, and the wait ends once its rotation compares equal to
 * the target.
 */
using UnityEngine;

namespace Game
{
    public class WaitForRotation : CustomYieldInstruction
    {
        private Transform _targetTransform;
        private readonly Quaternion _targetRotation;
        private readonly float _maxDegreesDelta;
        private readonly bool _localSpace;

        public WaitForRotation(
            Transform targetTransform,
            Quaternion targetRotation,
            float maxDegreesDelta,
            bool localSpace = true
        )
        {
            _targetTransform = targetTransform;
            _targetRotation = targetRotation;
            _maxDegreesDelta = maxDegreesDelta;
            _localSpace = localSpace;
        }

        public override bool keepWaiting
        {
            get
            {
                var currentRotation = GetCurrentRotation();
                // E.g. 90 degrees per second at 30 frames per second turns 3 degrees per poll, so
                // a 45° turn takes 15 polls.
                var step = Quaternion.RotateTowards(
                    currentRotation,
                    _targetRotation,
                    _maxDegreesDelta * Time.deltaTime);

                if (_localSpace)
                {
                    _targetTransform.localRotation = step;
                }
                else
                {
                    _targetTransform.rotation = step;
                }
                
                currentRotation = GetCurrentRotation();
                // RotateTowards lands exactly on the target on its last step, and Quaternion
                // equality tolerates tiny differences, so the wait ends.
                return currentRotation != _targetRotation;
            }
        }

        private Quaternion GetCurrentRotation()
        {
            return _localSpace ? _targetTransform.localRotation : _targetTransform.rotation;
        }
    }
}
