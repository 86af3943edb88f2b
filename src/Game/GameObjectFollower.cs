/*
 * Copies the followed object's world position onto this one every frame, leaving rotation and
 * scale alone.
 */
using UnityEngine;

namespace Game
{
    public class GameObjectFollower : MonoBehaviour
    {
        public GameObject ObjectToFollow;

        private void Start()
        {
        }

        private void Update()
        {
            transform.position = ObjectToFollow.transform.position;
        }
    }
}
