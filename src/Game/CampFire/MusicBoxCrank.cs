/*
 * A crank that starts the music box's hint playback when used empty-handed, but only while the box
 * is neither solved nor already playing.
 */
using Characters.Player;
using Director.Inventory;
using UnityEngine;

namespace Game.CampFire
{
	public class MusicBoxCrank : MonoBehaviour, IInteractable
	{
		public MusicBox MusicBox { get; set; }
		
		public bool CanInteract(ItemData item)
		{
			return item == null && !MusicBox.IsDone && !MusicBox.IsPlaying;
		}

		public bool CanInvestigate(ItemData item)
		{
			return false;
		}

		public bool UseItem(PlayerCamera.PlayerInteractData playerInteractData, ItemData pickedUpItem, PlayerCrosshair.CrosshairType icon)
		{
			if (CanInteract(pickedUpItem))
			{
				MusicBox.PlayMusic();
			}

			// Returns true for any empty-handed use, even when the box refused to play.
			return pickedUpItem == null;
		}
		
		public PlayerCrosshair.InteractSymbol GetInteractSymbol(Vector3 rayStartPosition, Vector3 intersectPosition)
		{
			return PlayerCrosshair.InteractSymbol.Hand;
		}
	}
}
