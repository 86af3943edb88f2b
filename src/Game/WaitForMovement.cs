/*
 * A coroutine yield that moves a transform toward a target position, in local or world space, by
 * at most maxMovementDelta units per second. The move happens inside keepWaiting, so each poll of
 * the getter advances the transform one step, and the wait ends once it is within 0.1 units of the
 * target.
 */
using UnityEngine;

namespace Game
{
    public class WaitForMovement : CustomYieldInstruction
    {
        private Transform _targetTransform;
        private readonly Vector3 _targetPosition;
        private readonly float _maxMovementDelta;
        private readonly bool _localSpace;

        public WaitForMovement(
            Transform targetTransform,
            Vector3 targetPosition,
            float maxMovementDelta,
            bool localSpace = true
        )
        {
            _targetTransform = targetTransform;
            _targetPosition = targetPosition;
            _maxMovementDelta = maxMovementDelta;
            _localSpace = localSpace;
        }

        public override bool keepWaiting
        {
            get
            {
                var currentMovement = GetCurrentRotation();
                // E.g. a delta of 2 at 60 frames per second steps about 0.033 units per poll.
                var step = Vector3.MoveTowards(
                    currentMovement,
                    _targetPosition,
                    _maxMovementDelta * Time.deltaTime);

                if (_localSpace)
                {
                    _targetTransform.localPosition = step;
                }
                else
                {
                    _targetTransform.position = step;
                }
                
                currentMovement = GetCurrentRotation();
                // The wait ends within 0.1 of the target, so the last poll may leave the transform
                // short of exactly reaching it.
                return Vector3.Distance(currentMovement, _targetPosition) > 0.1f;
            }
        }

        private Vector3 GetCurrentRotation()
        {
            return _localSpace ? _targetTransform.localPosition : _targetTransform.position;
        }
    }
}
