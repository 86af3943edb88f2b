/*
 * A fire whose look is the DyingFire animation held paused and scrubbed by a charge value, with
 * the frame time set to 1 minus the charge. Clicking stokes it, adding charge and raising the
 * drain speed, and from the first stoke the charge drains toward zero every frame.
 */
using Characters.Player;
using JetBrains.Annotations;
using UnityEngine;

namespace Game.TheFire
{
    public class MysticFire : MonoBehaviour
    {
        private Animation _animation;
        private const string _fireAnimationName = "DyingFire";
        private bool _playerHasInteracted;

        private float _currentCharge = 0.05f;
        private float _speed = 0.02f;

        public GameObject SpawnParticlePrefab;
        private float _lastStokeTime;

        // Start is called before the first frame update
        void Start()
        {
            _animation = GetComponent<Animation>();
            _animation.Stop();
            _animation[_fireAnimationName].time = 1.0f;
            // Zero speed freezes playback, so only Update's time assignment picks the frame.
            _animation[_fireAnimationName].speed = 0.0f;
            _animation.Play(_fireAnimationName);
        }

        // Update is called once per frame
        void Update()
        {
            // E.g. charge 0.05 shows time 0.95; draining to 0 shows time 1.
            _animation[_fireAnimationName].time = 1 - _currentCharge;
            if (_playerHasInteracted)
            {
                _currentCharge = Mathf.MoveTowards(_currentCharge, 0f, Time.deltaTime * _speed);
            }
        }

        [UsedImplicitly]
        private void MouseClicked(PlayerCamera.PlayerInteractData playerInteractData)
        {
            Stoke();
        }

        private void Stoke()
        {
            // Stokes within 0.8 seconds of the last one are ignored.
            if (_lastStokeTime + 0.8f > Time.time)
            {
                return;
            }

            _lastStokeTime = Time.time;
            _speed += 0.005f;
            // Each stoke adds less as speed rises: the first stoke raises speed to 0.025 and adds
            // 0.0975.
            _currentCharge += 0.1f - (_speed * 0.1f);
            _playerHasInteracted = true;

            Instantiate(SpawnParticlePrefab, transform.position, Quaternion.identity);
        }
    }
}
