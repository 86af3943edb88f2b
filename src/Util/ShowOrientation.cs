/*
 * While the object is selected, draws a magenta arrow half a unit long along its forward axis,
 * with two short barbs at the tip.
 */
using UnityEngine;

namespace Util
{
    public class ShowOrientation : MonoBehaviour
    {

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.magenta;
            var forward = transform.TransformDirection(Vector3.forward) * 0.5f;
            Gizmos.DrawRay(transform.position, forward);

            var arrowRotation = 10;
            var arrowStart = transform.position + forward;
            // Each barb is the reverse of forward, tilted 10 degrees either way about the arrow's
            // local X axis, and drawn 0.05 units long.
            var arrow1 = Quaternion.LookRotation(forward)*Quaternion.Euler(arrowRotation, 0, 0)*Vector3.back;
            var arrow2 = Quaternion.LookRotation(forward) * Quaternion.Euler(-arrowRotation, 0, 0) * Vector3.back;
            Gizmos.DrawRay(arrowStart, arrow1 * 0.05f);
            Gizmos.DrawRay(arrowStart, arrow2 * 0.05f);
        }
    }
}
