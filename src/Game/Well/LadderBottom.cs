/*
 * Tells PlayerCamera whether the player is inside the ladder's bottom trigger. The flag is set
 * when a Player-tagged collider enters and cleared when it leaves.
 */
using System;
using Characters;
using Characters.Player;
using Characters.Player.MovementState;
using UnityEngine;

namespace Game.Well
{
	public class LadderBottom : MonoBehaviour
	{
		private void OnTriggerEnter(Collider other)
		{
			if (other.tag.Equals("Player"))
			{
				PlayerCamera.Instance.SetLadderBottom(true);
			}
		}
		
		private void OnTriggerExit(Collider other)
		{
			if (other.tag.Equals("Player"))
			{
				PlayerCamera.Instance.SetLadderBottom(false);
			}
		}
	}
}
