/*
 * Lets the player push a box by holding the interact button. The box's Animation clip is frozen at
 * speed 0 and advances only while the button is held and the player stays within 2.5 units.
 * Letting go or walking away pauses both the clip and its sound, and the next use resumes them.
 * Once the clip has played through, the box is done and can't be used again.
 */
using Characters.Player;
using Characters.Player.MovementState;
using Director.Inventory;
using Sound;

namespace Game.House
{
    public class PushableBox : UnityEngine.MonoBehaviour, IInteractable
    {
        private const float MaxDistance = 2.5f;

        public SoundEvent BoxSound;

        private bool _isDone, _hasStartedSound, _isRunning;
        private UnityEngine.Animation _animation;
        private string _clipName;

        // Use this for initialization
        void Start() {
            _animation = GetComponent<UnityEngine.Animation>();
            _clipName = _animation.clip.name;
            // The clip stays frozen until a push sets its speed to 1.
            _animation[_clipName].speed = 0;
        }

        public bool CanInteract(ItemData item)
        {
            return item == null && !_isDone;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, Characters.Player.PlayerCrosshair.CrosshairType icon)
        {
            // _isRunning stops a second use from starting another push coroutine while one is
            // still running.
            if (CanInteract(pickedUpItem) && !_isRunning)
            {
                StopAllCoroutines();
                _isRunning = true;

                StartCoroutine(UpdateAnimation());
            }

            return pickedUpItem == null;
        }

        public Characters.Player.PlayerCrosshair.InteractSymbol GetInteractSymbol(UnityEngine.Vector3 rayStartPosition, UnityEngine.Vector3 intersectPosition)
        {
            return Characters.Player.PlayerCrosshair.InteractSymbol.Hand;
        }

        private System.Collections.IEnumerator UpdateAnimation()
        {
            _animation[_clipName].speed = 1;

            // The sound is started only once and is afterwards just paused and unpaused, so each
            // push continues it from where the last one stopped.
            if (_hasStartedSound)
            {
                AudioManager.QueueEvent(BoxSound, Fabric.EventAction.UnpauseSound, gameObject: gameObject);
            }
            else
            {
                AudioManager.QueueEvent(BoxSound, gameObject: gameObject);
                _hasStartedSound = true;
            }

            // The button is read directly each frame, so the push lasts as long as it is held;
            // distance is measured to the player's Rigidbody.
            while (LRInput.GetButton("Interact") && UnityEngine.Vector3.Distance(transform.position, PlayerCamera.Instance.Rigidbody.position) <= MaxDistance)
            {
                // A clip that has stopped playing has reached its end, which marks the box done
                // for good.
                if (!_animation.isPlaying)
                {
                    _isDone = true;
                    break;
                }

                yield return null;
            }

            _animation[_clipName].speed = 0;
            AudioManager.QueueEvent(BoxSound, Fabric.EventAction.PauseSound, gameObject: gameObject);
            _isRunning = false;
        }
    }
}
