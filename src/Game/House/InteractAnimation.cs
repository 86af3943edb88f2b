/*
 * Plays an Animation clip and queues its sound when the player interacts with an empty hand, and
 * can be limited to a single use. The one-time flag is saved and loaded under a fixed key, so a
 * used one-shot stays unusable after loading.
 */
using Director.Inventory;
using SaveGame;
using Sound;
using UnityEngine;

namespace Game.House
{
    public class InteractAnimation : UnityEngine.MonoBehaviour, IInteractable, ISaveble
    {
        public UnityEngine.Animation Animation;
        public SoundEvent AnimationSound;
        public bool IsOneTime;

        private bool _isDone;
        
        // Use this for initialization
        void Start() {
        
        }

        public bool CanInteract(ItemData item)
        {
            // Use is blocked while the clip is still playing, so repeated clicks can't restart it
            // partway through, and it is blocked for good once a one-time use has fired.
            return item == null && !Animation.isPlaying && !_isDone;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(Characters.Player.PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, Characters.Player.PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                Animation.Play();
                
                AudioManager.QueueEvent(AnimationSound, gameObject: gameObject);

                if (IsOneTime)
                {
                    _isDone = true;
                    // Disabling the component only stops Unity's own callbacks; the _isDone flag
                    // is what blocks further use through CanInteract.
                    enabled = false;
                }
            }

            // The return value depends only on whether an item was held, not on whether the
            // animation ran.
            return pickedUpItem == null;
        }

        public Characters.Player.PlayerCrosshair.InteractSymbol GetInteractSymbol(UnityEngine.Vector3 rayStartPosition, UnityEngine.Vector3 intersectPosition)
        {
            return Characters.Player.PlayerCrosshair.InteractSymbol.Hand;
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("InteractAnimation_IsDone", _isDone);
        }

        public void Load(SaveData saveData)
        {
            // The current value is passed as the fallback to GetBool.
            _isDone = saveData.GetBool("InteractAnimation_IsDone", _isDone);
        }
    }
}
