/*
 * Destroys its game object once the time summed from frame deltas exceeds LifeTime seconds, so
 * with LifeTime 0 the object is destroyed on the first frame with a positive delta.
 */
using UnityEngine;

namespace Game
{
    public class KillAfterTime : MonoBehaviour
    {
        public float LifeTime;
        private double _currentAge;

        private void Start()
        {
        }

        private void Update()
        {
            _currentAge += Time.deltaTime;
            if (_currentAge > LifeTime)
                Destroy(gameObject);
        }
    }
}
