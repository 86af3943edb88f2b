/*
 * Moves this object toward ParticleToFollow, speeding up gradually, until that target becomes
 * active, then hides itself.
 */
using System.Collections;
using UnityEngine;

namespace Game.TheEnd
{
    public class ChestParticle : MonoBehaviour
    {
        public GameObject ParticleToFollow;
        public float Speed = 5.0f;
        public float SpeedChange = 0.5f;   
        
        void Start()
        {
        }

        public void FollowParticle()
        {
            StartCoroutine(Follow());
        }

        private IEnumerator Follow()
        {
            // Speed starts at 0 and grows by SpeedChange per second up to Speed; with the defaults
            // of 5 and 0.5, full speed is reached after 10 seconds. If the target is already
            // active, the object hides at once.
            float speed = 0.0f;
            while (!ParticleToFollow.activeInHierarchy)
            {
                speed = Mathf.MoveTowards(speed, Speed, Time.deltaTime * SpeedChange);
                transform.position = Vector3.MoveTowards(transform.position, ParticleToFollow.transform.position, Time.deltaTime * speed);

                yield return null;
            }
            gameObject.SetActive(false);
        }
    }
}
