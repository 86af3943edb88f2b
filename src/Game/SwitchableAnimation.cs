/*
 * Plays one of two animation clips each time the player uses the object empty-handed, alternating
 * between them, with a matching sound for each. The flag that picks the next clip is saved and
 * loaded.
 */
using Characters.Player;
using Director;
using Fabric;
using SaveGame;
using Sound;
using UnityEngine;
using ItemData = Director.Inventory.ItemData;

namespace Game
{
    public class SwitchableAnimation : MonoBehaviour, IInteractable, ISaveble
    {
        public Animation Animation;
        public string FirstAnimationName;
        public string SecondAnimationName;
        /// <summary>
        /// True when the next use plays the first clip. It flips after every clip that is played.
        /// </summary>
        private bool _onFirstAnimation = true;
        public SoundEvent FirstSound;
        public SoundEvent SecondSound;

        private void Start ()
        {
	
        }

        public bool CanInteract(ItemData item)
        {
            // Blocks a new switch while any clip is still playing, so the two clips can't overlap.
            return item == null && !Animation.isPlaying;
        }

        public bool CanInvestigate(ItemData item)
        {
            return false;
        }

        public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
        {
            if (CanInteract(pickedUpItem))
            {
                if (_onFirstAnimation)
                {
                    Animation.Play(FirstAnimationName);
                    AudioManager.QueueEvent(FirstSound, EventAction.PlaySound, gameObject, null);
                }
                else
                {
                    Animation.Play(SecondAnimationName);
                    AudioManager.QueueEvent(SecondSound, EventAction.PlaySound, gameObject, null);
                }
                _onFirstAnimation = !_onFirstAnimation;
            }

            // Empty-handed use returns true even when a playing clip blocked it, so the use is
            // still taken. A held item returns false.
            return pickedUpItem == null;
        }

        public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
        {
            return PlayerCrosshair.InteractSymbol.Hand;
        }

        public void Save(SaveData saveData)
        {
            saveData.Put("SwitchableAnimation_OnFirstAnimation", _onFirstAnimation);
        }

        public void Load(SaveData saveData)
        {
            // Only the flag is restored; no clip is played on load.
            _onFirstAnimation = saveData.GetBool("SwitchableAnimation_OnFirstAnimation",_onFirstAnimation);
        }
    }
}
