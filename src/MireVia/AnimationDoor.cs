/*
 * A door toggled by legacy Animation clips. When nothing is held and no clip is playing,
 * interacting runs EventOnInteract if it is non-empty. It then plays the open or close clip by
 * name, with its sound, and flips _isOpen.
 */
using Characters.Player;
using Director.Inventory;
using Game;
using Sound;
using UnityEngine;

namespace MireVia
{
	public class AnimationDoor : MonoBehaviour, IInteractable
	{
		public Animation Animation;

		public string OpenAnimationName;
		public string CloseAnimationName;

		public SoundEvent OpenSoundEvent;
		public SoundEvent CloseSoundEvent;

		public string EventOnInteract;

		/// <summary>
		/// Starts false, so the first use plays the open clip.
		/// </summary>
		private bool _isOpen;

		private void Start()
		{
		}

		#region Interactable functions

		public bool CanInteract(ItemData item)
		{
			// Interaction is refused while any clip plays, so a toggle cannot cut into a running
			// animation.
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
				if (EventOnInteract.Length > 0)
				{
					Director.Manuscriptor.RunEvent(EventOnInteract);
				}

				if (_isOpen)
				{
					Close();
				}
				else
				{
					Open();
				}

				_isOpen = !_isOpen;
			}

			return pickedUpItem == null;
		}

		private void Close()
		{
			// A sound event with an EventID of 0 or less is skipped, and the animation still
			// plays.
			if (CloseSoundEvent.EventID > 0)
			{
				Sound.AudioManager.QueueEvent(CloseSoundEvent, Fabric.EventAction.PlaySound, gameObject, null);
			}

			Animation.Play(CloseAnimationName);
		}

		private void Open()
		{
			if (OpenSoundEvent.EventID > 0)
			{
				Sound.AudioManager.QueueEvent(OpenSoundEvent, Fabric.EventAction.PlaySound, gameObject, null);
			}

			Animation.Play(OpenAnimationName);
		}
		
		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Hand;
		}

		#endregion
	}
}
