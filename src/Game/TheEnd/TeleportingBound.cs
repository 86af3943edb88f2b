/*
 * A boundary trigger that, when the player enters, fades the screen out, moves the player a fixed
 * distance inward from OppositeBound, turns them to face inward, and fades back in. The inward
 * direction is fixed in Start as the unit vector from the parent to this bound, which, taken from
 * the opposite side, points toward the middle. A downward raycast puts the player on the ground
 * below the target point when one is found.
 */
using System.Collections;
using Characters.Player;
using UI;
using UnityEngine;

namespace Game.TheEnd
{
    public class TeleportingBound : MonoBehaviour
    {
        public float FadeTime = 0.5f;
        public GameObject OppositeBound;

        public Color FadeColor;

        private Vector3 _toMiddleDirection;
        private bool _isMovingPlayer;
        private const float PlayerForwardDistance = 5f;
        
        private const int ignoreRaycastLayer = 2;
        private const int playerTriggerLayer = 11;
        private const int nonPlayerTriggerLayer = 16;
        /// <summary>
        /// Every layer except the three listed above.
        /// </summary>
        private const int Mask = ~((1 << ignoreRaycastLayer) | (1 << playerTriggerLayer) | (1 << nonPlayerTriggerLayer));

        void Start()
        {
            _toMiddleDirection = (transform.position - transform.parent.position).normalized;
        }

        void OnTriggerEnter(Collider other)
        {
            // The flag blocks repeated entries while a move runs; it is cleared only after the
            // fade-in starts.
            if (other.tag.Equals("Player") && !_isMovingPlayer)
            {
                _isMovingPlayer = true;
                StartCoroutine(MovePlayer());
            }
        }

        IEnumerator MovePlayer()
        {
            // Looked up by scene path on each move, so a fade object must exist at that path.
            GameObject fadeNode = GameObject.Find("/UI/Canvas/ScreenFade");
            FadeControl fadeControl = fadeNode.GetComponent<FadeControl>();
            fadeControl.StartFade(ScreenFader.FadeGoal.FadeOut, FadeTime, FadeColor);
            
            yield return new WaitForSeconds(FadeTime);

            // E.g. OppositeBound at (0,0,-50) with direction (0,0,1) gives (0,0,-45).
            Vector3 targetPosition = OppositeBound.transform.position + _toMiddleDirection * PlayerForwardDistance;
            Ray ray = new Ray(targetPosition, Vector3.down);
            // Casts 20 units down, ignoring triggers; with no hit the player is placed at the raw
            // point.
            if (Physics.Raycast(ray, out RaycastHit hit, 20f, Mask, QueryTriggerInteraction.Ignore))
            { 
                targetPosition = hit.point;
            }

            PlayerCamera.Instance.Rigidbody.position = targetPosition;
            PlayerCamera.Instance.Rotater.SetRotation(Quaternion.LookRotation(_toMiddleDirection));
            
            yield return new WaitForSeconds(0.1f);

            fadeControl.StartFade(ScreenFader.FadeGoal.FadeIn, FadeTime, FadeColor);
            _isMovingPlayer = false;
        }
    }
}
